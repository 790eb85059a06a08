using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// 新建角色(addRole.aspx)与修改角色(updateRole.aspx?id=角色编号),由SettingRole.aspx打开.
/// </summary>
public partial class SystemManagement_addRole : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            lblState.Text = "您的会话已经过期！";
            btn_save.Enabled = false;
            return;
        }
        string loginID = Session["loginID"].ToString();
        string rolename = Convert.ToString(DBHelper.GetScalar("select vtrole.rolename from vtrole, vtuser where vtuser.loginid=@loginid and vtuser.roleid=vtrole.roleid", new SqlParameter("@loginid", loginID))).ToLower();
        if (!document.checkRight(loginID, "vtRole", "userRoleMgt") && rolename != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        if (!IsPostBack)
        {
            string roleType = "";
            if (Request.QueryString["id"] != null)
            {
                SqlConnection con = LDBcon.getcon();
                con.Open();
                try
                {
                    SqlCommand cmd = new SqlCommand("select * from vtRole where roleid=@roleid", con);
                    cmd.Parameters.AddWithValue("@roleid", Request.QueryString["id"]);
                    SqlDataReader dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        txt_rolename.Text = dr["rolename"].ToString().Trim();
                        roleType = dr["roleType"].ToString().Trim();
                        chk_sys.Checked = dr["sys"].Equals(true);
                        chk_sysMgt.Checked = dr["sysMgt"].Equals(true);
                        chk_folderMgt.Checked = dr["folderMgt"].Equals(true);
                        chk_ftpMgt.Checked = dr["ftpMgt"].Equals(true);
                        chk_userRoleMgt.Checked = dr["userRoleMgt"].Equals(true);
                        chk_othersMgt.Checked = dr["othersMgt"].Equals(true);
                    }
                    dr.Close();
                }
                finally
                {
                    con.Close();
                }
                if (txt_rolename.Text.ToLower() == "db_owner")
                {
                    txt_rolename.Enabled = false;
                }
            }
            LDBconTow.dropdownlistBind(dpd_roleType, "nameValue", "nameValue", roleType, "select * from dataDetails where dataname='角色类别'");
        }
    }

    protected void btn_save_Click(object sender, EventArgs e)
    {
        string name = txt_rolename.Text.Trim();
        string id = Request.QueryString["id"] ?? "0";
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand("", con);
            cmd.Parameters.AddWithValue("@rolename", name);
            cmd.Parameters.AddWithValue("@roleid", id);
            if (Request.QueryString["id"] == null)
            {
                cmd.CommandText = "insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values (@rolename,@roleType,@sys,@sysMgt,@folderMgt,@ftpMgt,@userRoleMgt,@othersMgt)";
            }
            else
            {
                cmd.CommandText = "update vtRole set rolename=@rolename,roleType=@roleType,sys=@sys,sysMgt=@sysMgt,folderMgt=@folderMgt,ftpMgt=@ftpMgt,userRoleMgt=@userRoleMgt,othersMgt=@othersMgt where roleid=@roleid";
            }
            cmd.Parameters.AddWithValue("@roleType", dpd_roleType.SelectedValue);
            cmd.Parameters.AddWithValue("@sys", chk_sys.Checked ? 1 : 0);
            cmd.Parameters.AddWithValue("@sysMgt", chk_sysMgt.Checked ? 1 : 0);
            cmd.Parameters.AddWithValue("@folderMgt", chk_folderMgt.Checked ? 1 : 0);
            cmd.Parameters.AddWithValue("@ftpMgt", chk_ftpMgt.Checked ? 1 : 0);
            cmd.Parameters.AddWithValue("@userRoleMgt", chk_userRoleMgt.Checked ? 1 : 0);
            cmd.Parameters.AddWithValue("@othersMgt", chk_othersMgt.Checked ? 1 : 0);
            cmd.ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
        string uname = Convert.ToString(DBHelper.GetScalar("select uname from vtUser where loginid=@loginid", new SqlParameter("@loginid", Session["loginID"].ToString())));
        BelveTia.insertvtLog(uname, "保存角色: " + name, "角色操作(表vtRole)", DateTime.Now, Request.ServerVariables["REMOTE_ADDR"]);
        Response.Write("<script>opener.document.location='SettingRole.aspx';</script>");
        lblState.Text = "保存成功！";
    }
}
