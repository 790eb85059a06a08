/*
 * Edits one role's file permissions for each node of a category tree. The role is given by the
 * "id" query value. Page_Load checks the session and the user's rights, then loads the tree and
 * the role name. Picking a node reads that role's vtfile_power row into 22 check boxes.
 * Button1_Click writes the boxes back as 1 or 0, updating the row or inserting a new one. The
 * selected tree ID is kept in TextBox1 between postbacks. The select-all box only changes the
 * check boxes on the page.
 */
using System;
using VTDLL.clsAdoDB;
using System.Data.SqlClient;
public partial class SystemManagement_addRoleQX : System.Web.UI.Page
{
    /// <summary>
    /// Turns request or control text into integer text for joining into SQL. It returns "0" when
    /// the text cannot be parsed, for example on null, empty, "12a" or values outside the int
    /// range. " 7 " gives "7", because TryParse accepts whitespace around the number.
    /// </summary>
    private static string sqlInt(string value)
    {
        int number;
        return int.TryParse(value, out number) ? number.ToString() : "0";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //判断是否过期
        if (Session["loginID"] == null)
        {
            // With no session, the page only shows the expiry notice and disables the save button.
            // Nothing is loaded.
            this.Label3.Text = "您的会话已经过期，请重新登录！";
            this.Button1.Enabled = false;
            return;
        }


        if (!IsPostBack)
        {
            String loginID = Session["loginID"].ToString();
            // Single quotes are doubled because the login ID sits inside a quoted SQL string
            // literal.
            string safeLoginID = loginID.Replace("'", "''");
            string roleName = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + safeLoginID + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // Access needs either the userRoleMgt right on vtRole or a role named db_owner. The
            // role name was lowercased above, so "DB_Owner" also passes.
            if (!VTDLL.clsAdoDB.document.checkRight(loginID, "vtRole", "userRoleMgt"))
            {
                if (roleName != "db_owner")
                {
                    Response.Redirect("../NoAuthority.aspx");
                    return;
                }
            }
            try
            {
                // The current user's role ID and role name are passed to getRead together with the
                // tree name and root "K0" to fill TreeView1.
                int roleID = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + safeLoginID + "'", "RoleID");
                string treeName = LDBconTow.getstring_top();


                LDBcon.getRead(TreeView1, treeName, "K0", "", "", roleID, roleName);//模块名与数据库中表vtTree的treeID关联
                // Shows the name of the role being edited, taken from the query string. A missing
                // "id" makes Trim throw, which falls to the catch below and writes the load-error
                // text.
                this.Label4.Text = LDBcon.comClassRetStr("select roleName from vtrole where roleId=" + sqlInt(Request.QueryString["id"].Trim()), "RoleName");
            }
            catch
            {
                Response.Write("数据加载出错。。。。。。");
            }
            
        }
    }
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        // The node value is the tree ID. TextBox1 keeps it so Button1_Click knows which category
        // to save.
        this.TextBox1.Text = TreeView1.SelectedNode.Value.Trim();
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        SqlCommand cmd = conn.CreateCommand();
        // Both IDs go through sqlInt, so non-numeric input becomes 0 and matches no real row.
        cmd.CommandText = "select * from vtfile_power where roleid=" + sqlInt(Request.QueryString["id"].Trim()) + " and treeid=" + sqlInt(this.TextBox1.Text.Trim());
        SqlDataReader rd = null;
        try
        {
            rd = cmd.ExecuteReader();
            if (rd.Read())
            {
                // A box is ticked only when its column holds exactly 1. Any other number leaves it
                // clear. The box chk_attriUpdates maps to column "attris".
                this.chk_reads.Checked = Convert.ToInt32(rd["reads"]) == 1 ? true : false;
                this.chk_adds.Checked = Convert.ToInt32(rd["adds"]) == 1 ? true : false;
                this.chk_download.Checked = Convert.ToInt32(rd["download"]) == 1 ? true : false;
                this.chk_deletes.Checked = Convert.ToInt32(rd["deletes"]) == 1 ? true : false;
                this.chk_lend.Checked = Convert.ToInt32(rd["lends"]) == 1 ? true : false;
                this.chk_prints.Checked = Convert.ToInt32(rd["prints"]) == 1 ? true : false;
                this.chk_editOffice.Checked = Convert.ToInt32(rd["editOffice"]) == 1 ? true : false;
                this.chk_attriUpdates.Checked = Convert.ToInt32(rd["attris"]) == 1 ? true : false;
                this.chk_attAdds.Checked = Convert.ToInt32(rd["attAdds"]) == 1 ? true : false;
                this.chk_attReads.Checked = Convert.ToInt32(rd["attReads"]) == 1 ? true : false;
                this.chk_attDownload.Checked = Convert.ToInt32(rd["attDownload"]) == 1 ? true : false;
                this.chk_attPrints.Checked = Convert.ToInt32(rd["attPrints"]) == 1 ? true : false;
                this.chk_attDels.Checked = Convert.ToInt32(rd["attDels"]) == 1 ? true : false;
                this.chk_verDownload.Checked = Convert.ToInt32(rd["verdownload"]) == 1 ? true : false;
                this.chk_verPrints.Checked = Convert.ToInt32(rd["verPrints"]) == 1 ? true : false;
                this.chk_verAdds.Checked = Convert.ToInt32(rd["verAdds"]) == 1 ? true : false;
                this.chk_verReads.Checked = Convert.ToInt32(rd["verReads"]) == 1 ? true : false;
                this.chk_verDels.Checked = Convert.ToInt32(rd["verDels"]) == 1 ? true : false;
                this.chk_relatedAdds.Checked = Convert.ToInt32(rd["relatedAdds"]) == 1 ? true : false;
                this.chk_relatedDels.Checked = Convert.ToInt32(rd["relatedDels"]) == 1 ? true : false;
                this.chk_mapAdds.Checked = Convert.ToInt32(rd["mapAdds"]) == 1 ? true : false;
                this.chk_mapDels.Checked = Convert.ToInt32(rd["mapDels"]) == 1 ? true : false;
            }
            else
            {
                // With no row for this role and category, every box is cleared, so a save creates
                // the row later.
                this.chk_reads.Checked = false;
                this.chk_adds.Checked = false;
                this.chk_download.Checked = false;
                this.chk_deletes.Checked = false;
                this.chk_lend.Checked = false;
                this.chk_prints.Checked = false;
                this.chk_editOffice.Checked = false;
                this.chk_attriUpdates.Checked = false;
                this.chk_attAdds.Checked = false;
                this.chk_attReads.Checked = false;
                this.chk_attDownload.Checked = false;
                this.chk_attPrints.Checked = false;
                this.chk_attDels.Checked = false;
                this.chk_verDownload.Checked = false;
                this.chk_verPrints.Checked = false;
                this.chk_verAdds.Checked = false;
                this.chk_verReads.Checked = false;
                this.chk_verDels.Checked = false;
                this.chk_relatedAdds.Checked = false;
                this.chk_relatedDels.Checked = false;
                this.chk_mapAdds.Checked = false;
                this.chk_mapDels.Checked = false;
            }
            rd.Close();
        }
        catch
        { }
        finally
        {
            conn.Close(); 
        }
        // Clears the select-all box and the status line for the new node. The category name is
        // read with its own call after the connection above is closed.
        this.chk_allXX.Checked = false;
        this.Label3.Text = "";
        this.Label2.Text = LDBcon.comClassRetStr("select treeName from vtTree where treeid=" + sqlInt(TreeView1.SelectedNode.Value.Trim()), "treeName");
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // The session and rights checks are repeated here because a save arrives as its own
        // postback, separate from the first-load checks. A missing session returns without any
        // message.
        if (Session["loginID"] == null)
        {
            return;
        }
        string loginID = Session["loginID"].ToString();
        string roleName = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        if (!VTDLL.clsAdoDB.document.checkRight(loginID, "vtRole", "userRoleMgt") && roleName != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }

        // A category must have been chosen through the tree first, since TextBox1 is filled only
        // by TreeView1_SelectedNodeChanged.
        if (this.TextBox1.Text.Trim()=="")
        {
            this.Label3.Text = "请选择文件分类！";
            return;
        }
        int reads=this.chk_reads.Checked==true?1:0;
        int adds=this.chk_adds.Checked==true?1:0;
        int downloads=this.chk_download.Checked==true?1:0;
        int deletes=this.chk_deletes.Checked==true?1:0;
        int lends=this.chk_lend.Checked==true?1:0;
        int prints=this.chk_prints.Checked==true?1:0;
        int editOffice=this.chk_editOffice.Checked==true?1:0;
        int attris=this.chk_attriUpdates.Checked==true?1:0;
        int attAdds=this.chk_attAdds.Checked==true?1:0;
        int attReads=this.chk_attReads.Checked==true?1:0;
        int attDownloads=this.chk_attDownload.Checked==true?1:0;
        int attDels=this.chk_attDels.Checked==true?1:0;
        int attPrints=this.chk_attPrints.Checked==true?1:0;
        int verAdds=this.chk_verAdds.Checked==true?1:0;
        int verDownloads = this.chk_verDownload.Checked == true ? 1 : 0;
        int verPrints = this.chk_verPrints.Checked == true ? 1 : 0;
        int verReads=this.chk_verReads.Checked==true?1:0;
        int verDels=this.chk_verDels.Checked==true?1:0;
        int relatedAdds=this.chk_relatedAdds.Checked==true?1:0;
        int relatedDels=this.chk_relatedDels.Checked==true?1:0;
        int mapAdds=this.chk_mapAdds.Checked==true?1:0;
        int mapDels = this.chk_mapDels.Checked == true ? 1 : 0;
        try
        {
            // One row is kept per role and tree ID. The row is updated when it exists and inserted
            // otherwise.
            if (LDBcon.checkexit("select id from vtfile_power where roleid=" + sqlInt(Request.QueryString["id"].Trim()) + " and treeid= " + sqlInt(this.TextBox1.Text.Trim())))
            {
                // The placeholders follow the argument order, not the column order. roleid and
                // treeid are {20} and {21}, and verPrints and editOffice were added after them as
                // {22} and {23}. A new column needs index {24} and an argument at the end of the
                // list.
                string upd = @"update vtfile_power set adds={0},reads={1},lends={2},download={3},prints={4},deletes={5},attris={6},attAdds={7},attReads={8},attdownload={9},attPrints={10},attDels={11}, verAdds={12},verReads={13},verdownload={14},verPrints={22}, verDels={15},relatedAdds={16},relatedDels={17},mapAdds={18},mapDels={19},editOffice={23} where roleid={20} and treeid={21}";
                LDBcon.executeQry(string.Format(upd, adds, reads, lends, downloads, prints, deletes, attris,
                    attAdds, attReads, attDownloads, attPrints, attDels, verAdds, verReads, verDownloads, verDels, relatedAdds, relatedDels, mapAdds, mapDels,
                    sqlInt(Request.QueryString["id"].Trim()) , sqlInt(this.TextBox1.Text.Trim()), verPrints, editOffice));
                this.Label3.Text = "操作成功！";
            }

            else
            {
                // The column list and the values are in matching order, so a new column must be
                // added in the same place in both.
                LDBcon.executeQry("insert into vtfile_power (adds,reads,lends,  download,prints, deletes, attris, attAdds, attReads,attdownload, attPrints,attDels,"
                                + "verAdds,verReads,verdownload,verPrints,verDels,relatedAdds, relatedDels, mapAdds,mapDels,roleid, treeid , editOffice) values ("
                              + adds + "," + reads + ", " + lends + "," + downloads + "," + prints + "," +
                              deletes + "," + attris + "," + attAdds + "," + attReads + "," + attDownloads + "," + attPrints + "," + attDels
                              + "," + verAdds + "," + verReads + "," + verDownloads + "," + verPrints + "," + verDels + "," + relatedAdds + "," + relatedDels + "," + mapAdds + "," + mapDels + ","
                              + sqlInt(Request.QueryString["id"].Trim()) + "," + sqlInt(this.TextBox1.Text.Trim()) + "," + editOffice + ") ");
                this.Label3.Text = "操作成功！";
            }
            
        }
        catch (Exception)
        {
            // Any failure in the check, update or insert shows only this general message.
            this.Label3.Text = "操作失败！";
        }
    }
    /// <summary>
    /// Sets all 22 permission boxes to the state of the select-all box. Nothing is stored until
    /// Button1 is clicked.
    /// </summary>
    protected void chk_allXX_CheckedChanged(object sender, EventArgs e)
    {
        if (chk_allXX.Checked == true)
        {
            this.chk_adds.Checked = true;
            this.chk_attAdds.Checked = true;
            this.chk_attDels.Checked = true;
            this.chk_attDownload.Checked = true;
            this.chk_attPrints.Checked = true;
            this.chk_attReads.Checked = true;
            this.chk_attriUpdates.Checked = true;
            this.chk_deletes.Checked = true;
            this.chk_download.Checked = true;
            this.chk_editOffice.Checked = true;
            this.chk_lend.Checked = true;
            this.chk_mapAdds.Checked = true;
            this.chk_mapDels.Checked = true;
            this.chk_prints.Checked = true;
            this.chk_reads.Checked = true;
            this.chk_relatedAdds.Checked = true;
            this.chk_relatedDels.Checked = true;
            this.chk_verAdds.Checked = true;
            this.chk_verDels.Checked = true;
            this.chk_verDownload.Checked = true;
            this.chk_verPrints.Checked = true;
            this.chk_verReads.Checked = true;
        }
        else
        {
            this.chk_adds.Checked = false;
            this.chk_attAdds.Checked = false;
            this.chk_attDels.Checked = false;
            this.chk_attDownload.Checked = false;
            this.chk_attPrints.Checked = false;
            this.chk_attReads.Checked = false;
            this.chk_attriUpdates.Checked = false;
            this.chk_deletes.Checked = false;
            this.chk_download.Checked = false;
            this.chk_editOffice.Checked = false;
            this.chk_lend.Checked = false;
            this.chk_mapAdds.Checked = false;
            this.chk_mapDels.Checked = false;
            this.chk_prints.Checked = false;
            this.chk_reads.Checked = false;
            this.chk_relatedAdds.Checked = false;
            this.chk_relatedDels.Checked = false;
            this.chk_verAdds.Checked = false;
            this.chk_verDels.Checked = false;
            this.chk_verDownload.Checked = false;
            this.chk_verPrints.Checked = false;
            this.chk_verReads.Checked = false;
        }

    }
}
