/*
 * Lists the roles in vtrole ordered by roleType, thirty per page in DataList1. From this page the
 * user can open popups to add a role (addRole.aspx) or edit one (updateRole.aspx), export roles to
 * Excel, and delete roles. Access needs a session login and either the userRoleMgt right or the
 * db_owner role. A delete is refused for the db_owner role and for roles still held by users with
 * state 1. Otherwise the role and its vtfile_power rows are removed in one transaction, and the
 * change is logged and the list reloaded only on success.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public class SystemManagement_SettingRole : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected ImageButton ImageButton3;
    protected DataList DataList1;
    protected LinkButton LinkButton1;
    protected Label Label1;
    protected Label Label2;
    protected Label Label3;
    protected Label Label4;
    protected Label Label5;
    protected Label Label6;
    protected LinkButton LinkButton3;
    protected Label Label7;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        String loginID = Session["loginID"].ToString();
        String currRole = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

        if (document.checkRight(loginID, "vtRole", "userRoleMgt") == false  && currRole != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        // getlist parses Label2's current text as the page number.
        if (!Page.IsPostBack)
        {
            getlist();
        }

    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Only data rows in the Normal or Alternate state get the confirmation, which names the
        // value in cell 2 and attaches to the first control of cell 1.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if ((e.Row.RowState == DataControlRowState.Normal) || (e.Row.RowState == DataControlRowState.Alternate))
            {
                ((LinkButton)e.Row.Cells[1].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除：\"" + e.Row.Cells[2].Text + "\"吗?')");
            }
        }
    }
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        String uu = "addRole.aspx";
        // The popup is opened by script written into the response.
        Response.Write("<script>window.open( '" + uu + "','','width=606,top=3,left=250,toolbar=no,menubar=no,scrollbars=no,resizable=no,location=no,status=no')</script>");  
    }
    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        string loginID = Session["loginid"].ToString();
        if (e.CommandName == "delete")
        {
            Label lbl = (Label)e.Item.FindControl("lbl_roleid");
            int id = Convert.ToInt32(lbl.Text);
            // A role named db_owner cannot be deleted, and the handler stops with a message box.
            if (LDBcon.checkexit("select roleid from vtrole where roleid= " + id + " and roleName='db_owner' "))
            {
                commons.MsgBox("系统管理员角色不能删除!");
                return;
            }
            // Only users with state 1 block the delete, so a role held solely by users in other
            // states can still be removed.
            if (LDBcon.checkexit("select roleid from vtUser where roleid= " + id + " and state=1 "))
            {
                commons.MsgBox("该角色已经分配给系统用户，不能删除!");
                return;
            }
            // The user's name is fetched before the transaction, for use in the log entry
            // afterward.
            string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginID.Replace("'", "''") + "'", "uname");

            String qry;

            qry = "delete from vtrole where roleid=" + id;
            System.Data.SqlClient.SqlConnection myConn = LDBcon.getcon();
            SqlTransaction myTrans = null;
            System.Data.SqlClient.SqlCommand myCommand = null;
            // tag is set once both deletes have run, and it gates the logging and the list
            // refresh.
            bool tag = false;
            try
            {
                myConn.Open();
                myTrans = myConn.BeginTransaction();
                myCommand = myConn.CreateCommand();
                myCommand.Transaction = myTrans;

                // The role row and its vtfile_power permission rows are deleted under the same
                // transaction, so either both removals persist or neither does.
                myCommand.CommandText = qry;
                myCommand.ExecuteNonQuery();
                qry = "delete  from vtfile_power where roleid=" + id;
                myCommand.CommandText = qry;
                myCommand.ExecuteNonQuery();
                tag = true;
                myTrans.Commit();
            }
            catch
            {
                // Any exception rolls back both deletes, and no message is shown to the user.
                myTrans.Rollback();
            }
            finally
            {
                // The connection is closed whatever the outcome.
                myConn.Close();
            }
            if (tag)
            {
                string IP = "";
                IP = Request.ServerVariables["REMOTE_ADDR"];
                BelveTia.insertvtLog(uname, "删除记录", "角色操作(表vtRole)", DateTime.Now, IP);
                getlist();
            }

        }
    }
    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {

        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {

            // The control with ID LinkButton2 is cast to ImageButton.
            ImageButton ib_Delete = (ImageButton)e.Item.FindControl("LinkButton2");
            ib_Delete.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");
        }
    }
    /// <summary>
    /// Uses the same in-memory paging as the log page, but with thirty rows per page and no page
    /// dropdown.
    /// </summary>
    protected void getlist()
    {
        int pageNo = Convert.ToInt32(Label2.Text);

        string sql;
         sql = "select * from vtrole order by  roleType";
        
        DataTable dt = LDBconTow.getTbl(sql);
        PagedDataSource pgd = new PagedDataSource();

        pgd.DataSource = dt.DefaultView;
        pgd.AllowPaging = true;
        //定义每页显示条数
        pgd.PageSize = 30;
        Label5.Text = pgd.PageCount.ToString();
        pgd.CurrentPageIndex = pageNo - 1;

        LinkButton1.Enabled = true;
        LinkButton3.Enabled = true;

        // Previous is disabled on page 1 and next on the last page.
        if (pageNo == 1)
        {
            LinkButton1.Enabled = false;            
        }
        if (pageNo == pgd.PageCount)
        {
            LinkButton3.Enabled = false;
        }

        DataList1.DataSource = pgd;
        DataList1.DataBind();
    }
    protected void ImageButton3_Click(object sender, ImageClickEventArgs e)
    {
        common.toExcel("select rolename as 角色名称,roleType as 角色类型,sys as 系统管理权,sysMgt as 系统设置管理权,foldermgt as 文件类别管理权, ftpMgt as ftp管理权, userRoleMgt as 用户权限管理权,othersMgt as 其它管理权 from VTRole order by roleid desc", "角色记录表");
    }
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        // The role id travels in the clicked link's CommandName and is passed to updateRole.aspx
        // as the id parameter.
        LinkButton lb_edit = sender as LinkButton;
        String uu = "updateRole.aspx?id=" + lb_edit.CommandName;
        Response.Write("<script>window.open( '" + uu + "','','width=606,top=0,left=0,toolbar=no,menubar=no,scrollbars=no,resizable=no,location=no,status=no')</script>");  
    }
    
   
    protected void ImageButton7_Click(object sender, EventArgs e)
    {
        // Moves back one page by decrementing Label2 and rebuilding the list.
        Label2.Text = Convert.ToString(Convert.ToInt32(Label2.Text) - 1);
        getlist();
    }
    protected void ImageButton8_Click(object sender, EventArgs e)
    {
        // Moves forward one page by incrementing Label2 and rebuilding the list.
        Label2.Text = Convert.ToString(Convert.ToInt32(Label2.Text) + 1);
        getlist();
    
    }

    protected void LinkButton2_Click(object sender, ImageClickEventArgs e)
    {
    }
}
