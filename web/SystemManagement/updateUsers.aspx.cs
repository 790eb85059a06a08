/*
 * Lets an administrator view and change one user record, picked by the id query string value. On
 * the first request, getselect reads the vtuser row and fills the form with it. It decrypts the
 * stored password for display and binds the duty, company, department and role drop-downs with the
 * user's current values preselected. Button1au_Click checks the session and the caller's rights
 * again, then builds one UPDATE statement from the form. It writes the password back encrypted
 * with the same key used to decrypt it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_updateUsers : System.Web.UI.Page
{
    /// <summary>
    /// Each request needs a login id in session; without one, only a status message is shown in
    /// Label2 and nothing is loaded.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Label2.Text = "  状态提示：您的会话已经过期 ！";
            Label2.Visible = true;
            return;
        }
        // The record is loaded only on the first request, so on a postback the edited values stay
        // in the controls; loading again would overwrite them before the click handler reads them.
        if (!Page.IsPostBack)
        {
            getselect();
        }
    }
    protected void getselect()
    {
        string set = "select * from vtuser where uid=@uid";
        SqlConnection conection = LDBcon.getcon();
        try
        {
            conection.Open();
        }
        catch
        {
            commons.MsgBox("打开数据库连接失败，操作终止!");
            commons.closeWindow();
        }
        SqlCommand com = new SqlCommand(set, conection);
        com.CommandType = CommandType.Text;
        // The uid goes in as a command parameter taken from the trimmed id query value.
        com.Parameters.AddWithValue("@uid", Request.QueryString["id"].Trim());
        SqlDataReader dr = com.ExecuteReader();
        try
        {
            if (dr.Read())
            {
                txtlogin.Text = dr["loginid"].ToString().Trim();
                txtuname.Text = dr["uname"].ToString().Trim();
                // The stored password is DES-decrypted with LDBcon.crppwd so the box shows plain
                // text; Button1au_Click encrypts with the same key, so the two must change
                // together.
                txtpassword.Text = DESHelper.DecryptDES(dr["password"].ToString().Trim(),LDBcon.crppwd);
                txtWorkNo.Text = dr["workno"].ToString().Trim();
                txtphone.Text = dr["phone"].ToString().Trim();
                txtmail.Text = dr["email"].ToString().Trim();
                txtmobile.Text = dr["mobile"].ToString().Trim();
                approverYes.Checked = Convert.ToBoolean(dr["approverYes"]);
                // The state column is inverted for chkPause: state 0 shows checked and state 1
                // unchecked, matching how aus is set when saving.
                this.chkPause.Checked = !Convert.ToBoolean(dr["state"]);
                txtFtppath.Text = dr["fpath"].ToString().Trim();
                txt_space.Value = dr["pspace"].ToString().Trim();

                string posq = "select * from dataDetails where dataname='职务'";
                // Each of these lists is bound from the dataDetails rows of one category, using
                // nameValue as both text and value, with the user's stored text passed as the item
                // to preselect.
                LDBconTow.dropdownlistBind(dropdDuty, "nameValue", "nameValue", dr["duty"].ToString().Trim(), posq);
                string compq = "select * from dataDetails where dataname='公司'";
                LDBconTow.dropdownlistBind(dropdCompany, "nameValue", "nameValue", dr["company"].ToString().Trim(), compq);
                string depaq = "select * from dataDetails where dataname='部门'";
                LDBconTow.dropdownlistBind(dropdsector, "nameValue", "nameValue", dr["dept"].ToString().Trim(), depaq);
                string rolq = "select * from vtrole";
                // The role list uses RoleID as its value, so the user's stored role name is first
                // looked up in vtRole to get its roleid, with single quotes doubled inside the
                // literal.
                LDBconTow.dropdownlistBind(dropdRole, "RoleName", "RoleID", LDBcon.comClassRetStr("select roleid from vtRole where roleName='"+dr["rolename"].ToString().Trim().Replace("'", "''")+"'","roleid"), rolq);
            }
        }
        catch
        {
        }
        finally
        {
            // Reader and connection are closed here even when filling fails; an exception while
            // filling is swallowed, so the fields filled before it keep their values.
            dr.Close();
            conection.Close();
        }
        // The role of the admin login is locked after loading, compared trimmed and
        // case-insensitively, so this form cannot change that account's role.
        if (txtlogin.Text.Trim().ToLower() == "admin")
        {
            dropdRole.Enabled = false;
            dropdRole.ToolTip = "系统管理员角色不能修改";
        }
    }
    protected void Button1au_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Label2.Text = "  状态提示：您的会话已经过期 ！";
            Label2.Visible = true;
            return;
        }
        string loginid = Session["loginid"].ToString();
        // Saving needs the userRoleMgt right on vtRole or a role named db_owner in any letter
        // case; everyone else is redirected.
        string role_name = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        if (document.checkRight(loginid, "vtRole", "userRoleMgt") == false && role_name != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        int rid=0;
        // A checked pause box stores state 0 and an unchecked one stores 1; approverYes is stored
        // as 1 or 0.
        int aus = this.chkPause.Checked ? 0 : 1;
        int appYe = this.approverYes.Checked ? 1 : 0;
        string roletxt = "";
        // When the selected role text is empty, rid stays 0 and rolename is written as an empty
        // string.
        if (dropdRole.SelectedItem.Text != "")
        {
            roletxt = dropdRole.SelectedItem.Text.Trim();
            rid = System.Convert.ToInt32(dropdRole.SelectedValue);
        }
        string uptsql = "";
        // A blank password box leaves the password column out of the UPDATE; otherwise the new
        // text is encrypted and its quotes doubled before it goes into the literal.
        if (this.txtpassword.Text.Trim() == "")
        {
            uptsql = "update vtUser set roleid=";
        }
        else
        {
            uptsql = "update vtUser set passWord='";
            uptsql = uptsql + DESHelper.EncryptDES(txtpassword.Text.Trim(), LDBcon.crppwd).Replace("'", "''") + "',roleid=";
        }
        // Space starts from the pspace element of the XML config; a non-empty txt_space replaces
        // it, and text that fails to parse is ignored. For example, "500" stores 500 and "abc"
        // keeps the config value.
        int SPACE = System.Convert.ToInt32(vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "pspace"));
        try
        {
            if (txt_space.Value.Trim() != "")
            {
                SPACE = System.Convert.ToInt32(txt_space.Value.Trim());
            }
        }
        catch
        {
        }

        // Text fields are quoted with single quotes doubled, while rid, state, approverYes and
        // pspace go in as bare integers.
        uptsql = uptsql + rid + " ,rolename='";
        uptsql = uptsql + roletxt.Replace("'", "''") + "',Uname='";
        uptsql = uptsql + txtuname.Text.Trim().Replace("'", "''") + "',company='";
        uptsql = uptsql + dropdCompany.SelectedItem.Text.Replace("'", "''") + "',dept='";
        uptsql = uptsql + dropdsector.SelectedItem.Text.Replace("'", "''") + "',duty='";
        uptsql = uptsql + dropdDuty.SelectedItem.Text.Replace("'", "''") + "',Email='";
        uptsql = uptsql + txtmail.Text.Trim().Replace("'", "''") + "',phone='";
        uptsql = uptsql + txtphone.Text.Trim().Replace("'", "''") + "',mobile='";
        uptsql = uptsql + txtmobile.Text.Trim().Replace("'", "''") + "',state=" + aus + ",approverYes=" + appYe + ",pspace=" + SPACE + ",workno='";
        uptsql = uptsql + txtWorkNo.Text.Trim().Replace("'", "''") + "' where uid='" + Request.QueryString["id"].Trim().Replace("'", "''") + "'";
        try
        {
            // On success an inline script points the opener window back to UserManagement.aspx so
            // its list is reloaded.
            LDBcon.executeQryBool(uptsql);
            Label2.Visible = true;
            Label2.Text = "状态提示：修改成功！";
            Response.Write("<script>");
            Response.Write("opener.document.location='UserManagement.aspx';");
            Response.Write("</script>");
        }
        catch
        {
            Label2.Visible = true;
            Label2.Text = "状态提示：修改用户记录失败！";
        }
    }
    /// <summary>
    /// Closes the window without saving anything.
    /// </summary>
    protected void Button2au_Click(object sender, EventArgs e)
    {
        commons.closeWindow();
    }
}
