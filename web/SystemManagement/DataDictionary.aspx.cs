/*
 * Lists the data dictionary categories from the dataDic table and lets authorised users delete
 * them. Access needs a session login plus either the sysMgt right or a role named db_owner.
 * Deleting a category also deletes its dataDetails rows, in one transaction, and then writes a
 * vtlog entry. Five built-in category names are shown in red on binding and are refused on delete,
 * so both lists must be kept in step. Each successful load or delete rebinds the list through
 * getlist.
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

public partial class SystemManagement_DataDictionary : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a session login the page redirects before the rights check reads
        // Session["loginID"].
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        // The rights check and first binding run only on the initial request; later postbacks rely
        // on view state and on the delete handler's own rebind.
        if (!this.Page.IsPostBack)
        {

            //权限管理
            string loginid = Session["loginID"].ToString();
            // Gets the user's role name through the vtuser to vtrole join and lowercases it, so
            // the db_owner test ignores case.
            string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // Access passes if either test succeeds: the sysMgt right in vtRole, or the db_owner
            // role.
            if (document.checkRight(loginid, "vtRole", "sysMgt") == false && rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }

            getlist();
        }
    }
    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {
        //删除数据字典时候删除数据字典类别 
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        string loginid = Session["loginid"].ToString();
        // The user's display name is looked up only to label the log entry written after a
        // successful delete.
        string name = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");


        DataList1.EditItemIndex = e.Item.ItemIndex;
        if (e.CommandName == "delete")
        {
            Label lblname = new Label();
            // If Label4 is not found, the blank new Label stays in place and dataname becomes the
            // empty string.
            if (e.Item.FindControl("Label4") != null)
            {
                lblname = (Label)e.Item.FindControl("Label4");
            }

            string dataname = lblname.Text.Trim();
            // Built-in names are left alone. This is the same five-name list that
            // DataList1_ItemDataBound paints red.
            if (dataname == "公司" || dataname == "部门" || dataname == "角色类别" || dataname == "文件发送组别"||dataname=="职务")//系统自带的名称无须删除
            {
                return;

            }

            bool bolDelete=false;

            SqlConnection conn = LDBcon.getcon();
            conn.Open();
            // Both deletes share one transaction, so a category and its detail rows are removed
            // together or not at all.
            SqlTransaction myTrans = conn.BeginTransaction();
            SqlCommand myCommand = conn.CreateCommand();
            myCommand.Transaction = myTrans;
            try
            {
                //先删除数据字典类别                    
                myCommand.Parameters.AddWithValue("@dataName", dataname);

                myCommand.CommandText = "delete from dataDic where dataName=@dataName";
                myCommand.ExecuteNonQuery();

                myCommand.CommandText = "delete from dataDetails where dataName=@dataName";
                myCommand.ExecuteNonQuery();

                bolDelete = true;

                myTrans.Commit();
            }
            catch (Exception)
            {
                myTrans.Rollback();
                // After the rollback the exception is rethrown, so on failure control leaves the
                // handler before the alert and log code below.
                bolDelete = false; throw;
            }
            finally
            {
                conn.Close();
            }

            if (bolDelete == false)
            {
                Response.Write("<script>alert('删除失败！');</script>");
            }
           

            //操作日志
            else
            {
                //成功操作后插入系统日志表

                string ip = "";
                // The client address recorded in the log comes from REMOTE_ADDR.
                ip = Request.ServerVariables["REMOTE_ADDR"];

                BelveTia.insertvtLog(name, "删除记录: " + dataname, "数据字典操作", DateTime.Now, ip);
            }


            // Rebinding reloads dataDic so the deleted category drops out of the list.
            getlist();
        }

    }

    private static int seldetail(string sqlselectdetail)
    {

        SqlConnection myConnection = LDBcon.getcon();
        myConnection.Open();
        SqlCommand myCommand = myConnection.CreateCommand();

        int count = 0;
        try
        {
            SqlDataReader myReader = myCommand.ExecuteReader();
            while (myReader.Read())
            {
                count = Convert.ToInt32(myReader["dcount"]);
            }
            myReader.Close();
        }
        catch
        {
        }
        finally
        {
            myConnection.Close();
        }
        return count;
    }
    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {

        // Only data rows hold lblname and ImageButton6; header, footer and edit items are skipped.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {

            //对于系统内置的枚举名称，禁止进行修改和删除
            Label LblName = (Label)e.Item.FindControl("lblname");
            string strName = LblName.Text.Trim();
            // Keep this list identical to the one in DataList1_DeleteCommand.
            if (strName == "公司" || strName == "部门" || strName == "角色类别" || strName == "文件发送组别" || strName == "职务")
            {
                LblName.ForeColor = System.Drawing.Color.Red;
                LblName.ToolTip = "系统内置枚举名称";
            }


            ImageButton ImageButton6 = (ImageButton)e.Item.FindControl("ImageButton6");
            // The browser confirm returns false on cancel, which stops the delete postback.
            ImageButton6.Attributes.Add("onclick", "return   confirm('枚举值将同时被删除，您确认要删除吗?');");

        }
    }
    protected void getlist()
    {

        // Newest categories come first because rows are ordered by dataid descending.
        string selsql = "select * from dataDic order by dataid desc";
        DataTable dt = LDBconTow.getTbl(selsql);
        DataList1.DataSource = dt;
        DataList1.DataBind();


    }
}
