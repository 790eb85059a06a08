/*
 * Builds the side navigation for the logged-in user's files and folders. On the first request it
 * fills two tree views from the user's top-level folder rows and resets the first root node's text
 * and value. It then gathers the owners who have granted this user folder access into a quoted
 * list and fills the owner drop-down from it. A "pg" query value chooses the open accordion pane.
 * Choosing an owner rebinds the shared-folder grid with parameters for the user and that owner,
 * and an empty choice clears the grid.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


public class pfile_myfileLeft : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected TreeView TreeView1;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected DropDownList DropDownList1;
    protected GridView grid_shared;
    protected SqlDataSource SqlDataSource1;
    protected UpdatePanel UpdatePanel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected TreeView treevFolder;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected AjaxControlToolkit.Accordion Accordion1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        string memid = "";
        // With no login id in session the page returns early, leaving every control unfilled.
        if (Session["loginid"] == null)
        {

            return;
        }
        memid = Session["loginID"].ToString();
        // Doubling single quotes keeps the id inside the quoted literals of the SQL strings built
        // below.
        string memidSql = memid.Replace("'", "''");
        // Skipped on postbacks, so a drop-down change does not rebuild the trees or the owner
        // list.
        if (!IsPostBack)
        {
            string selectSql = "select * from pFolder where tops=1 and ownerloginid='" + memidSql + "'";

            // Both trees are filled from the same query, and only the page name passed differs.
            LDBcon.getpf(TreeView1, selectSql, 1, "pfiles.aspx");
            LDBcon.getpf(treevFolder, selectSql, 1, "pfolder.aspx");

            if (TreeView1.Nodes.Count != 0)
            {
                // The root node's text and value are replaced with the top-level folder's name and
                // id, each read by its own query.
                TreeNode tnv = TreeView1.Nodes[0];

                tnv.Text = LDBcon.comClassRetStr("select folderName from pFolder where ownerloginid='"+memidSql+"' and tops=1", "folderName").Trim();
                tnv.Value = LDBcon.comClassRetStr("select folderid from pFolder where ownerloginid='" + memidSql + "' and tops=1", "folderid").Trim();
            }

            //绑定共享文件
            //1 取出loginname 
            SqlConnection con = LDBcon.getcon();
            SqlCommand com = con.CreateCommand();
            // Grouping gives one row per owner even when that owner shared several folders.
            com.CommandText = "select ownerloginid from pFolderPower where loginid=@loginid group by ownerloginid";
            com.Parameters.AddWithValue("@loginid", memid);
            string valid = "";
            // A failed read is swallowed, so the list may be partial or empty and the drop-down is
            // then not bound.
            try
            {
                con.Open();
                SqlDataReader dr = com.ExecuteReader();
                while (dr.Read())
                {
                    // For example, owners a and b' build "'a','b''',".
                    valid += "'"+Convert.ToString(dr[0]).Replace("'", "''")+"',";
                }
                dr.Close();

            }
            catch
            {

            }
            finally
            {
                con.Close();
            }
            //2 执行查询
            if (valid != "")
            {
                // Substring drops the trailing comma, so the example above becomes 'a','b'''.
                LDBconTow.dropdownlistBind(DropDownList1, "Uname", "LoginId", "", "select * from vtUser where loginId in (" + valid.Substring(0, valid.Length - 1) + ")");
            }


            //返回跳转页面
            if (Request.QueryString["pg"] != null)
            {
                // "pg" must be an integer pane index.
                this.Accordion1.SelectedIndex = Convert.ToInt32(Request.QueryString["pg"].ToString());
            }
            

        }
    }
    protected void DropDownList1_TextChanged(object sender,EventArgs e)
    {
        string memid = ""; string commandText = "";
        if (Session["loginID"] == null || Session["loginID"].ToString() == "")
        {
            return;
        }
        memid = Session["loginID"].ToString();
        if (this.DropDownList1.SelectedItem.Text != "")
        {
            // DISTINCT collapses repeated grants of one folder, and the join supplies each
            // folder's name.
            commandText = "select distinct  pfolderpower.folderid,pfolder.folderName from pFolderPower,pfolder where pfolderpower.loginid=@loginid and pfolderpower.ownerloginid=@ownerloginid and pfolder.folderid = pFolderPower.folderid order by pFolderPower.folderid";
            //绑定共享文件夹

            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();

            SqlDataSource1.SelectCommand = commandText;
            // Parameters are cleared first so that values from an earlier selection do not pile
            // up.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectParameters.Add("loginid", memid);
            // The selected value is the owner's LoginId bound from vtUser on first load.
            SqlDataSource1.SelectParameters.Add("ownerloginid", this.DropDownList1.SelectedValue.Trim());

            //databind
            this.grid_shared.DataSource = SqlDataSource1;
            this.grid_shared.DataBind();

        }
        else
        {
            // A null data source binds the grid to no rows, emptying it.
            SqlDataSource1 = null;

            this.grid_shared.DataSource = SqlDataSource1;
            this.grid_shared.DataBind();

        }
    }
}
