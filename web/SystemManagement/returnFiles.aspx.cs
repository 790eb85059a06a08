/*
 * Backs a management page that lists sent-file records (sentfile joined to vtfile on fileno), lets
 * the user withdraw or delete selected ones, search them, and export the current listing.
 * Page_Load checks the session and the user's right, then fills the grid through gridBind. Row
 * selection is kept across postbacks as a list of send ids in ViewState["id"]; returnFile_Click
 * reads that list. Each binding path also stores a copy of its SELECT, with Chinese column
 * headings, in ViewState["output_sql"], and toexcel_Click exports whatever query was bound last.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Scripting;
public partial class SystemManagement_returnFiles : System.Web.UI.Page , System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label lblstate;
    protected ImageButton returnFile;
    protected ImageButton img_del;
    protected ImageButton toexcel;
    protected ImageButton ImageButton1;
    /// <summary>
    /// Holds the last bound query after replaceKeywords has renamed its columns; toexcel_Click
    /// reads the ViewState copy rather than this field.
    /// </summary>
    protected HtmlInputHidden output_sql;
    /// <summary>
    /// Caption for the export: gridBind sets it to the full-list title and the search methods set
    /// it to the search-result title, and toexcel_Click appends a list suffix to it.
    /// </summary>
    protected HtmlInputHidden output_name;
    protected TextBox txtKeyword;
    protected DropDownList dpdKeywords;
    protected HtmlInputRadioButton Radio1;
    protected HtmlInputRadioButton Radio2;
    protected Button btnSubmit;
    protected HtmlInputCheckBox Checkbox1;
    protected HtmlInputText txtD1;
    protected HtmlInputText txtD2;
    protected Label lbl_state;
    protected Panel Panel1;
    protected GridView GridView1;
    protected SqlDataSource SqlDataSource1;
    protected UpdatePanel UpdatePanel1;
    protected HtmlForm form1;

    /// <summary>
    /// Runs on every request. The session check runs each time, but the right check, the selection
    /// list setup and the first grid fill happen only on the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login id in session the user is sent to the relogin page; Response.Redirect
        // ends the request here, so the code below does not run.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        if (!IsPostBack)
        {
            // Reads the key "loginID" while the check above uses "loginid"; ASP.NET session keys
            // are matched without regard to case, so both refer to the same entry.
            string loginid = Session["loginID"].ToString().Trim();
            // Looks up the user's role name by joining vtuser to vtrole and lower-cases it, so the
            // db_owner comparison below ignores case.
            string role = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

            // Access is refused only when both tests fail. A user who passes document.checkRight
            // for this module, or whose role is db_owner, is let in.
            if (!document.checkRight(loginid, "vtRole", "othersMgt") && role != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }
            // Starts an empty selection list. The CheckBox handlers and returnFile_Click cast
            // ViewState["id"] back to a list and call methods on it, so it must be set before any
            // of them run.
            List<string> id = new List<string>();
            ViewState["id"] = id;
            // Any error from the first bind is swallowed, so the page still renders, with an empty
            // grid.
            try
            {
                gridBind("select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentfile,vtfile where (sentfile.fileno=vtfile.fileno)  order by id desc");
            }
            catch{};
        }

    }
    /// <summary>
    /// Binds GridView1 through SqlDataSource1 with the given SELECT, then records the export
    /// caption and the renamed query. Every full-list refresh (first load, paging, after withdraw,
    /// after delete) passes the same query sorted by send id descending.
    /// </summary>
    protected void gridBind(string sqlstr)
    {
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        GridView1.DataSource = this.SqlDataSource1;
        GridView1.DataBind();
        output_name.Value = "发文回收";
        // Keeps the export query in step with the grid. The copy in ViewState survives postbacks,
        // which is what toexcel_Click depends on.
        output_sql.Value = replaceKeywords(sqlstr);
        ViewState["output_sql"] = output_sql.Value;
    }

    /// <summary>
    /// Turns the grid query into the export query by rewriting column aliases as Chinese headings.
    /// Each pattern includes the trailing comma, so only the alias is matched: in "sentfile.fileno
    /// as fileno," the first fileno is followed by " as", not a comma, and the join term
    /// "(sentfile.fileno=vtfile.fileno)" has no comma, so neither is touched.
    /// </summary>
    protected string replaceKeywords(string sqlstr)
    {

        // Must run before the "fileno," and other replacements. It only matches the vtfile id
        // alias, because "sentfile.id as id," is handled by its own full pattern on the next line.
        sqlstr = sqlstr.Replace("fid,", "文件序号,");
        sqlstr = sqlstr.Replace("sentfile.id as id,", "sentfile.id as 发送序号,");
        sqlstr = sqlstr.Replace("fileno,", "文件编号,");
        sqlstr = sqlstr.Replace("fname,", "文件名称,");
        // Columns selected without an alias get one added here, e.g. "sentfile.withDrawal,"
        // becomes "sentfile.withDrawal as 是否回收,". The same method is used for the edate and
        // withDrawal columns on the following lines.
        sqlstr = sqlstr.Replace("sentfile.withDrawal,", "sentfile.withDrawal as 是否回收,");
        sqlstr = sqlstr.Replace("sendername,", "发送人,");
        sqlstr = sqlstr.Replace("cdate,", "创建日期,");
        sqlstr = sqlstr.Replace("receiver,", "接收人,");
        sqlstr = sqlstr.Replace("senderword,", "senderword as 发送留言,");
        sqlstr = sqlstr.Replace("sentfile.reads,", "sentfile.reads as 是否阅读,");
        sqlstr = sqlstr.Replace("vtfile.people,", "vtfile.people as 编制人,");
        sqlstr = sqlstr.Replace("sentfile.reads,", "sentfile.reads as 是否阅读,");
        // vtfile.version is the last column in the select list, so it has no trailing comma to
        // match on.
        sqlstr = sqlstr.Replace("vtfile.version", "vtfile.version as 版本号");
        // The sort refers to the alias id, which was renamed above, so the ORDER BY must be
        // renamed to match or it would point at a column that no longer exists in the result.
        sqlstr = sqlstr.Replace("order by id", "order by 发送序号");
        return sqlstr;

    }
    /// <summary>
    /// Handler for a row checkbox. The row's send id is read from the checkbox's ValidationGroup,
    /// and that id is added to or removed from the ViewState selection list.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox CheckBox = sender as CheckBox;
        List<string> id = ViewState["id"] as List<string>;
        if (CheckBox.Checked)
        {
            // The Contains check keeps each id at most once, so repeated postbacks for the same
            // row do not add it twice.
            if (!id.Contains(CheckBox.ValidationGroup))
            {
                id.Add(CheckBox.ValidationGroup);
            }
        }
        else
        {
            if (id.Contains(CheckBox.ValidationGroup)) { id.Remove(CheckBox.ValidationGroup); }
        }
        // Stores the list back in ViewState so the change carries over to the next postback.
        ViewState["id"] = id;
    }
    /// <summary>
    /// Handler for the select-all checkbox. It sets every CheckBox1 on the rows currently bound to
    /// the same state and adds or removes their ids. Rows on other grid pages are not touched, so
    /// their ids stay as they were.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox CheckBox = sender as CheckBox;
        List<string> id = ViewState["id"] as List<string>;
        if (CheckBox.Checked)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                // Assumes every data row has a control named CheckBox1; a row without one would
                // make cb null and the next line would throw.
                CheckBox cb = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                cb.Checked = true;
                if (!id.Contains(cb.ValidationGroup))
                {
                    id.Add(cb.ValidationGroup);
                }
            }
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cb = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                cb.Checked = false;
                if (id.Contains(cb.ValidationGroup))
                {
                    id.Remove(cb.ValidationGroup);
                }
            }
        }
        ViewState["id"] = id;
    }
    /// <summary>
    /// Returns the uname of the vtUser row whose loginid matches the value passed in. The lookup
    /// goes through LDBcon.comClassRetStr.
    /// </summary>
    protected string getReceiverName(object receiverlogin)
    {

        return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + receiverlogin + " '", "uname");
    }
    /// <summary>
    /// Labels a send record as not expired ("未过期") when its edate is null or later than the current
    /// time, and as expired ("已过期") otherwise. A true result from LDBcon.checkexit is taken as
    /// "such a row exists".
    /// </summary>
    protected string ExpireOrNot(object id)
    {
        string expire = "";
        // DateTime.Now is put into the SQL text in the server's current culture format, so the
        // database must be able to read that format as a date.
        bool notExpire = LDBcon.checkexit("select id from sentFile where id=" + id.ToString().Trim() + " and ( edate is null or edate > '" + DateTime.Now + "')");
        if (notExpire)
            expire = "未过期";
        else
            expire = "已过期";
        return expire;
    }
    /// <summary>
    /// Withdraws every send record whose id is in the ViewState selection by setting withDrawal to
    /// 1. It then writes one log entry naming the files, clears the selection and rebinds the full
    /// list.
    /// </summary>
    protected void returnFile_Click(object sender, ImageClickEventArgs e)
    {

        // A missing session just ends the handler, without redirecting.
        if (Session["loginid"] == null) { return; }
        string loginid = Session["loginID"].ToString();
        List<string> id = ViewState["id"] as List<string>;
        string fnames = "";
        try
        {
            // An empty selection shows the "please select a record" message and updates nothing.
            if (id.Count != 0)
            {
                foreach (string item in id)
                {
                    LDBcon.executeQry("update sentFile set withDrawal=1 where id = " + item);                 
                    // Each file name is put in front of what was collected so far, so ids
                    // processed as x then y give "y,x,", with a trailing comma.
                    fnames = LDBcon.comClassRetStr("select fname from sentfile where id=" + item, "fname") + "," + fnames;
                }
                if (fnames.Trim() != "")
                {

                    string ip = "";
                    ip = Request.ServerVariables["REMOTE_ADDR"];
                    // The log gets the user's display name, an action text made of a prefix plus
                    // the collected names, a category, the time and the client IP from
                    // REMOTE_ADDR.
                    BelveTia.insertvtLog(LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname"), "文件回收:" + fnames, "文件回收管理操作", System.DateTime.Now,ip);
                }
               lblstate.Text = "成功回收文件！";

            }
            else
            { lblstate.Text = "请选择文件记录！"; }
        }
        catch (Exception) { lblstate.Text = "回收文件出错！"; }

        // The selection is cleared even after an error, because ids already withdrawn would
        // otherwise be processed again on the next click.
        List<string> id2 = new List<string>();
        ViewState["id"] = id2;
        gridBind("select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentfile,vtfile where  (sentfile.fileno=vtfile.fileno)  order by id desc");
              

    }
    /// <summary>
    /// Moves the grid to the requested page and rebinds the full list. Paging always shows the
    /// unfiltered list, even if a search result was on screen.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        gridBind("select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentfile,vtfile where (sentfile.fileno=vtfile.fileno)  order by id desc");
    }
    /// <summary>
    /// Checks the search form and sends it to SearchWithDate or SearchWithoutDate. Radio1 and
    /// Radio2 pick the match mode, which is read again inside those methods: Radio1 gives a LIKE
    /// contains match and Radio2 an exact match on the chosen column. If neither radio is checked,
    /// nothing happens.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {

        lbl_state.Text = "";
        // The keyword is trimmed and lower-cased, and single quotes are doubled because the value
        // is placed inside quoted SQL literals.
        string keyword = txtKeyword.Text.Trim().ToLower().Replace("'", "''");
        if (keyword == "")
        {
            txtKeyword.Focus();
            return;
        }
        string dpdkeyword = dpdKeywords.SelectedValue;
        string startDate = txtD1.Value.Trim().Replace("'", "''");
        string endDate = txtD2.Value.Trim().Replace("'", "''");
        // The selected value must be one of the dropdown's own items, because it is later pasted
        // in as a column name after "sentfile.".
        if (dpdkeyword == "" || dpdKeywords.Items.FindByValue(dpdkeyword) == null)
        {
            dpdKeywords.Focus();
            return;
        }
        // For sender and receiver searches, the keyword is a user's display name. It is replaced
        // by that user's loginid, found by exact name match, and an unknown name clears the grid
        // and shows a message.
        if (dpdkeyword == "sender" || dpdkeyword == "receiver")
        {
            keyword = LDBcon.comClassRetStr("select loginid from vtuser where uname='" + keyword + "'", "loginid");
            if (keyword == "")
            {
                lbl_state.Text = "提示：用户不存在";
                txtKeyword.ToolTip = "用户必须采用精确查询";
                GridView1.DataSource = null;
                GridView1.DataBind();
                return;
            }
        }
        // The two radio branches run the same steps. When Checkbox1 is ticked a date range is
        // needed, and a missing start or end date stops the search with a hint.
        if (Radio2.Checked)
        {
            if (Checkbox1.Checked)
            {
                if (startDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else if (startDate != "")
                {
                    if (endDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else if (endDate != "")
                    {
                        SearchWithDate(keyword, dpdkeyword, startDate, endDate);
                        return;
                    }
                }

            }
            else if (!Checkbox1.Checked)
            {
                // No date filter is used here; the search uses only the keyword and the chosen
                // column.
                SearchWithoutDate(keyword, dpdkeyword);
                return;
            }
        }
        else if (Radio1.Checked)
        {
            if (Checkbox1.Checked)
            {
                if (startDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else if (startDate != "")
                {
                    if (endDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else if (endDate != "")
                    {
                        SearchWithDate(keyword, dpdkeyword, startDate, endDate);
                        return;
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
    /// Builds and binds a search query with no date filter. For edate and withDrawal the keyword
    /// must be one of the fixed yes/no words; any other word clears the grid and returns focus to
    /// the keyword box. Other columns take the keyword directly, as a LIKE contains match under
    /// Radio1 or as an exact match under Radio2.
    /// </summary>
    protected void SearchWithoutDate(string keyword, string dpdkeyword)
    {
        if (Session["loginid"] == null) { return; }
        string loginid = Session["loginid"].ToString();
        string sqlstr = "";
        if (Radio1.Checked)
        {
            if (dpdkeyword == "edate")
            {
                // Expired means edate is set and earlier than today's date at midnight. A record
                // whose edate falls later today counts as neither expired nor not expired here,
                // because the other branch needs edate to be after midnight.
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and (sentfile.edate is not null and sentfile.edate  < '" + DateTime.Now.Date + "')";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and (sentfile.edate is null or sentfile.edate > '" + DateTime.Now.Date + "')";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }

            }
            else if (dpdkeyword == "withDrawal")
            {
                // Withdrawn records are those with withDrawal = 1 and not-withdrawn records those
                // with 0, which matches what returnFile_Click writes.
                if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " = 1";
                }
                else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " =0 ";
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
                // With Radio1, the keyword is wrapped in % signs, so "abc" matches any value that
                // contains abc.
                sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " like '%" + keyword + "%'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            GridView1.DataSource = this.SqlDataSource1;
            // Search results are shown unpaged, so all matches appear on one page and the
            // select-all checkbox covers every one of them.
            GridView1.AllowPaging = false;
            GridView1.DataBind();
            output_name.Value = "查询结果";
            // Stores the search query as the export query, so the Excel export shows the same rows
            // as the grid.
            output_sql.Value = replaceKeywords(sqlstr);
            ViewState["output_sql"] = output_sql.Value;
            return;
        }
        else if (Radio2.Checked)
        {
            // Same word lists and queries as the Radio1 branch; only the generic column case below
            // differs.
            if (dpdkeyword == "edate")
            {
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and ( sentfile.edate is not null and sentfile.edate < '" + DateTime.Now.Date + "')";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and ( sentfile.edate is null or sentfile.edate > '" + DateTime.Now.Date + "')";
                }
                else
                {
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }

            }
            else if (dpdkeyword == "withDrawal")
            {
                if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " = 1";
                }
                else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                {
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " =0 ";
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
                // With Radio2, the column must equal the keyword. The keyword is already
                // lower-cased, so exact matching on text depends on how the database compares
                // case.
                sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " = '" + keyword + "'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            GridView1.DataSource = this.SqlDataSource1;
            GridView1.AllowPaging = false;
            GridView1.DataBind();
            output_name.Value = "查询结果";
            output_sql.Value = replaceKeywords(sqlstr);
            ViewState["output_sql"] = output_sql.Value;

        }

    }
    /// <summary>
    /// Like SearchWithoutDate, but each query also limits sentfile.cdate to the given range. Both
    /// dates are taken as whole days: from the start day at 0:0:0 to the end day at 23:59:59. Any
    /// exception while building or binding is swallowed and the grid keeps its previous data.
    /// </summary>
    protected void SearchWithDate(string keyword, string dpdkeyword, string startDate, string endDate)
    {
        if (Session["loginid"] == null) { return; }
        string loginid = Session["loginid"].ToString();
        string sqlstr = "";
        try
        {
            if (Radio1.Checked)
            {
                if (dpdkeyword == "edate")
                {
                    if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                    {
                        // Here the edate condition uses dpdkeyword as the column name, which the
                        // outer check has already fixed to edate.
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and (sentfile.edate is not null and sentfile." + dpdkeyword + " < '" + DateTime.Now.Date + "') and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                    {
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and (sentfile.edate is null or  sentfile." + dpdkeyword + " > '" + DateTime.Now.Date + "') and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59' ";
                    }
                    else
                    {
                        GridView1.DataSource = null;
                        GridView1.DataBind();
                        txtKeyword.Focus();
                        return;
                    }

                }
                else if (dpdkeyword == "withDrawal")
                {
                    if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                    {
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " = 1 and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                    {
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " =0 and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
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
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " like '%" + keyword + "%' and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                SqlDataSource1.SelectCommand = sqlstr;
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                GridView1.DataSource = this.SqlDataSource1;
                GridView1.AllowPaging = false;
                GridView1.DataBind();
                output_name.Value = "查询结果";
                output_sql.Value = this.replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                return;
            }
            else if (Radio2.Checked)
            {
                if (dpdkeyword == "edate")
                {
                    if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                    {
                        // This expired query has no "edate is not null" test, but a null edate
                        // fails the < comparison in SQL, so such rows are left out anyway.
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " < '" + DateTime.Now.Date + "' and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                    {
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and (sentfile.edate is null or sentfile." + dpdkeyword + " > '" + DateTime.Now.Date + "') and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else
                    {
                        GridView1.DataSource = null;
                        GridView1.DataBind();
                        txtKeyword.Focus();
                        return;
                    }

                }
                else if (dpdkeyword == "withDrawal")
                {
                    if (keyword == "已经回收" || keyword == "已回收" || keyword == "回收" || keyword == "收回" || keyword == "已经" || keyword == "已" || keyword == "是")
                    {
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " = 1 and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else if (keyword == "没有回收" || keyword == "没有" || keyword == "否" || keyword == "没回收" || keyword == "没")
                    {
                        sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " =0 and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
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
                    sqlstr = "select vtfile.id as fid,sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.sendername as sendername,sentfile.cdate as cdate,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version  from sentFile,vtfile where (sentfile.fileno=vtfile.fileno) and sentfile." + dpdkeyword + " = '" + keyword + "' and sentfile.cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                SqlDataSource1.SelectCommand = sqlstr;
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                GridView1.DataSource = this.SqlDataSource1;
                GridView1.AllowPaging = false;
                GridView1.DataBind();
                output_name.Value = "查询结果";
                output_sql.Value = this.replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
            }
        }
        catch{}
    }
    /// <summary>
    /// Shows or hides the search panel by looking at which arrow image the button is showing, then
    /// swaps the image and tooltip. Any other ImageUrl leaves everything unchanged.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        if (ImageButton1.ImageUrl == "../Images/arrow_d.gif")
        {
            Panel1.Visible = true;
            ImageButton1.ImageUrl = "../Images/arrow_u.gif";
            ImageButton1.ToolTip = "收起查询面板";
            return;
        }
        else if (ImageButton1.ImageUrl == "../Images/arrow_u.gif")
        {
            Panel1.Visible = false;
            ImageButton1.ImageUrl = "../Images/arrow_d.gif";
            ImageButton1.ToolTip = "展开查询面板";
            return;
        }
    }
    /// <summary>
    /// Deletes checked rows on the page currently shown, reading the checkboxes directly rather
    /// than the ViewState selection list. A checked row is deleted only if its lbl_expire label
    /// reads "已过期" (the text ExpireOrNot returns for expired records) or its CheckBox3 is checked;
    /// other checked rows are skipped without a message.
    /// </summary>
    protected void img_del_Click(object sender, ImageClickEventArgs e)
    {
        if (Session["loginid"] == null) { return; }
        string loginid = Session["loginid"].ToString();
        CheckBox cbox = new CheckBox();
        string sqlstr = "";
        bool choose = false;
        string fnames = "";
        Label lbl;
        CheckBox chk3;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            // Each data row is expected to have CheckBox1, lbl_expire and CheckBox3; if one of
            // them is missing, the cast or lookup gives null and the row's test throws.
            cbox = this.GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
            if (cbox.Checked)
            {
                lbl = (Label)this.GridView1.Rows[i].FindControl("lbl_expire");
                chk3 = this.GridView1.Rows[i].FindControl("CheckBox3") as CheckBox;

                if (lbl.Text.Trim() == "已过期" || chk3.Checked)
                {

                    // The send id comes from the checkbox's ValidationGroup, the same place the
                    // selection handlers read it.
                    sqlstr = "delete from sentfile where id=" + cbox.ValidationGroup.Trim();
                    LDBcon.executeQry(sqlstr);
                    fnames = GridView1.Rows[i].Cells[2].ToString().Trim() + "'" + fnames;
                    choose = true;
                }
            }
        }
        // A log entry is written only when at least one row was deleted.
        if (choose)
        {
            string ip = "";
            ip = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname"), "发文回收记录删除:" + fnames, "发文回收管理操作", System.DateTime.Now,ip);
        }

        // Rebinds the full list, so after a delete the search filter is dropped and the export
        // query is reset to the full list.
        gridBind("select vtfile.id as fid, sentfile.id as id,sentfile.fileno as fileno,sentfile.fname as fname,sentfile.withDrawal,sentfile.senderName as sendername,sentfile.cdate as cdate ,sentfile.receiver as receiver,senderword,sentfile.reads,vtfile.people,vtfile.version from sentfile,vtfile where (sentfile.fileno=vtfile.fileno)  order by id desc");


    }
    /// <summary>
    /// Exports the last bound query, as stored in ViewState by gridBind or a search method, to
    /// Excel under the current caption. Nothing happens when no query has been stored yet.
    /// </summary>
    protected void toexcel_Click(object sender, ImageClickEventArgs e)
    {
        string exportSql = ViewState["output_sql"] as string;
        if (exportSql != null && exportSql.Trim() != "")
        {
            // The export runs only when LDBcon.checkexit returns true for the query, which
            // ExpireOrNot uses as the test that a row exists.
            if (LDBcon.checkexit(exportSql.Trim()))
            {
                common.toExcel(exportSql.Trim(), output_name.Value.Trim() + "-记录列表");
            }

        }
    }
}
