/*
 * Lets an authorised user reclaim approved file loans by deleting their lentfile rows, search the
 * loan records and export the current query to Excel. Page_Load checks the session login and the
 * user's right on the first request, creates the selection list in ViewState["id"] and binds the
 * grid through gridBind. The row and select-all checkbox handlers keep that list in step with the
 * ticked rows, and return_Click consumes it, deletes the rows, writes a log entry and rebinds.
 * btnSubmit_Click checks the search form and passes it to SearchWithoutDate or SearchWithDate,
 * which build the query from the chosen column, keyword and match mode. Every binding stores a
 * copy of its SQL with Chinese column aliases, and toexcel_Click exports from that copy.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_returnLentFile : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request: the login check is repeated on each postback, but the role check, the
    /// creation of the selection list and the first grid binding happen only on the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //服务器端验证
        if (Session["loginid"] == null)
        {
            // The one-argument Response.Redirect ends the response, so nothing below runs for a
            // request without a login in the session.
            Response.Redirect("../relogin.aspx");
        }
        // Postbacks skip this block so the selection list kept in ViewState is not replaced by an
        // empty one on every click.
        if (!this.IsPostBack)
        {
            //权限验证
            string loginid = Session["loginid"].ToString().Trim();
            // The role name is lowercased so the comparison with "db_owner" below ignores how the
            // stored name is cased.
            string adminrolestr = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // Access is granted if either test passes: the othersMgt right checked through
            // document.checkRight, or the db_owner role. Only when both fail is the user
            // redirected.
            if (!document.checkRight(loginid, "vtRole", "othersMgt") && (adminrolestr != "db_owner"))
            {
                Response.Redirect("../NoAuthority.aspx");
            }
            // The handlers below cast ViewState["id"] to this list, and it is created only here,
            // so it must exist before any checkbox or return click arrives. A List<string> can be
            // serialised into ViewState, which lets it survive round trips.
            System.Collections.Generic.List<string> lst_ids = new System.Collections.Generic.List<string>();
            ViewState["id"] = lst_ids;

            try
            {
                // Any exception from the first binding is swallowed, so a failed load shows the
                // page without rows instead of an error page.
                gridBind();
            }
            catch
            {

            }
        }
    }
    /// <summary>
    /// Lists only loan records whose state is 同意, joined to vtfile on fileno, with the newest loan
    /// id first. It is called again after reclaiming, deleting and paging, so it also clears any
    /// search filter the user had applied.
    /// </summary>
    protected void gridBind()
    {
         // The exact "alias," spelling in this select list matters, because replaceKeywords finds
         // the columns by these substrings when it builds the export copy.
         string gridsql = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile."+
              "adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where lentfile.state='同意' and (lentfile.fileno=vtfile."+
              "fileno)  order by id desc";
         SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = gridsql;
        GridView1.DataSource = SqlDataSource1;
        GridView1.DataBind();

        // The hidden fields and the ViewState copy carry the current query and its title to
        // toexcel_Click, which reads the SQL from ViewState.
        output_name.Value = "文件借阅";
        output_sql.Value = replaceKeywords(gridsql);
        ViewState["output_sql"] = output_sql.Value;
    }
    /// <summary>
    /// Turns a select statement into its export form by plain substring replacement, in order, so
    /// it depends on the exact spacing and commas of the queries on this page. For example,
    /// "lentfile.fileno as fileno," becomes "lentfile.fileno as 文件编号,". The column reference
    /// "lentfile.fileno " is followed by a space rather than a comma, so only the alias changes,
    /// and "lentfile.fileno=vtfile.fileno)" is left untouched.
    /// </summary>
    protected string replaceKeywords(string sqlstr)
    {
        // Runs first, while "fid," is still intact. The later replacements never match inside it.
        sqlstr = sqlstr.Replace("fid,", "文件序号,");
        sqlstr = sqlstr.Replace("lentfile.id as id,", "lentfile.id as 借阅序号,");
        sqlstr = sqlstr.Replace("fileno,", "文件编号,");
        sqlstr = sqlstr.Replace("fname,", "文件名称,");
        sqlstr = sqlstr.Replace("approverid,", "批准人登录名,");
        sqlstr = sqlstr.Replace("sendername,", "发送人,");
        sqlstr = sqlstr.Replace("adate,", "借阅日期,");
        sqlstr = sqlstr.Replace("lenderid,", "借阅人登录名,");
        // In the queries here the state column has no alias, so one is added. The text
        // "lentfile.state,vtfile.version" then becomes "lentfile.state  as 批准状态,vtfile.version",
        // which the next line extends with its own alias.
        sqlstr = sqlstr.Replace("lentfile.state,", "lentfile.state  as 批准状态,");
        sqlstr = sqlstr.Replace("vtfile.version", "vtfile.version as 版本号");
        // Only the gridBind query has an order by clause, and it must point at the renamed id
        // alias once that alias has changed.
        sqlstr = sqlstr.Replace("order by id", "order by 借阅序号");
        return sqlstr;
    }
    /// <summary>
    /// Each row checkbox carries its loan record id in ValidationGroup. Ticking the box adds the id
    /// once and unticking removes it, so the list holds no duplicates.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        System.Web.UI.WebControls.CheckBox cb = sender as System.Web.UI.WebControls.CheckBox;
        System.Collections.Generic.List<string> lst_ids = ViewState["id"] as System.Collections.Generic.List<string>;
        if (cb.Checked)
        {
            if (!lst_ids.Contains(cb.ValidationGroup))
            {
                lst_ids.Add(cb.ValidationGroup);
            }
        }
        else
        {
            if (lst_ids.Contains(cb.ValidationGroup))
            {
                lst_ids.Remove(cb.ValidationGroup);
            }
        }
        // Writes the updated list back so that return_Click on a later request sees the current
        // selection.
        ViewState["id"] = lst_ids;
    }
    /// <summary>
    /// The select-all box acts only on GridView1.Rows, which are the rows of the page being shown.
    /// Ids picked on other grid pages stay in the list whichever way the box is set.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        System.Web.UI.WebControls.CheckBox cball = sender as System.Web.UI.WebControls.CheckBox;
        System.Collections.Generic.List<string> lst_ids = ViewState["id"] as System.Collections.Generic.List<string>;
        if (cball.Checked)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                System.Web.UI.WebControls.CheckBox cb = GridView1.Rows[i].FindControl("CheckBox1") as System.Web.UI.WebControls.CheckBox;
                    cb.Checked = true;
                    if (!lst_ids.Contains(cb.ValidationGroup))
                    {
                        lst_ids.Add(cb.ValidationGroup);
                    }
            }
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                System.Web.UI.WebControls.CheckBox cb = GridView1.Rows[i].FindControl("CheckBox1") as System.Web.UI.WebControls.CheckBox;
                    cb.Checked = false;
                    if (lst_ids.Contains(cb.ValidationGroup))
                    {
                        lst_ids.Remove(cb.ValidationGroup);
                    }
            }
        }
        ViewState["id"] = lst_ids;
    }
    /// <summary>
    /// Returns the uname stored in vtUser for the given login id, via LDBcon.comClassRetStr on the
    /// uname column.
    /// </summary>
    protected string getReceiverName(object receiverlogin)
    {
        return LDBcon.comClassRetStr("select uname from vtUser where loginid='"+receiverlogin+" '", "uname");

    }
    /// <summary>
    /// Returns 未过期 when the record has no edate or an edate later than the current moment, and 已过期
    /// otherwise. The current time is inserted as text using DateTime's default string form.
    /// img_del_Click compares row labels against the same 已过期 text. Unlike the searches, this test
    /// uses the time as well as the date: for an edate of today 09:00 checked at 15:00 this returns
    /// 已过期, while the search for expired records (edate before today's midnight) leaves that record
    /// out.
    /// </summary>
    protected string ExpireOrNot(object id)
    {
        string state = "";
        if (LDBcon.checkexit("select id from lentFile where id=" + id.ToString() + " and (edate is null or edate > '" + System.DateTime.Now + "')"))
        {
            state = "未过期";
        }
        else
        {
            state = "已过期";
        }
        return state;
    }
    /// <summary>
    /// Reclaims the selected loans by deleting their lentFile rows one id at a time. An exception
    /// partway through stops the loop, so deletions already made stay in place and the error
    /// message is shown. Whatever the outcome, the selection is cleared and the approved list is
    /// rebound.
    /// </summary>
    protected void return_Click(object sender, ImageClickEventArgs e)
    {
        if (Session["loginid"] == null)
        { return; }
        string loginid = Session["loginid"].ToString();
        // This cast is outside the try. If the list is missing, the Count call inside the try
        // throws and the user sees the error message.
        System.Collections.Generic.List<string> lst_ids = ViewState["id"] as System.Collections.Generic.List<string>;
        string lensnames = "";
        try
        {
            if (lst_ids.Count != 0)
            {

                foreach (string s in lst_ids)
                {
                    // The file name is read before the row is deleted, because it cannot be
                    // fetched afterwards. Names are prepended, so ids 5 then 9 with names A and B
                    // give "B,A,".
                    lensnames = LDBcon.comClassRetStr("select fname from lentfile where id=" + s, "fname")+","+lensnames;
                    LDBcon.executeQry("delete from lentFile where id = " + s);
                }
                // Each id adds at least a comma, so this is true whenever the loop ran at all. For
                // example, a single record with an empty name gives ",".
                if (lensnames.Trim() != "")
                {
                    string clientip = "";
                    clientip = Request.ServerVariables["REMOTE_ADDR"];
                    // The log entry records the user's display name from vtUser, the reclaimed
                    // names, an operation category, the server time and the client address from
                    // REMOTE_ADDR.
                    BelveTia.insertvtLog(LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname"), "文件回收:" + lensnames, "文件回收管理操作", System.DateTime.Now, clientip);
                }
                lblstate.Text = "成功回收文件！";
            }
            else
            {
                lblstate.Text = "请选择文件记录！";
            }
        }
        catch (Exception)
        {
            lblstate.Text = "回收文件出错！";
        }
        // The list is reset after success or failure alike, so ids already deleted are not offered
        // again. gridBind then restores the approved-only listing.
        lst_ids = new System.Collections.Generic.List<string>();
        ViewState["id"] = lst_ids;
        gridBind();
    }
    /// <summary>
    /// The grid gets its data source in code, so changing the page needs a fresh bind after the new
    /// index is set.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        gridBind();
    }

    /// <summary>
    /// Exports the query saved in ViewState, not the hidden field, and only when that query is
    /// non-empty and LDBcon.checkexit accepts it. The file name is the current title followed by
    /// "-记录列表".
    /// </summary>
    protected void toexcel_Click(object sender, ImageClickEventArgs e)
    {
        string exportsql = ViewState["output_sql"] as string;
        if (exportsql != null && exportsql.Trim() != "" && LDBcon.checkexit(exportsql.Trim()))
        {
            common.toExcel(exportsql.Trim(), output_name.Value.Trim() + "-记录列表");
        }
    }
    /// <summary>
    /// Works out whether the search panel is open from the current arrow image. Any other image URL
    /// leaves the panel and the button unchanged.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        if (ImageButton1.ImageUrl == "../Images/arrow_d.gif")
        {
            Panel1.Visible = true;
            ImageButton1.ImageUrl = "../Images/arrow_u.gif";
            ImageButton1.ToolTip = "收起查询面板";
        }
        else if (ImageButton1.ImageUrl == "../Images/arrow_u.gif")
        {
            Panel1.Visible = false;
            ImageButton1.ImageUrl = "../Images/arrow_d.gif";
            ImageButton1.ToolTip = "展开查询面板";
        }
    }
    /// <summary>
    /// Checks the search form and sends it on. An empty keyword or a column value that is not among
    /// the dropdown items returns without searching. Lender and approver names are first turned
    /// into login ids. A date range requires both dates. The two radio branches here are identical,
    /// because SearchWithoutDate and SearchWithDate read the radios themselves to choose between a
    /// LIKE match and exact equality. With neither radio checked, nothing happens.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        lbl_state.Text = "";
        // Doubling single quotes keeps them inside the SQL string literals built later, so O'Neil
        // becomes O''Neil. Lowercasing does not change Chinese keywords such as the fixed words
        // the searches compare against.
        string keyword = txtKeyword.Text.Trim().ToLower().Replace("'", "''");
        if (keyword == "")
        {
            txtKeyword.Focus();
            return;
        }
        string dpdkeyword = dpdKeywords.SelectedValue;
        string sDate = txtD1.Value.Trim().Replace("'", "''");
        string eDate = txtD2.Value.Trim().Replace("'", "''");
        // The selected value is later placed into the SQL as a column name, so only values that
        // exist as dropdown items go on.
        if (dpdkeyword == "" || dpdKeywords.Items.FindByValue(dpdkeyword) == null)
        {
            dpdKeywords.Focus();
            return;
        }
        if (dpdkeyword == "lenderid"||dpdkeyword=="approverid")
        {
            // Lender and approver columns store login ids, so the typed name must equal a uname
            // exactly, which is why the tooltip asks for an exact query. No match clears the grid
            // and stops here.
            keyword = LDBcon.comClassRetStr("select loginid from vtuser where uname='" + keyword + "'", "loginid");
            if (keyword == "")
            {
                lbl_state.Text = "提示：用户不存在";
                txtKeyword.ToolTip = "用户必须采用精确查询";
                GridView1.DataSource = null;
                GridView1.DataBind();

                return;
            }
            // The login id from the database goes into a string literal again, so its quotes are
            // doubled as well.
            keyword = keyword.Replace("'", "''");
        }
        if (Radio2.Checked)
        {
            if (Checkbox1.Checked)
            {
                if (sDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else
                {
                    if (eDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else
                    {
                        SearchWithDate(keyword, dpdkeyword, sDate, eDate);
                    }
                }

            }
            else if (!Checkbox1.Checked)
            {
                SearchWithoutDate(keyword, dpdkeyword);

            }
        }
        else if (Radio1.Checked)
        {
            if (Checkbox1.Checked)
            {
                if (sDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else
                {
                    if (eDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else
                    {
                        SearchWithDate(keyword, dpdkeyword, sDate, eDate);
                    }
                }

            }
            else if (!Checkbox1.Checked)
            {

                SearchWithoutDate(keyword, dpdkeyword);
            }
        }
    }
    /// <summary>
    /// Searches all loan records joined to vtfile, with no state filter, unlike gridBind. For the
    /// edate column, fixed words choose between expired (edate before today's midnight) and not
    /// expired (no edate or edate after midnight). For the returned column, fixed words choose
    /// returned=1 or returned=0. Any other word for these two columns clears the grid. Other
    /// columns use LIKE '%keyword%' under Radio1 and equality under Radio2.
    /// </summary>
    protected void SearchWithoutDate(string keyword, string dpdkeyword)
    {
        if (Session["loginid"] == null)
        {

            return;
        }
        string loginid = Session["loginid"].ToString();
        string sqlstr = "";


        if (Radio1.Checked)
        {
            if (dpdkeyword == "edate")
            {
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and(  lentfile.edate <'" + DateTime.Now.Date + "')";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and( lentfile.edate is null or lentfile.edate >'" + DateTime.Now.Date + "')";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else if (dpdkeyword == "returned")
            {
                if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=1";
                }
                else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=0";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else
            {
                sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile." + dpdkeyword + " like '%" + keyword + "%'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            GridView1.DataSource = SqlDataSource1;
            // Paging is turned off so every match appears on one page, and the checkbox handlers
            // therefore see all result rows.
            GridView1.AllowPaging = false;
            GridView1.DataBind();
            output_name.Value = "查询结果";
            // Saves the export copy of this query so the Excel button exports the search result,
            // titled 查询结果.
            output_sql.Value = replaceKeywords(sqlstr);
            ViewState["output_sql"] = output_sql.Value;
        }
        else if (Radio2.Checked)
        {
            if (dpdkeyword == "edate")
            {
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    // The Radio2 branch matches exactly. For the fixed-word columns, its queries
                    // are the same as under Radio1.
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and  lentfile.edate <'" + DateTime.Now.Date + "'";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version   from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and (lentfile.edate is null or lentfile.edate >'" + DateTime.Now.Date + "')";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else if (dpdkeyword == "returned")
            {
                if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=1";
                }
                else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=0";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else
            {
                // Exact match: the keyword must equal the whole column value, whereas Radio1 also
                // accepts it as a substring.
                sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile." + dpdkeyword + " ='" + keyword + "'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            GridView1.DataSource = SqlDataSource1;
            GridView1.AllowPaging = false;
            GridView1.DataBind();
            output_name.Value = "查询结果";
            output_sql.Value = replaceKeywords(sqlstr);
            ViewState["output_sql"] = output_sql.Value;
        }

    }
    /// <summary>
    /// Same choices as SearchWithoutDate, with every query also limited by cdate, the record's
    /// creation column rather than the adate shown in the grid. Both ends are whole days inclusive:
    /// dates d1 and d2 give cdate between 'd1 0:0:0' and 'd2 23:59:59'. The date text is used
    /// exactly as typed, after its quotes are doubled.
    /// </summary>
    protected void SearchWithDate(string keyword, string dpdkeyword, string startDate, string endDate)
    {
        if (Session["loginid"] == null)
        {

            return;
        }
        string loginid = Session["loginid"].ToString();
        string sqlstr = "";
        if (Radio1.Checked)
        {

            if (dpdkeyword == "edate")
            {
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version   from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.edate <'" + DateTime.Now.Date + "' and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and (lentfile.edate is null or lentfile.edate >'" + DateTime.Now.Date + "') and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else if (dpdkeyword == "returned")
            {
                if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version   from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=1  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=0  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else
            {
                // LIKE match on the chosen column, combined with the same cdate window.
                sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version   from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile." + dpdkeyword + " like '%" + keyword + "%'   and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            GridView1.DataSource = SqlDataSource1;
            GridView1.AllowPaging = false;
            GridView1.DataBind();
            output_name.Value = "查询结果";
            output_sql.Value = replaceKeywords(sqlstr);
            ViewState["output_sql"] = output_sql.Value;
        }
        else if (Radio2.Checked)
        {
            if (dpdkeyword == "edate")
            {
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version   from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.edate <'" + DateTime.Now.Date + "'  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and (lentfile.edate is null or lentfile.edate >'" + DateTime.Now.Date + "')  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else if (dpdkeyword == "returned")
            {
                if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=1  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                {
                    sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile.returned=0  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else
            {
                // Exact-match form of the same query, again limited to the cdate window.
                sqlstr = "select vtfile.id as fid,lentfile.id as id,lentfile.fileno as fileno,lentfile.fname as fname,lentfile.approverid as approverid,lentfile.adate as adate,lentfile.lenderid as lenderid,lentfile.state,vtfile.version  from lentfile,vtfile where  (lentfile.fileno=vtfile.fileno) and lentfile." + dpdkeyword + " ='" + keyword + "'  and lentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            GridView1.DataSource = SqlDataSource1;
            GridView1.AllowPaging = false;
            GridView1.DataBind();
            output_name.Value = "查询结果";
            output_sql.Value = replaceKeywords(sqlstr);
            ViewState["output_sql"] = output_sql.Value;
        }

    }
    /// <summary>
    /// Deletes loan records directly from the rows shown on the grid rather than from the ViewState
    /// selection. Only ticked rows whose lbl_expire label reads 已过期 are deleted, and ticked records
    /// that have not expired are left alone. Each deletion runs at once, one record per query.
    /// </summary>
    protected void img_del_Click(object sender, ImageClickEventArgs e)
    {
        if (Session["loginid"] == null)
        { return; }
        string loginid = Session["loginid"].ToString();
        System.Web.UI.WebControls.CheckBox cb = new System.Web.UI.WebControls.CheckBox();
        string delsql = "";
        bool isdel = false;
        string filenos = "";
        System.Web.UI.WebControls.Label lbl_exp = null ;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            cb = GridView1.Rows[i].FindControl("CheckBox1") as System.Web.UI.WebControls.CheckBox;
            if (cb.Checked)
            {
              lbl_exp=GridView1.Rows[i].FindControl("lbl_expire") as  System.Web.UI.WebControls.Label;
              // The label text is compared after trimming, so it must equal 已过期 exactly, the text
              // ExpireOrNot returns for an expired record.
              if (lbl_exp.Text.Trim() == "已过期")
                {
                    delsql = "delete from lentfile where id=" + cb.ValidationGroup.Trim();
                    LDBcon.executeQry(delsql);
                    filenos = GridView1.Rows[i].Cells[2].ToString().Trim() + "'" + filenos;
                    isdel = true;
                }
            }
        }
        // A single log entry is written, and only when at least one record was deleted.
        if (isdel)
        {
            string clientip = "";
            clientip = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname"), "借阅回收记录删除:" + filenos, "借阅回收管理操作", DateTime.Now, clientip);

        }
        // Rebinding shows the approved-only list again, without the deleted records.
        gridBind();
    }
}
