/*
 * Manages which users may see a folder: GridView4 lists the users already granted access, and
 * GridView3 lists candidate users, optionally filtered by department. The granted users' uid
 * values are kept as a List<string> in ViewState["fs"], built once by Getpower on first load. Each
 * add or remove changes pFolderPower and that list together, and then Dr2Fy rebinds GridView4 from
 * the list. Panel1 holds the candidate picker and is shown or hidden by the two image buttons. Row
 * controls carry uid values, which GetLoginidByUid converts to loginid before pFolderPower is
 * touched.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class pfile_shared : System.Web.UI.Page

{
    protected void Page_Load(object sender, EventArgs e)
    {
        // An expired session only shows an alert; on first load, returning here leaves every list
        // unbound.
        if (Session["loginID"] == null)
        {
           
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }
        if (!IsPostBack)
        {
           
            Label1.Text = LDBcon.comClassRetStr("select folderName from pFolder where folderid='" + Request.QueryString["id"].Replace("'", "''") + "'", "folderName");

           
            // Fills the department filter from dataDetails, then appends the all-users entry that
            // the filter and paging handlers test for by its exact text.
            LDBconTow.dropdownlistBind(DropDownList1, "nameValue", "nameValue", "", "select distinct * from dataDetails where dataname='部门'");
            DropDownList1.Items.Add("【所有用户】");
            List<string> fs = new List<string>();
            Getpower(fs);
            Dr2Fy(fs);
            // The list is stored so that later postbacks add to or remove from the same set
            // instead of reading the database again.
            this.ViewState["fs"] = fs;
            GridVie3_databinding();
            DropDownList1.Focus();
            
        }
       
    }
 

    protected void GridVie3_databinding()
    {

        // The first candidate list holds every user, sorted by department.
        SqlDataSource1.SelectCommand = "select uid,uname,dept,loginid, duty,mobile,phone,email  from vtuser order by dept";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        GridView3.DataBind();
    }
    /// <summary>
    /// 获取授权人记录
    /// </summary>
    /// <param name="fs"></param>

    public void Getpower(List<string> fs)
    {
        // Each loginid granted on the folder becomes a uid through a separate query; blank
        // loginids are skipped, and an unmatched one adds an empty entry, which Dr2Fy ignores.
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = con.CreateCommand();
        cmd.CommandText = "select loginid from pFolderPower where folderid=@folderid";
        cmd.Parameters.AddWithValue("@folderid", Request.QueryString["id"]);
        con.Open();
        SqlDataReader dr =cmd .ExecuteReader();
        string s = "";
        while (dr.Read())
        {
            if (dr[0].ToString().Trim() != "")
            {
                s = LDBcon.comClassRetStr("select uid from vtuser where loginid='" + dr[0].ToString().Trim().Replace("'", "''") + "'", "uid");
                fs.Add(s); 
            }
        }
        dr.Close();
        con.Close();
    }
    /// <summary>
    /// 按部分显示
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void DropDownList1_TextChanged(object sender, EventArgs e)
    {
        // The all-users entry lists everyone, without the department sort used on first load.
        if (DropDownList1.Text.Trim() == "【所有用户】")
        {
            SqlDataSource1.SelectCommand = "select uid,uname,dept ,loginid, duty,mobile,phone,email from vtuser";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView3.DataBind();
            return;
        }
        SqlDataSource1.SelectCommand = "select uid,uname,dept,loginid, duty,mobile,phone,email from vtuser where dept='" + DropDownList1.Text.Trim().Replace("'", "''") + "' ";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        GridView3.DataBind();
    }
    /// <summary>
    /// 删除授权
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void LinkButton2_Click(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }
        string ologinid = Session["loginID"].ToString();
        Label3.Text = "";
        string loginid = "";
        // The clicked button's CommandName carries the uid of the granted user to remove.
        LinkButton lbn = sender as LinkButton;
        List<string> fs = this.ViewState["fs"] as List<string>;
        // Only a uid present in the list triggers the delete. The delete is limited to rows whose
        // owner is the current user, so a grant made by another owner stays in the table even
        // though the uid leaves the list.
        if (fs.Contains(lbn.CommandName))
        {
            fs.Remove(lbn.CommandName);
            loginid = GetLoginidByUid(lbn.CommandName);
            LDBcon.executeQry("delete from pFolderPower where folderid='" + Request.QueryString["id"].Replace("'", "''") + "' and ownerloginid='" + ologinid.Replace("'", "''") + "' and loginid='" + loginid.Replace("'", "''") + "'");
        }
        this.ViewState["fs"] = fs;
        Dr2Fy(fs);

    }
    /// <summary>
    /// Returns the loginid for a uid, or an empty string when no user matches or the column is
    /// NULL; the finally block closes the connection even if the query throws.
    /// </summary>
    private string GetLoginidByUid(string uid)
    {
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = con.CreateCommand();
        cmd.CommandText = "select loginid from vtuser where uid=@uid";
        cmd.Parameters.AddWithValue("@uid", Convert.ToString(uid));
        con.Open();
        try
        {
            object o = cmd.ExecuteScalar();
            return (o == null || o == DBNull.Value) ? "" : o.ToString();
        }
        finally
        {
            con.Close();
        }
    }

    protected void Dr2Fy(List<string> fs)
    {

        // An empty list clears the grid rather than running a query.
        if (fs.Count == 0)
        {
            GridView4.DataSource = null;
            GridView4.DataBind();
            return;
        }
        string sql = "";
        // Clearing first drops parameters left by an earlier call, so only the current uids are
        // bound.
        SqlDataSource2.SelectParameters.Clear();
        for (int i = 0; i < fs.Count; i++)
        {
            if (fs[i].Trim() != "")
            {
                // The name comes from the list index, so skipped blanks leave gaps, but two names
                // never collide.
                string pname = "uid" + i;
                SqlDataSource2.SelectParameters.Add(pname, fs[i].Trim());
                if (sql == "")
                {
                    sql = "@" + pname;
                }
                else
                {
                    sql += ",@" + pname;

                }
            }
        }
        // If every entry was blank, no parameters exist, and an IN () clause would be invalid SQL,
        // so the grid is cleared instead.
        if (sql == "")
        {
            GridView4.DataSource = null;
            GridView4.DataBind();
            return;
        }
        SqlDataSource2.SelectCommand = string.Format("select Uname,Uid,dept,loginid,duty,mobile,phone,email from vtUser where uid in ({0}) order by dept", sql);
        SqlDataSource2.ConnectionString =LDBcon.getSqlConstr();
        GridView4.DataBind();
    }
    protected void GridView4_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView4.PageIndex = e.NewPageIndex;
        // Paging rebinds from the ViewState list, because GridView4's query is only set inside
        // Dr2Fy.
        List<string> fs = this.ViewState["fs"] as List<string>;
        Dr2Fy(fs);
       
    }
    protected void GridView3_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView3.PageIndex = e.NewPageIndex;
        // Rebuilds the filter the dropdown currently shows, so paging keeps the department
        // selection.
        if (DropDownList1.Text == "【所有用户】")
        {
            SqlDataSource1.SelectCommand = "select uid,uname,dept,duty,loginid,phone,mobile,email from vtuser order by dept";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView3.DataBind();
        }
        else
        {
            SqlDataSource1.SelectCommand = "select uid,uname,dept,duty,loginid,phone,mobile,email from vtuser where dept='"+DropDownList1.Text.Trim().Replace("'", "''")+"'";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView3.DataBind();
        }
    }
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        Panel1.Visible = false;
    }


    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        Panel1.Visible = true;
    }
    /// <summary>
    /// Grants folder access to every checked user in the current page of GridView3.
    /// </summary>
    protected void Button5_ServerClick(object sender, EventArgs e)
    {
        string ologinid = "";
        if (Session["loginid"] != null)
        {
            ologinid = Session["loginid"].ToString();
        }
        else
        {
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }
        CheckBox chk = sender as CheckBox;
        string loginid = "";

        List<string> fs = this.ViewState["fs"] as List<string>;

        // Rows holds only the current page, so checks made on other pages are not seen.
        for (int i = 0; i < GridView3.Rows.Count; i++)
        {

            chk = GridView3.Rows[i].FindControl("chk_uid") as CheckBox;
            if (chk.Checked)
            {
                loginid = GetLoginidByUid(chk.ToolTip);
                // The owner is never granted access to their own folder.
                if (ologinid != loginid)
                {
                    string folderid = Request.QueryString["id"].Replace("'", "''");
                    // Checking for an existing row with the same folder, owner and loginid
                    // prevents duplicate pFolderPower rows when a user is added twice.
                    if (LDBcon.comClassRetStr("select folderid from pfolderpower where folderid='" + folderid + "' and ownerloginid='" + ologinid.Replace("'", "''") + "' and loginid='" + loginid.Replace("'", "''") + "'", "folderid") == "")
                    {
                        LDBcon.executeQry(string.Format("insert into pFolderPower (folderid,ownerloginid,loginid) values ('{0}','{1}','{2}')", folderid, ologinid.Replace("'", "''"), loginid.Replace("'", "''")));
                        // A uid already in the list is not added again, so GridView4 shows each
                        // user once.
                        if (fs.Contains(chk.ToolTip) != true)
                        {
                            fs.Add(chk.ToolTip);
                        }
                    }
                }
            }
        }
        this.ViewState["fs"] = fs;
        // Closes the picker and rebinds GridView4 so it includes the newly granted users.
        Panel1.Visible = false;
        Dr2Fy(fs);
    }
    /// <summary>
    /// Copies the header checkbox's state onto the chk_uid checkbox of every row on the current
    /// page; the two loops differ only in the value they assign.
    /// </summary>
    protected void chk_selectAll_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox child = null;
        
        CheckBox chk = sender as CheckBox;
        if (chk.Checked)
        {
            for (int i = 0; i < GridView3.Rows.Count; i++)
            {
                child = GridView3.Rows[i].FindControl("chk_uid") as CheckBox;
                child.Checked = true;
            }
        }
        else
        {
            for (int i = 0; i < GridView3.Rows.Count; i++)
            {
                child = GridView3.Rows[i].FindControl("chk_uid") as CheckBox;
                child.Checked = false;
            }
        }
    
    
    }
}
