/*
 * Shows every row of the user_adds table in a DataList, newest first, and lets permitted users
 * delete rows. Page_Load requires a logged-in session and either the vtRole/sysMgt right or the
 * db_owner role, and binds the list only on the first request. The delete handler reads the row id
 * from the item's Label4, deletes the row in a transaction, logs the action with the user's name
 * and client IP, then rebinds the list. ItemDataBound adds a browser confirm prompt to each row's
 * delete button.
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

public partial class SystemManagement_userAdds : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }

        string loginID = Session["loginID"].ToString();
        // The role name is lowercased so the db_owner comparison ignores case, and single quotes
        // are doubled to keep the login id inside the SQL literal.
        string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

        // Access is granted if either the right check passes or the role is db_owner.
        if (!document.checkRight(loginID, "vtRole", "sysMgt") && rolename != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
        }

        if (!this.Page.IsPostBack)
        {
            getlist();
            
        } 
    }

    protected string getUname(object logid)
    {
        // Trims the login id and doubles its quotes before looking up the user's name.
        return LDBcon.comClassRetStr("select uname from vtuser where loginid='" + logid.ToString().Trim().Replace("'", "''") + "'", "uname");
    }
    protected string mjYes(object inpt)
    {
        // Convert.ToBoolean throws on values it cannot convert, and a true or false value maps to
        // one of two fixed labels.
        bool a = Convert.ToBoolean(inpt);
        if (a)
        {
            return "是";
        }
        return "否";
    }
    protected void DataList1_DeleteCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string uploadpeople = Session["loginid"].ToString();
        // The current user's name is looked up for the log entry.
        string uploaders = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + uploadpeople.Replace("'", "''") + "'", "uname");


        DataList1.EditItemIndex = e.Item.ItemIndex;
        if (e.CommandName=="delete")
        {
            System.Web.UI.WebControls.Label lbl=new Label() ;
            if (e.Item.FindControl("Label4") != null)
            {
                lbl = (Label)e.Item.FindControl("Label4");
            }
            // The row's display name is read before the delete, because the row is gone afterwards
            // and the log text needs it.
            string rname = LDBcon.comClassRetStr("select show_name from user_adds where id=" + lbl.Text.Trim(), "show_name");

            bool dresult=false;
            SqlConnection mycon = LDBcon.getcon();
            mycon.Open();
            // On any error the delete is rolled back and the exception rethrown, and the finally
            // block closes the connection either way.
            SqlTransaction Tran = mycon.BeginTransaction();
            SqlCommand cmd = mycon.CreateCommand();
            cmd.Transaction = Tran;
            try
            {

                cmd.CommandText = "delete from user_adds where id=" + lbl.Text.Trim();
                cmd.ExecuteNonQuery();
                dresult=true;
                Tran.Commit();



            }
            catch (Exception)
            {
                Tran.Rollback();
                throw;
            }
            finally
            {
               
                mycon.Close();
                
            }

            if (!dresult)
            {
                Response.Write("<script>alert('删除失败！');</script>");
            }
            else
            {
                string ip = Request.ServerVariables["REMOTE_ADDR"];
                // A log entry is written only after the commit, with the user's name, the deleted
                // row's name, the current time and the client IP.
                BelveTia.insertvtLog(uploaders, "删除记录: " + rname, "用户自定义字段操作", System.DateTime.Now, ip);
            }
            getlist();


        }
    }

    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            ImageButton down = ((ImageButton)e.Item.FindControl("ImageButton6"));
            // Returning the confirm result cancels the postback when the user declines.
            down.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");
        }
    }


    protected void getlist()
    {
        string sqlstr="select * from user_adds order by id desc";
        System.Data.DataTable tb = LDBconTow.getTbl(sqlstr);
        DataList1.DataSource = tb;
        DataList1.DataBind();


    }
}
