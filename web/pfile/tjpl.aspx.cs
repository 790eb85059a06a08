/*
 * Lets a user add a comment to a file identified by the id query parameter. First load stores the
 * fileno in Label2 and shows the file name in Label1. Button1_Click reads Label2 back, inserts a
 * pl_pfile row holding the login ID, the comment text and the current time, and closes the window
 * on success.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class pfile_tjpl : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no session, the message and a window close are queued for the client, and Page_Load
        // carries on.
        if (Session["loginID"] == null)
        {

            commons.MsgBox("您的会话已经过期,请重新登录!");
            commons.closeWindow();
        }

        if (!IsPostBack)
        {
          
            // Label2 keeps the fileno across postbacks, so the click handler reads it from there
            // rather than from the query string.
            Label2.Text = Request.QueryString["id"].Trim();
            Label1.Text = LDBcon.comClassRetStr("select fname from pfile where fileno='" + Label2.Text.Trim().Replace("'", "''") + "'", "fname");
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Convert.ToString(Session["loginID"]).Trim();
        }
        else
        {
            commons.MsgBox("您的会话已经过期！");
            return;
        }

        // An empty or whitespace-only comment does nothing; this if covers the whole try/catch.
        if (TextBox1.Text.Trim() != "")

            try
            {
                // cdate is written as the text of DateTime.Now in the server's current culture
                // format, which the database must parse as a date.
                LDBcon.executeQry("insert into pl_pfile (fileno,loginid,views,cdate) values ('" + Label2.Text.Trim().Replace("'", "''") + "','" + loginid.Replace("'", "''") + "','" + TextBox1.Text.Trim().Replace("'", "''") + "','" + DateTime.Now + "' )");
                Response.Write("<script>alert('评论成功！');window.close();</script>");

            }
            catch (Exception)
            {
                // Any failure of the insert shows a retry message and leaves the window open.
                Response.Write("<script>alert('评论失败，请重新提交！')</script>");

            }
    }
}
