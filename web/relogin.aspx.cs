using System;
using System.Data.SqlClient;

/// <summary>
/// 登录页: 以 LDBcon.checkUser 检查 vtUser 中的登录名、密码(以 DESHelper 加密保存)和启用状态, 成功后打开主框架页.
/// </summary>
public partial class relogin : System.Web.UI.Page
{
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string loginId = txtLoginId.Text.Trim();
        if (loginId == "" || txtPassword.Text.Trim() == "")
        {
            lblMsg.Text = "请输入用户名和密码";
            return;
        }
        object stored = DBHelper.GetScalar("select passWord from vtUser where loginId=@loginId", new SqlParameter("@loginId", loginId));
        if (stored == null || stored == DBNull.Value)
        {
            lblMsg.Text = "用户名不存在!";
            return;
        }
        if (!LDBcon.checkUser(loginId, DESHelper.EncryptDES(txtPassword.Text.Trim(), LDBcon.crppwd), "vtUser"))
        {
            lblMsg.Text = "密码错误或用户已停用!";
            return;
        }
        Session["loginid"] = loginId;
        Response.Write("<script>top.location='" + ResolveUrl("~/home.aspx") + "';</script>");
    }
}
