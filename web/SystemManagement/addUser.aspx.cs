/*
 * Creates a new user account and that user's personal folder. Page_Load stops at once if the
 * current user count has reached the limit returned by commons.get_userNum. It also redirects
 * callers that have neither the userRoleMgt right nor the db_owner role, then fills the role,
 * company, department and position dropdowns. On save, check validates the form, a folder under
 * pRoot named after the login id is created on disk, and the vtUser row and its top-level pfolder
 * row are inserted in one transaction. On success the opener page is refreshed and the form is
 * cleared for another entry.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

public partial class SystemManagement_addUser : System.Web.UI.Page
{
    /// <summary>
    /// This is the virtual root for user folders. The login id is appended to it both for the disk
    /// folder and for the stored fpath.
    /// </summary>
    protected string pRoot = "../users/";

    protected void Page_Load(object sender, EventArgs e)
    {
        // An expired session disables the save button rather than redirecting.
        if (Session["loginID"] == null)
        {
            Label2.Text = "您的会话已经过期,请重新登录！";
            Label2.Visible = true;
            Button1au.Enabled = false;
            return;
        }

        if (!IsPostBack)
        {
            int i = LDBcon.checkUserNum();
            int j = commons.get_userNum(Server.MapPath(LDBcon.trialAccessName));
            // i is the current user count and j is the allowed count. For example, with 10 users
            // and a limit of 10, creation is refused.
            if (i >= j)
            {
                commons.MsgBox("系统用户数已经达到规定的数目，不能再创建新用户！");
                commons.closeWindow();
                return;
            }

            string loginID = Session["loginID"].ToString();
            // The role name is lowercased so the comparison with "db_owner" below ignores case.
            string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

            if (!document.checkRight(loginID, "vtRole", "userRoleMgt") && rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }

            string sqlstr = "select * from vtrole";
            try
            {                
                LDBconTow.dropdownlistBind(dpd_position, "nameValue", "nameValue", "", "select * from dataDetails where dataname='职务'");
                // The role list uses RoleID as the item value, which Button1au_Click stores as
                // roleid, and the role name as its text, which is stored as roleName. The other
                // lists use nameValue for both.
                LDBconTow.dropdownlistBind(pdp_role, "RoleName", "RoleID", "", sqlstr);                
                LDBconTow.dropdownlistBind(pdp_company, "nameValue", "nameValue", "", "select * from dataDetails where dataname='公司'");
                LDBconTow.dropdownlistBind(dpd_sector, "NameValue", "nameValue", "", "select distinct * from dataDetails where dataname='部门'");
                txt_fpath.Text = pRoot;
            }
            catch
            {
                // If any dropdown fails to fill, the save button is disabled so a user can't be
                // created from partial lists.
                Label2.Text = "数据初始化出错，操作终止！";
                Button1au.Enabled = false;
                return;
            }

            txt_loginid.Focus();
            form1.DefaultButton = "Button1au";
        }
    }

    // 检查用户个数是否已经达到管理的上限

    protected bool checkUserNum()
    {
        // Returns false once vtuser has five or more rows: a count of 5 gives false and 4 gives
        // true.
        int i = LDBcon.comClassRetInt("select count(*) as count from vtuser ", "count");
        if (i >= 5)
            return false;
        return true;
    }

    // 保存新建用户的信息

    protected void Button1au_Click(object sender, EventArgs e)
    {
        // check must pass before anything is written.
        if (!check())
            return;
        
        string roleid = pdp_role.SelectedValue.Trim();

        string loginid = txt_loginid.Text.Trim();

        // 对用户名充许使用的字符进行限定

        if (!common.checkProhibitedChar(loginid))
        {
            Label2.Text = "用户名含非法字符！";
            Label2.Visible = true;
            return;
        }

        // 根据新的用户名建立其专用的用户文件夹        

        int pspace = Convert.ToInt32(vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "pspace"));

        // pspace defaults to the configured value. A blank box keeps that default, while
        // non-numeric text stops the save with a message. For example, "200" gives 200.
        string pf = pRoot + loginid;
        
        if (txt_space.Value.Trim()!="")
        {
            try
            {
                pspace= Convert.ToInt32(txt_space.Value.Trim());
            }
            catch
            {
                Label2.Text = "空间大小设置有误！";
                Label2.Visible = true;                
                txt_space.Focus();
                return;
            }
        }

        try
        {
            // Any error while creating the folder is caught here. The existence test below then
            // reports the failure whether creation threw or quietly did nothing.
            if (!Directory.Exists(Server.MapPath(pf)))
            {
                Directory.CreateDirectory(Server.MapPath(pf));
            }
        }
        catch
        {            
        }

        if (!Directory.Exists(Server.MapPath(pf)))
        {
            Label2.Visible = true;
            Label2.Text = "操作状态：不能创建文件夹，创建新用户失败！";
            return;
        }

        int approveyes;
        if (chk_approverYes.Checked == true)
            approveyes = 1;
        else
            approveyes = 0;
        
        // state is 0 when the account is created paused and 1 otherwise; approverYes is 1 or 0 in
        // the same way.
        int state = (chk_pause.Checked == true) ? 0 : 1;
        
        string sql = "";

        sql = "insert into vtUser (loginid, password,workno,roleid,roleName,uname,company,dept,duty,email,udate,fpath,phone,state,approverYes,pspace) values (@loginid,@password,@workno,@roleid,@roleName,@uname,@company,@dept,@duty,@email,@udate,@fpath,@phone,@state,@approverYes,@pspace)";

        SqlConnection mycon = LDBcon.getcon();    
        mycon.Open();
        // Both inserts share this serializable transaction, so the user row and the folder row
        // commit or roll back together.
        SqlTransaction myTran = mycon.BeginTransaction(IsolationLevel.Serializable);

        try
        {
            SqlCommand mycmd = new SqlCommand(sql, mycon, myTran);
            // The login id is stored lowercased, and the password is stored encrypted with
            // DESHelper under LDBcon.crppwd.
            mycmd.Parameters.AddWithValue("@loginid", loginid.ToLower());
            mycmd.Parameters.AddWithValue("@password", DESHelper.EncryptDES(txt_password.Text.Trim(), LDBcon.crppwd));
            mycmd.Parameters.AddWithValue("@workno", txt_WorkNo.Text.Trim());
            mycmd.Parameters.AddWithValue("@roleid", roleid);
            mycmd.Parameters.AddWithValue("@roleName", pdp_role.SelectedItem.Text);
            mycmd.Parameters.AddWithValue("@uname", txt_uname.Text.Trim());
            mycmd.Parameters.AddWithValue("@company", pdp_company.SelectedItem.Text.Trim());
            mycmd.Parameters.AddWithValue("@dept", dpd_sector.SelectedItem.Text.Trim());
            mycmd.Parameters.AddWithValue("@duty", dpd_position.SelectedItem.Text.Trim());
            mycmd.Parameters.AddWithValue("@email", txt_mailbox.Text.Trim());
            mycmd.Parameters.AddWithValue("@udate", DateTime.Now);
            mycmd.Parameters.AddWithValue("@fpath", pRoot + loginid);
            mycmd.Parameters.AddWithValue("@phone", txt_phone.Text.Trim());
            mycmd.Parameters.AddWithValue("@state", state);
            mycmd.Parameters.AddWithValue("@approverYes", approveyes);
            mycmd.Parameters.AddWithValue("@pspace", pspace);
            mycmd.ExecuteNonQuery();

            sql = "select folderid from pfolder where tops=1 and ownerloginid='"+txt_loginid.Text.Trim().Replace("'", "''") +"'";
            // The top-level folder row (tops=1) is inserted only if the user doesn't already own
            // one.
            if (!LDBcon.checkexit(sql))
            {
                sql = "insert into pfolder (foldername,ownerloginid,saveWay,fpath,cdate,tops) values (@foldername,@ownerloginid,'folder',@fpath,@cdate,1)";

                mycmd = new SqlCommand(sql, mycon, myTran);
                mycmd.Parameters.AddWithValue("@foldername", txt_uname.Text.Trim() + "的文件夹 ");
                mycmd.Parameters.AddWithValue("@ownerloginid", txt_loginid.Text.Trim().ToLower());
                mycmd.Parameters.AddWithValue("@fpath", pf);
                mycmd.Parameters.AddWithValue("@cdate", DateTime.Now);
                mycmd.ExecuteNonQuery();
            }

            myTran.Commit();

            // Points the opener window at the user list so it reloads and shows the new account.
            ScriptManager.RegisterClientScriptBlock(this.Page, GetType(), " ", "<script>opener.document.location='./UserManagement.aspx';</script>", false);

            // Only the text boxes are cleared; dropdown selections and the space box keep their
            // values for the next entry.
            initialItems();

            Label2.Text = "操作状态：成功创建新用户:" + loginid;
            Label2.Visible = true;
        }
        catch (Exception)
        {
            myTran.Rollback();
            Label2.Visible = true;
            Label2.Text = "操作状态：创建新用户失败！";
        }
        finally
        {
            mycon.Close();
        }
    }
    protected void initialItems()
    { 
        txt_loginid.Text="";
        txt_uname.Text = "";
        txt_password.Text = "";
        txt_WorkNo.Text = "";
        txt_phone.Text = "";
        txt_mailbox.Text = "";
        txt_mobile.Text = "";
        txt_loginid.Focus();
    }
    
    // 取消创建新用户
    
    protected void Button2au_Click(object sender, EventArgs e)
    {
        // Closes the popup on the client side without saving.
        ScriptManager.RegisterClientScriptBlock(this.Page, GetType(), " ", "<script>window.close();</script>", false);
    }    

    /// <summary>
    /// Rules are checked in order and the first failure sets Label2 and returns false. Any
    /// character above 255, such as a CJK character, is rejected. The duplicate check against
    /// vtuser runs last.
    /// </summary>
    protected bool check()
    {
        if (txt_loginid.Text.Trim() == "")
        {
            Label2.Text = "用户登陆名不能为空！";
            Label2.Visible = true;
            txt_loginid.Focus();
            return false;
        }

        string str = txt_loginid.Text.Trim();
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] > 255)
            {
                Label2.Text = "用户名含非法字符！";
                Label2.Visible = true;
                return false;
            }
        }

        if (txt_password.Text.Trim() == "")
        {
            Label2.Text = "登陆密码不能为空！";
            Label2.Visible = true;
            txt_password.Focus();
            return false;
        }

        if (txt_uname.Text.Trim() == "")
        {
            Label2.Text = "用户姓名不能为空！";
            Label2.Visible = true;
            txt_uname.Focus();
            return false;
        }        

        if (pdp_role.SelectedItem.Text.Trim() == "")
        {
            Label2.Text = "用户角色不能为空！";
            Label2.Visible = true;
            pdp_role.Focus();
            return false;
        }

        string sqlstr = "select loginid from vtuser where loginid='" + txt_loginid.Text.Trim().Replace("'", "''") + "'";
        if (LDBcon.checkexit(sqlstr))
        {
            Label2.Text = "用户已经存在";
            Label2.Visible = true;
            txt_loginid.Focus();
            return false;
        }

        return true;
    }
}
