/*
 * Lets a signed-in user change their password. Button1_Click runs checkInput, and only when every
 * check passes does it write the new password, DES-encrypted with LDBcon.crppwd, to the user's
 * vtUser row. checkInput reads the stored password back through LDBcon and decrypts it with the
 * same key to compare it with the typed old password, so the write and the read must keep using
 * the same key. Label1 carries the status messages, and Button2_Click resets the form.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class pInfo_changePwd : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the first load is checked here. Postbacks rely on checkInput, which repeats the
        // session check before any database access.
        if ((!IsPostBack) && Session["loginID"] == null)
            Response.Redirect("../relogin.aspx");
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (checkInput())
        {
            try
            {
                // TextBox3 is the confirmation box, and checkInput has already required it to
                // equal TextBox2 after trimming, so it holds the new password.
                LDBcon.executeQry("update vtUser set " +
                    "passWord='" + DESHelper.EncryptDES(TextBox3.Text.Trim(), LDBcon.crppwd) + "' " +
                    "where loginId='" + Session["LoginID"] + "'");
                Label1.Visible = true;
                Label1.Text = "修改成功!";
            }
            catch
            {
                // Any exception from the encryption or the update lands here and shows the failure
                // message instead of propagating.
                Label1.Visible = true;
                Label1.Text = "密码修改失败!";
            }
        }
    }
    /// <summary>
    /// Checks run in a fixed order and stop at the first failure: old password present, old
    /// password matching the stored one, new password present and different from the old one,
    /// confirmation present and equal to the new one.
    /// </summary>
    protected bool checkInput()
    {
        string tmpLoginId = "";
        if (Session["loginID"] == null)
        {
            // Response.Redirect with a single argument ends the response, so none of the checks
            // below run without a session.
            Response.Redirect("../relogin.aspx");
        }
        else
            tmpLoginId = Session["LoginID"].ToString().Trim();
        if (TextBox1.Text.Trim() == "")
        {
            Label1.Text = "请输入原始密码";
            TextBox1.Focus();
            return false;
        }
        // The stored value is trimmed before decryption and the typed value before comparison, so
        // surrounding spaces never count.
        if (DESHelper.DecryptDES(LDBcon.comClassRetStr("select passWord from vtUser where loginId='" + tmpLoginId + "'", "passWord").Trim(), LDBcon.crppwd) != TextBox1.Text.Trim())
        {
            Label1.Visible = true;
            Label1.Text = "老密码错误!";
            TextBox1.Text = "";
            TextBox1.Focus();
            return false;
        }
        if (TextBox2.Text.Trim() == "")
        {
            Label1.Text = "请输入新密码";
            TextBox2.Focus();
            return false;
        }
        if (TextBox1.Text.Trim() == TextBox2.Text.Trim())
        {
            Label1.Visible = true;
            Label1.Text = "新密码和老密码相同!";
            TextBox2.Text = "";
            TextBox2.Focus();
            return false;
        }
        if (TextBox3.Text.Trim() == "")
        {
            Label1.Text = "请再次输入密码";
            TextBox3.Focus();
            return false;
        }
        if (TextBox3.Text.Trim() != TextBox2.Text.Trim())
        {
            Label1.Text = "新密码不符";
            TextBox3.Focus();
            return false;
        }

        return true;
    }
    /// <summary>
    /// Resets the form without touching the database.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        Label1.Visible = false;
        TextBox1.Text = "";
        TextBox2.Text = "";
        TextBox3.Text = "";
        TextBox1.Focus();
    }
}
