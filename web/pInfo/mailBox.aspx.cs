/*
 * Shows and saves the signed-in user's mail settings, held in an emailAddr row keyed by login id:
 * address, user id, password, SMTP host and POP3 host. On first load NewMethod copies that row
 * into five text boxes. Button2_Click writes them back, updating when a stored email exists and
 * inserting otherwise, and then also copies the address into vtuser.email. Button1_Click only
 * clears the boxes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class pInfo_mailBox : System.Web.UI.Page
{
    private static string safeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                // The single-argument redirect ends the response, so NewMethod is never reached
                // without a session.
                Response.Redirect("../relogin.aspx");
            }
            NewMethod();
        }
    }

    /// <summary>
    /// If several rows match, the last one read fills the boxes, and if none match the boxes stay
    /// as they were.
    /// </summary>
    private void NewMethod()
    {
        SqlConnection conn = LDBcon.getcon();
        SqlCommand comm = conn.CreateCommand();
        comm.CommandText = "select * from emailAddr where loginid='" + Convert.ToString(Session["LoginID"]) + "'";
        conn.Open();
        SqlDataReader sdr = comm.ExecuteReader();
        while (sdr.Read())
        {
            TextBox1.Text = Convert.ToString(sdr["email"]).Trim();
            TextBox2.Text = Convert.ToString(sdr["userid"]).Trim();
            TextBox3.Text = Convert.ToString(sdr["password"]).Trim();
            TextBox4.Text = Convert.ToString(sdr["smtp"]).Trim();
            TextBox5.Text = Convert.ToString(sdr["pop3"]).Trim();
        }
        sdr.Close();
        conn.Close();

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        //保存
        string loginId = "";
        if (Session["loginid"] != null)
        {
            loginId = Session["loginid"].ToString();
        }
        else
        {
            Label1.Text = "您的会话已经过期！";
            return;
        }
        // The choice between update and insert rests on this lookup returning a non-empty email.
        string email = LDBcon.comClassRetStr("select email from emailAddr where loginid='" + loginId + "'", "email");
        if (TextBox1.Text.Trim() != "")
        {
            try
            {
                if (email != "")
                {
                    // The placeholders map the boxes to columns as TextBox1 email, TextBox4 smtp,
                    // TextBox5 pop3, TextBox2 userid and TextBox3 password, and the insert below
                    // uses the same mapping.
                    LDBcon.executeQry(string.Format("update emailAddr set email='{0}',smtp='{1}',pop3='{2}',userid='{3}',password='{4}' where loginid='{5}'", safeSql(TextBox1.Text.Trim()), safeSql(TextBox4.Text.Trim()), safeSql(TextBox5.Text.Trim()), safeSql(TextBox2.Text.Trim()), safeSql(TextBox3.Text.Trim()), loginId));
                    Label1.Text = "邮箱信息修改成功";
                }
                else
                {
                    LDBcon.executeQry(string.Format("insert into  emailAddr (email,smtp,pop3,userid,password,loginid) values ( '{0}','{1}','{2}','{3}','{4}','{5}') ", safeSql(TextBox1.Text.Trim()), safeSql(TextBox4.Text.Trim()), safeSql(TextBox5.Text.Trim()), safeSql(TextBox2.Text.Trim()), safeSql(TextBox3.Text.Trim()), loginId));
                    Label1.Text = "邮箱信息添加成功";
                }

                // The address is copied into vtuser only after the emailAddr write succeeds,
                // because an exception there jumps straight to the catch.
                LDBcon.executeQry("update vtuser set email='" + safeSql(TextBox1.Text.Trim()) + "' where loginid='" + loginId + "'");
            }
            catch (Exception)
            {
                Label1.Text = "修改邮箱信息错误";
            }
        }
        else
        {
            Label1.Text = "邮箱不能为空";
            TextBox1.Focus();
        }
    }
    /// <summary>
    /// Clears the form without touching stored data, and the saved values return on the next first
    /// load.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        TextBox1.Text = "";
        TextBox2.Text = "";
        TextBox3.Text = "";
        TextBox4.Text = "";
        TextBox5.Text = "";
        TextBox1.Focus();
    }
}
