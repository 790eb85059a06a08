/*
 * Lets a signed-in user view and change the password question and answer kept in their vtuser row.
 * On first load it fills the two boxes from that row and warns when emailAddr holds no email for
 * the user. Button1_ServerClick writes both boxes back. Each handler checks the session login id
 * itself and shows an expired-session message rather than redirecting.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class pInfo_findPwd : System.Web.UI.Page
{
    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL string literal, and
    /// turns null into an empty string; for example O'Neil becomes O''Neil.
    /// </summary>
    private static string safeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        string tmpLoginId = "";

        // Returning here skips only the prefill, not later click handlers, which is why
        // Button1_ServerClick checks the session again.
        if (Session["loginid"] == null)
        {
            Label1.Text = "您的会话已经过期！";
            return;
        }
        tmpLoginId = Session["loginid"].ToString().Trim();
        if (!IsPostBack)
        {
            // Lookup failures are swallowed, leaving the boxes and the label as they were.
            try
            {
                TextBox1.Text = LDBcon.comClassRetStr("select password_question from vtuser where loginid='" + tmpLoginId + "'", "password_question");
                TextBox2.Text = LDBcon.comClassRetStr("select password_answer from vtuser where loginid='" + tmpLoginId + "'", "password_answer");
                //如果此用户的邮箱没有填写将会发提示信息
                if (LDBcon.comClassRetStr("select email from emailAddr where loginid='" + tmpLoginId + "'", "email") == "")
                {
                    Label1.Text = "提示：您的邮箱还没有设置！";
                }
            }
            catch
            { }

        }
    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        if (TextBox1.Text.Trim() == "")
        {
            TextBox1.Focus();
            return;
        }
        if (TextBox2.Text.Trim() == "")
        {
            TextBox2.Focus();
            return;
        }
        if (Session["loginid"] == null)
        {
            Label1.Text = "您的会话已经过期！";
            return;
        }
        // Both typed values are trimmed and have their quotes doubled before being placed in the
        // update.
        string sql = "update vtuser set password_question='" + safeSql(TextBox1.Text.Trim()) + "', " +
         "password_answer='" + safeSql(TextBox2.Text.Trim()) + "' where loginid='" + Session["loginid"].ToString().Trim() + "'";
        try
        {
            LDBcon.executeQry(sql);
            Label1.Text = "修改成功！";
        }
        catch
        {
            Label1.Text = "修改失败！";
        }

    }
}
