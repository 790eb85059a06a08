/*
 * Edits the per-role permission flags stored in vtfile_power for one tree node, named by the id
 * query string value. On the first request, after a rights check, it shows the id and the node's
 * treename and binds GridView4 to that node's rows. Each header "select all" handler passes a
 * column index and a row checkbox id to CheckBox_selectAll, which sets that checkbox in every row.
 * Button5_Click runs the same rights check, reads every row's checkboxes back as 1 or 0, and
 * issues one UPDATE per row keyed by the id in the row's Label2.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_updatefmqx : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login in session, only the status text is set and the page loads nothing.
        if (Session["loginid"] == null)
        {
            lbl_state.Text = "  状态提示：您的会话已经过期 ！";
            return ;
        }
        if (!Page.IsPostBack)
        {
            // Session keys in ASP.NET session state are case-insensitive, so loginID reads the
            // same entry that was checked as loginid.
            string loginid = Session["loginID"].ToString();
            string sql = @"select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ";
            string rolename = LDBcon.comClassRetStr(sql, "rolename").ToLower();
            // Only callers with the userRoleMgt right on vtRole, or a role named db_owner in any
            // letter case, pass; Response.Redirect ends the response by default, so rejected
            // callers never reach the binding below.
            if (!document.checkRight(loginid, "vtRole", "userRoleMgt") && rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }
            // The id comes straight from the URL, so it is HTML-encoded before it is put into the
            // label.
            Label9.Text = HttpUtility.HtmlEncode(Request.QueryString["id"].ToString());
            // The node's name is fetched by treeid, with single quotes in the id doubled inside
            // the literal.
            Label3.Text = LDBcon.comClassRetStr("select treename from vttree where treeid='" + Request.QueryString["id"].ToString().Trim().Replace("'", "''") + "'", "treename");
            grid4Bind();
        }
    }
    protected void grid4Bind()
    {
        // The grid's SqlDataSource gets its connection string and query here, and DataBind is
        // called explicitly; the rows are those of this treeid, one per role.
        string qst = "SELECT * FROM vtfile_power WHERE treeid ='" + Request.QueryString["id"].Trim().Replace("'", "''") + "'";
        SqlDataSource4.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource4.SelectCommand = qst;
        GridView4.DataBind();
    }
    /// <summary>
    /// Maps a role id to its roleName by putting the trimmed value into the query as a bare number
    /// literal; a null value becomes an empty string through Convert.ToString.
    /// </summary>
    protected string Getjs(object o)
    {
        string rold = System.Convert.ToString(o).Trim();
        string sel = "select roleName from vtRole where roleid=" + rold + "";
        string ro = LDBcon.comClassRetStr(sel, "roleName");
        return ro;
    }
    
    /// <summary>
    /// The header handlers differ only in the cell index and row checkbox id they pass, and these
    /// must match what Button5_Click reads. For example, CheckBox11 drives CheckBox1 in cell 4,
    /// which is saved as reads.
    /// </summary>
    protected void CheckBox11_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c, 4, "CheckBox1");
    }
    protected void CheckBox12_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c, 5, "CheckBox2");
    }
    protected void CheckBox13_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c, 6, "CheckBox3");
    }
    protected void CheckBox15_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        // CheckBox15 drives CheckBox5 in cell 18, which Button5_Click reads as verPrintss and
        // writes into the verdownload column.
        this.CheckBox_selectAll(this.GridView4, c, 18, "CheckBox5");
    }
    protected void CheckBox17_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        // CheckBox17 through CheckBox20 cover cells 7 to 10, which are saved as deletes, lends,
        // prints and attris.
        this.CheckBox_selectAll(this.GridView4, c, 7, "CheckBox7");
    }
    protected void CheckBox18_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c, 8, "CheckBox8");
    }
    protected void CheckBox19_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c, 9, "CheckBox9");
    }
    protected void CheckBox20_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        CheckBox_selectAll(this.GridView4, c, 10, "CheckBox10");
    }

    protected void Button5_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        // The rights check is repeated on save, so a postback cannot skip the check done on first
        // load.
        string loginid = Session["loginID"].ToString();
        string rolename = LDBcon.comClassRetStr(@"select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        if (!document.checkRight(loginid, "vtRole", "userRoleMgt") && rolename != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        if (GridView4.Rows.Count != 0)
        {
            for (int i = 0; i < GridView4.Rows.Count; i++)
            {
                // The row key comes from Label2 in the first cell and goes unquoted into the WHERE
                // clause as {9}.
                Label lable = GridView4.Rows[i].Cells[0].FindControl("Label2") as Label;
                string id = lable.Text;
                CheckBox c1 = GridView4.Rows[i].Cells[4].FindControl("CheckBox1") as CheckBox;
                int Reads = c1.Checked ? 1 : 0;
                CheckBox c2 = GridView4.Rows[i].Cells[5].FindControl("CheckBox2") as CheckBox;
                int Adds = c2.Checked ? 1 : 0;
                CheckBox c3 = GridView4.Rows[i].Cells[6].FindControl("CheckBox3") as CheckBox;
                int Download = c3.Checked ? 1 : 0;
                CheckBox c4 = GridView4.Rows[i].Cells[7].FindControl("CheckBox7") as CheckBox;
                int Deletes = c4.Checked ? 1 : 0;
                CheckBox c5 = GridView4.Rows[i].Cells[8].FindControl("CheckBox8") as CheckBox;
                int lends = c5.Checked ? 1 : 0;
                CheckBox c6 = GridView4.Rows[i].Cells[9].FindControl("CheckBox9") as CheckBox;
                int prits = c6.Checked ? 1 : 0;
                CheckBox c7 = GridView4.Rows[i].Cells[10].FindControl("CheckBox10") as CheckBox;
                int attris = c7.Checked ? 1 : 0;

                // Cells 11 to 15 hold the attachment flags, saved as attAdds, attReads,
                // attdownload, attPrints and attDels.
                CheckBox attAdds = GridView4.Rows[i].Cells[11].FindControl("attAdds") as CheckBox;
                int attAddss = attAdds.Checked ? 1 : 0;
                CheckBox attReads = GridView4.Rows[i].Cells[12].FindControl("attReads") as CheckBox;
                int attReadss = attReads.Checked ? 1 : 0;
                CheckBox attDownload = GridView4.Rows[i].Cells[13].FindControl("attDownload") as CheckBox;
                int attDownloads = attDownload.Checked ? 1 : 0;
                CheckBox attPrints = GridView4.Rows[i].Cells[14].FindControl("attPrints") as CheckBox;
                int attPrintss = attPrints.Checked ? 1 : 0;
                CheckBox attDels = GridView4.Rows[i].Cells[15].FindControl("attDels") as CheckBox;
                int attDelss = attDels.Checked ? 1 : 0;

                CheckBox verAdds = GridView4.Rows[i].Cells[16].FindControl("verAdds") as CheckBox;
                int verAddss = verAdds.Checked ? 1 : 0;
                CheckBox verReads = GridView4.Rows[i].Cells[17].FindControl("verReads") as CheckBox;
                int verReadss = verReads.Checked ? 1 : 0;
                // Cells 18 and 19 cross over. CheckBox5 in cell 18 gives verPrintss, which fills
                // {4} (verdownload). The verPrints control in cell 19 gives verDownloadss, which
                // fills {21} (verPrints).
                CheckBox verPrints = GridView4.Rows[i].Cells[18].FindControl("CheckBox5") as CheckBox;
                int verPrintss = verPrints.Checked ? 1 : 0;
                CheckBox verDownloads = GridView4.Rows[i].Cells[19].FindControl("verPrints") as CheckBox;
                int verDownloadss = verDownloads.Checked ? 1 : 0;
                CheckBox verPrins = GridView4.Rows[i].Cells[20].FindControl("verDels") as CheckBox;
                int verPrinss = verPrins.Checked ? 1 : 0;
                CheckBox relatedadd = GridView4.Rows[i].Cells[21].FindControl("relatedAdds") as CheckBox;
                int relatedadds = relatedadd.Checked ? 1 : 0;
                CheckBox relateddel = GridView4.Rows[i].Cells[22].FindControl("relatedDels") as CheckBox;
                int relateddels = relateddel.Checked ? 1 : 0;
                CheckBox mapAdd = GridView4.Rows[i].Cells[23].FindControl("mapAdds") as CheckBox;
                int mapAdds = mapAdd.Checked ? 1 : 0;
                CheckBox mapDel = GridView4.Rows[i].Cells[24].FindControl("mapDels") as CheckBox;
                int mapDels = mapDel.Checked ? 1 : 0;

                // Cell 25 holds the online-document edit flag, saved as editOffice.
                CheckBox Check_editOffice = GridView4.Rows[i].Cells[25].FindControl("chk_editOffice") as CheckBox;
                int editOffice = Check_editOffice.Checked ? 1 : 0;
                // The status label is looked up inside UpdatePanel2 on each row, so the message is
                // written where the partial update shows it.
                Label Label4 = (Label)UpdatePanel2.FindControl("Label4");

                try
                {
                    // The placeholders are not in column order, and each number picks an argument
                    // by position. For example, {9} is the row id and attAdds={10} takes attAddss,
                    // the eleventh argument. Adding a column means keeping the format string and
                    // the argument list in step.
                    string updtsql = @"update vtfile_power set reads={0},adds={1},download={2},attdownload={3},verdownload={4},deletes={5},lends={6},prints={7},attris={8},attAdds={10},attReads={11},attPrints={12},attDels={13},verAdds={20},verReads={14},verDels={15},verPrints={21},relatedAdds={16},relatedDels={17},mapAdds={18},mapDels={19},editOffice={22} where id={9}";
                    LDBcon.executeQry(string.Format(updtsql, Reads, Adds, Download, attDownloads, verPrintss, Deletes, lends, prits, attris, id, attAddss, attReadss, attPrintss, attDelss, verReadss, verPrinss, relatedadds, relateddels, mapAdds, mapDels, verAddss, verDownloadss, editOffice));
                    // The message is set on every row, so after the loop it shows only the outcome
                    // of the last row; a failed row does not stop the rows after it.
                    Label4.Text = "成功更新数据！";
                }
                catch
                {
                    Label4.Text = "更新数据失败！";
                }
            }
        }
    }
    protected void mapDels_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c23 = sender as CheckBox;
        // The map columns sit in cells 23 and 24, and the related columns in cells 21 and 22. Each
        // header passes the same id that Button5_Click finds there.
        this.CheckBox_selectAll(this.GridView4, c23, 24, "mapDels");
    }
    protected void mapAdds_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c22 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c22, 23, "mapAdds");
    }
    protected void relatedDels_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c21 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c21, 22, "relatedDels");
    }
    protected void relatedAdds_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c20 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c20, 21, "relatedAdds");
    }
    protected void verDels_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c19 = sender as CheckBox;
        // verDels is in cell 20, which Button5_Click reads into verPrinss and writes to the
        // verDels column.
        this.CheckBox_selectAll(this.GridView4, c19, 20, "verDels");
    }
    protected void verAdds_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c16 = sender as CheckBox;
        // The version headers use cell 16 for verAdds, 17 for verReads and 19 for the verPrints
        // control, the same cells the save handler reads.
        this.CheckBox_selectAll(this.GridView4, c16, 16, "verAdds");
    }
    protected void verPrints_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c15 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c15, 19, "verPrints");
    }
    protected void verReads_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c14 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c14, 17, "verReads");
    }
    protected void attDels_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c12 = sender as CheckBox;
        // The attachment headers use cells 11 to 15 in the same order that Button5_Click reads
        // them.
        this.CheckBox_selectAll(this.GridView4, c12, 15, "attDels");
    }
    protected void attPrints_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c11 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c11, 14, "attPrints");
    }
    protected void attDownload_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c10 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c10, 13, "attDownload");
    }
    protected void attReads_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c9 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c9, 12, "attReads");
    }
    protected void attAdds_all_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c8 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c8, 11, "attAdds");
    }
  
    /// <summary>
    /// Sets the checkbox with id checkid in cell clm of every row to the header's state; the two
    /// loops only differ in assigning true or false. The status text is cleared first, so an
    /// earlier save message does not stay after the selection changes. An empty grid changes
    /// nothing.
    /// </summary>
    protected void CheckBox_selectAll(GridView mGridView, CheckBox c, int clm, string checkid)
    {
        Label4.Text = "";
        if (mGridView.Rows.Count != 0)
        {
            if (c.Checked)
            {
                for (int i = 0; i < mGridView.Rows.Count; i++)
                {
                    CheckBox c1 = mGridView.Rows[i].Cells[clm].FindControl(checkid) as CheckBox;
                    c1.Checked = true;
                }
            }
            else
            {
                for (int j = 0; j < mGridView.Rows.Count; j++)
                {
                    CheckBox c1 = mGridView.Rows[j].Cells[clm].FindControl(checkid) as CheckBox;
                    c1.Checked = false;
                }
            }
        }
    }
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
       // A change to a single row checkbox only clears the status message, so an earlier save
       // result is not shown for unsaved edits.
       Label Label4 = (Label)UpdatePanel2.FindControl("Label4");
       Label4.Text = "";
    }
    
    /*选择编辑在线文档权限全选*/
    protected void chk1_editOffice_CheckedChanged(object sender, EventArgs e)
    {
        // The header for online-document editing sets chk_editOffice in cell 25, which is the cell
        // Button5_Click reads as editOffice.
        CheckBox c25 = sender as CheckBox;
        this.CheckBox_selectAll(this.GridView4, c25, 25, "chk_editOffice");
    }
}
