/*
 * Lists every vtUser row in pages of 50 and lets an authorised user delete a user along with that
 * user's folders, files and folder permissions. It also exports the user table to Excel and opens
 * the add-user popup. Page_Load checks the login and the userRoleMgt right or db_owner role. On
 * the first request it binds the list and keeps the current user's name in Label7 for the audit
 * log. The current page number lives in Label2 and the page count in Label5, so paging state
 * travels across postbacks in those labels, and each command that changes data or the page rebinds
 * through getlist.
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


public partial class SystemManagement_UserManagement : System.Web.UI.Page
{
    protected  string pRoot = "../users/";
    protected void Page_Load(object sender, EventArgs e)
    {
        
        if(Session["loginID"]==null)
        {
            Response.Redirect("../relogin.aspx");
        }
        string loginid = Session["loginID"].ToString();
        string role_name = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        if (document.checkRight(loginid, "vtRole", "userRoleMgt") == false && role_name != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        if (!this.Page.IsPostBack)
        {
            this.getlist();
            //用来获得用户真实姓名
            this.Label7.Text = LDBcon.comClassRetStr("select uname from vtuser where loginid='" +Session["loginid"].ToString().Replace("'", "''")+ "'", "uname");
            
        }
    }
    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {
        
        this.DataList1.EditItemIndex = e.Item.ItemIndex;
        if (e.CommandName == "delete")
        {
            //获取该条记录编号
            Label lbluid = (Label)e.Item.FindControl("Label1");
            // Label1 in each row holds the user id; non-numeric text makes Convert.ToInt32 throw.
            int uid = Convert.ToInt32(lbluid.Text);
            //限制删除admin
            if (check_admin(uid))
            {
                commons.MsgBox("admin 账户不能删除!");
                return;
            }
            //删除记录
            else
            {
                // The display name is read before deletePinfo removes the row, because the log
                // entry below needs it.
                string uname = LDBcon.comClassRetStr("select uname from vtuser where uid="+uid+"", "uname");
                deletePinfo(uid);
                string strHostName = "";
                strHostName = Request.ServerVariables["REMOTE_ADDR"];
                BelveTia.insertvtLog(this.Label7.Text, "删除记录,用户名称："+uname, "用户管理操作(表：vtUser,pfile,pfolder)", System.DateTime.Now, strHostName);
                
            }
            this.getlist();
            
        }
    }
    //删除用户的文档和文件夹信息
    // <param name="uid">用户ID</param>
    protected void deletePinfo(int uid)
    {
        //获取该用户登陆名
        string strLoginId = LDBcon.comClassRetStr("select loginid from vtUser where uid=" + uid + "", "loginid");
        //SQL语句
        string strSql ="";
        //开始事务
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        // All four deletes share one serializable transaction, so a failure in any of them undoes
        // the others.
        SqlTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable);
        SqlCommand cmd = new SqlCommand(strSql,conn,tran);
        try
        {
            //1.删除泛目录下的文件
            strSql = "delete from pfile where folderno in (select folderid from pfolder where ownerloginid=@loginid)";
            // Files go first because they are found through the user's folders. Deleting pfolder
            // first would leave this subquery empty and the files behind.
            cmd = new SqlCommand(strSql, conn, tran);
            // If the login lookup returns null, an empty string is passed instead, and the deletes
            // then match only rows whose login is empty.
            cmd.Parameters.AddWithValue("@loginid", strLoginId ?? "");
            cmd.ExecuteNonQuery();

            //2.删除泛目录下的文件夹
            strSql = "delete from pfolder where ownerloginid=@loginid";
            cmd = new SqlCommand(strSql, conn, tran);
            cmd.Parameters.AddWithValue("@loginid", strLoginId ?? "");
            cmd.ExecuteNonQuery();
            //等1步完成方能开始记录删除用户信息
            //3.记录删除用户信息
            strSql = "delete from vtuser where loginid=@loginid";
            cmd = new SqlCommand(strSql, conn, tran);
            cmd.Parameters.AddWithValue("@loginid", strLoginId ?? "");
            cmd.ExecuteNonQuery();

            //4.删除目录权限信息

            strSql = "delete from pfolderpower where loginid=@loginid or ownerloginid=@loginid";
            // Permission rows are removed whether the user is the grantee or the folder owner.
            cmd = new SqlCommand(strSql, conn, tran);
            cmd.Parameters.AddWithValue("@loginid", strLoginId ?? "");
            cmd.ExecuteNonQuery();
            tran.Commit();
            commons.MsgBox("成功删除用户："+strLoginId); 
        }
        catch
        {
            // On any error the transaction is rolled back and the exception passed on to the
            // delete handler; the finally block closes the connection either way.
            tran.Rollback();
            throw;
        }
        finally
        {
            conn.Close();
        }
    }
    protected bool check_admin(int uid)
    {
        bool fb = false;
        // Returns true only when that uid belongs to the account whose login is admin, which
        // DataList1_DeleteCommand refuses to delete.
        string mstr = "select uid from vtuser where uid= " + uid + " and loginid='admin' ";
        if (LDBcon.checkexit(mstr))
        {
            fb = true;
        }
        return fb;
        
    }
    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {
        // Only ordinary and alternating rows get the delete-button setup; other row types are
        // skipped.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {

            ImageButton btnDel = (ImageButton)e.Item.FindControl("ImageButton5");
            // In the trial build the delete button is disabled and given a tooltip. Otherwise a
            // browser confirm must return true before the postback happens.
            if (LDBcon.ver_flag == "trial")
            {
                btnDel.Enabled = false;
                btnDel.ToolTip = "试用版不允许删除用户";

            }
            else
            {
                btnDel.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");
            }
          
        }
    }
    protected void getlist()          
    {
        // Label2 holds the 1-based page number, which becomes PagedDataSource's 0-based
        // CurrentPageIndex.
        int pindex = Convert.ToInt32(Label2.Text);
        string mstr = "select * from vtUser";
        DataTable dc = LDBconTow.getTbl(mstr);
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dc.DefaultView;
        pds.AllowPaging = true;
        pds.PageSize = 50;
        Label5.Text = pds.PageCount.ToString();
        pds.CurrentPageIndex = pindex - 1;
        this.LinkButton1.Enabled = true;
        this.LinkButton2.Enabled = true;
        // With 120 users and 50 per page, PageCount is 3. On page 1 the previous link is disabled,
        // on page 3 the next link, and on page 2 both stay enabled. With a single page both are
        // disabled.
        if (pindex == 1)
        {
            this.LinkButton1.Enabled = false;
        }
        if (pindex == pds.PageCount)
        {
            LinkButton2.Enabled = false;
        }
        
            this.DataList1.DataSource = pds;
            this.DataList1.DataBind();
        
    }
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        
    }
    protected void ImageButton3_Click(object sender, ImageClickEventArgs e)
    {
        string mstr = "select "+
              "loginid as 登陆名 , "+
              "uname as 用户姓名, "+
              "roleid as 角色id, "+
              "dept as 所在部门, "+
              "email as 邮箱, "+
              "phone as 电话 "+
              "from vtuser";
        common.toExcel(mstr,"用户表");
    }
    public static void getDropDownListt(DropDownList dv, string str)
    {
        // Binds any query that returns RoleName and RoleID columns to the given list. The reader
        // is disposed before the finally block closes the connection.
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        try
        {
            SqlCommand cmdd = new SqlCommand(str, conn);
            cmdd.CommandType = CommandType.Text;
            using (SqlDataReader myData = cmdd.ExecuteReader())
            {
                dv.DataTextField = "RoleName";
                dv.DataValueField = "RoleID";
                dv.DataSource = myData;
                dv.DataBind();
            }
        }
        finally
        {
            conn.Close();
        }
    }
    protected void ImageButton1_Click1(object sender, ImageClickEventArgs e)
    {
        string strjs = "addUser.aspx";
        // Opens addUser.aspx in a new 668-pixel-wide window by writing a script into the response.
        Response.Write("<script>window.open( '" + strjs + "','','width=668,top=0,left=0,toolbar=no,menubar=no,scrollbars=no,resizable=no,location=no,status=no')</script>");
    }
    protected void ImageButton7_Click(object sender, EventArgs e)
    {
        // Previous and next only shift Label2 by one. getlist disables the links at the first and
        // last page, which keeps the number in range.
        Label2.Text = System.Convert.ToString(System.Convert.ToInt32(Label2.Text) - 1);
        getlist();
    }
    protected void ImageButton8_Click(object sender, EventArgs e)
    {
        Label2.Text = System.Convert.ToString(System.Convert.ToInt32(Label2.Text) + 1);
        getlist();

    }
    protected void DataList1_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
}
