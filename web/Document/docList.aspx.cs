/*
 * Lists document records for one category tree node, taken from the query-string id, or the 20
 * newest archived documents when no id is given. It also runs keyword searches and exports the
 * last listing to Excel. Each listing is a SQL string built from the session login id, the user's
 * role, the per-tree read rights in vtfile_power and the singleFileRight setting in the XML
 * config. The string is bound to DataList1 through a PagedDataSource. On first load Page_Load
 * fixes the category id in lbl_treeid and sets which toolbar buttons are usable. Later postbacks
 * rebuild the category query from that label and use lblCurrent as the 1-based page number. Every
 * query builder also stores a column-aliased copy in output_sql and ViewState for the export
 * button.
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
public partial class docList : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request. The listing and the toolbar permissions are set up only on the first
    /// request; postbacks rely on the event handlers below and on the control state kept from that
    /// first pass.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string loginID = "";
        // Response.Redirect with only a URL ends the response, so nothing below runs for a request
        // whose session has lost the login id.
        if (Session["loginID"] == null)//如果session丢失，则回到登陆页面
        {
            Response.Redirect("../relogin.aspx");
        }
        else
        {
            // The trimmed login id is used for the role lookup and for every permission check made
            // during the first load.
            loginID = Session["loginID"].ToString().Trim();
        }
        // Skipped on postbacks, so the button permissions and the first listing are worked out
        // once per page visit.
        if (!this.Page.IsPostBack)
        {
            string treeid = "";
            if (Request.QueryString["id"] != null)
            {
                // Only an integer survives toSqlId, so treeid is either digits (with an optional
                // sign) or "". For example "12abc" becomes "", and "007" becomes "7".
                treeid = toSqlId(Request.QueryString["id"].ToString().Trim());
            }
            // lbl_treeid keeps the cleaned id across postbacks. getSqlStr reads it from there, so
            // it must be set before getlist(getSqlStr()) runs below.
            lbl_treeid.Text = treeid;
            Panel1.Visible = false;
            // Request["id"] also looks at form, cookie and server variables, not only the query
            // string. An id that is present but not an integer still takes the else branch, with
            // an empty treeid.
            if (Request["id"] == null)
            {
                getlist_new20(getSqlStr_20());
                // Without a category the 20 newest files are listed, and Label7 shows the list
                // title.
                Label7.Text = " 最新文件";
            }
            else
            {
                try
                {
                    //获取当前类别名称
                    string currtreename = LDBcon.comClassRetStr("select treename from vttree where treeid=" + treeid, "treename");
                    // Names longer than 14 characters are cut to 13 characters plus "..". A
                    // 20-character name shows as 15 characters, while a 14-character name is kept
                    // whole.
                    if (currtreename.Length > 14)
                    {
                        Label7.Text = currtreename.Substring(0, 13) + "..";
                    }
                    else
                    {
                        Label7.Text = currtreename;
                    }
                    // Any exception from the name lookup or the listing is swallowed by the empty
                    // catch, which leaves the list unbound and Label7 at its previous text.
                    getlist(getSqlStr());
                }
                catch
                { }//end try        
            }
            //添加用户自定义的关键词
            addUserKeyWords();
            //判断类别文件转移的功能权限             
            string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // rolename is lowercased before it is compared with "db_owner". That role passes the
            // filemove and adds checks below even without the matching right.
            if(treeid =="")
            {
                img_filemove.Enabled = false;
                img_filemove.ToolTip = "您没有选择类别";
            }
            else if (!document.checkRight(loginID, "vtRole", "filemove") && rolename !="db_owner")
            {
                // The move button is shown but disabled, and the tooltip gives the reason.
                img_filemove.Enabled = false;
                img_filemove.ToolTip = "您没有操作权限";
            }
            else
            {
                // treeid is known to be an integer here, so it is written straight into the client
                // script call that opens the move dialog.
                img_filemove.OnClientClick = "zy('" + treeid + "')"; //弹出文件转移对话框
            }
            //判断添加单个文件权限和批量添加文件权限
            if (treeid == "")
            {
                // Both add buttons need a category to add into, so they are switched off together
                // when none is selected.
                img_addfile.Enabled = false;
                img_addfile.ToolTip = "您没有选择类别";
                img_lotsadd.Enabled = false;
                img_lotsadd.ToolTip = "您没有选择类别";
            }
            else if (!document.checkFileRight(loginID, System.Convert.ToInt32(treeid), "adds") && rolename != "db_owner")
            {
                // checkFileRight is asked about the "adds" right on this particular tree, not
                // about a role-wide right.
                img_addfile.ToolTip = "您没有添加权限";
                img_addfile.Enabled = false;
                img_lotsadd.ToolTip = "您没有添加权限";
                img_lotsadd.Enabled = false;
            }
            else
            {
                // Single and batch adding get the same tree id, and each opens its own client
                // dialog.
                img_lotsadd.OnClientClick = "lotsadd('" + treeid + "')";
                img_addfile.OnClientClick = "addfile('" + treeid + "')";
            }
            //判断添加类别功能权限
            if (treeid == "")
            {
                // The add-category button needs a parent category, so it is disabled when no
                // treeid is given.
                img_addtree.Enabled = false;
                img_addtree.ToolTip = "您没有选择父类别";
            }
            else
            {
                // Whether the button is enabled is decided by checkMgtTreeRight, which allows
                // either a role right or tree ownership.
                checkMgtTreeRight(loginID, treeid);
            }
        }//end if     
        // Set on every request, including postbacks, so pressing Enter in the form always fires
        // the search button.
        this.Form.DefaultButton = "btnSubmit";
    }//end func
    #region sql参数处理
    //类别编号只允许为整数，否则返回空串
    private static string toSqlId(string value)
    {
        // Converts a category id to a form that can be put into SQL without quotes.
        int id;
        // int.TryParse accepts surrounding whitespace and a leading sign. It fails on fractions
        // and on values outside the Int32 range, and in those cases the method returns "".
        if (int.TryParse(value, out id))
        {
            // Re-formatting the parsed value normalises it, so " 042" comes back as "42".
            return id.ToString();
        }
        // An empty result is what callers test with treeid == "" to mean that no category is
        // selected.
        return "";
    }
    //转义字符串中的单引号
    private static string toSqlText(string value)
    {
        // null is passed through unchanged, so callers get null back rather than "".
        if (value == null)
        {
            return value;
        }
        // Doubling each quote keeps the value inside one quoted SQL literal. For example O'Neil
        // becomes O''Neil.
        return value.Replace("'", "''");
    }
    #endregion
    #region 检查类别管理权限
    /// <summary>
    /// Enables the add-category button if either of two conditions holds. The first is that the
    /// user's role has folderMgt, or the role is db_owner. The second is that the user is this
    /// tree's fileAdministrator and the fileadminmgttree setting is "true". The button is disabled
    /// only when both conditions fail.
    /// </summary>
    protected void checkMgtTreeRight(string loginid, string treeid)
    {
        // The role name is found by joining vtuser to vtrole on roleid, in the same way as in
        // Page_Load.
        string srolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        // Both flags start as true and are only ever cleared by the checks that follow.
        bool isRightRole = true;
        bool isLogAdmin = true;
        // db_owner bypasses the folderMgt role right.
        if (!document.checkRight(loginid, "vtRole", "folderMgt") && srolename != "db_owner") 
        {
                isRightRole = false; //角色无此权限
        }//end if
        // treeid comes from Page_Load after toSqlId, so it is an integer and is placed unquoted in
        // the query.
        string trAdmin = LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + treeid, "fileAdministrator");
        // The owner match ignores case, so "Admin" and "admin" count as the same login.
        if (trAdmin.ToLower() != loginid.ToLower())
        {
                isLogAdmin = false;//用户不是该目录管理员             
        }
        // Even a genuine tree owner loses the admin path unless the config element, trimmed and
        // lowercased, equals "true".
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "fileadminmgttree").Trim().ToLower() != "true")
        {
            isLogAdmin = false;//“目录管理员管理目录”选项为false           
        }
        // For example, a role without folderMgt but held by the tree's owner, with the setting on,
        // still gets the button enabled.
        if (!isRightRole && !isLogAdmin) //如果两项都false
        {
            img_addtree.Enabled = false;
            img_addtree.ToolTip = "您没有操作权限";
        }
        else
        {
            // When enabled, the button opens the client add-category dialog for this tree.
            img_addtree.OnClientClick = "addtree('" + treeid + "')";
        }
    }
    #endregion
    #region 取得treeid
    /// <summary>
    /// Returns the raw, trimmed query-string id. Unlike toSqlId, it does not check that the value
    /// is an integer.
    /// </summary>
    protected string getTreeid()
    {
        if (Request["id"] != null)
        {
            return Request.QueryString["id"].ToString().Trim();//获得类别树编号
        }
        else
        {
            return "";
        }
    }
    #endregion
    #region 获取字体颜色
    /// <summary>
    /// Called from data binding with each row's treeid. It returns a highlight colour when the
    /// row's tree differs from the category being viewed, which in getSqlStr happens for files
    /// brought in through totree links.
    /// </summary>
    protected string getColor(object trid)
    {
        if (Request["id"] != null)
        {
            // The comparison is on trimmed text, not on numbers, so "07" and "7" count as
            // different trees.
            if (trid.ToString().Trim() != Request.QueryString["id"].ToString().Trim())
            {
                // The highlight colour for a row whose treeid differs from the current id.
                return "#ff0099";
            }
            else
            {
                // An empty string leaves the row in its default colour.
                return "";
            }
        }
        else
        {
            // Without an id, as in the newest-files list, no row is highlighted.
            return "";
        }
    }
    #endregion

    #region 获得treename 用于数据绑定显示
    /// <summary>
    /// Runs one database lookup for each bound row to turn the tree id into the tree's display
    /// name.
    /// </summary>
    protected string getTreeName(object trid)
    {
        return LDBcon.comClassRetStr("select treename from vttree where treeid=" + trid.ToString().Trim(), "treeName");
    }
    #endregion

    #region 获取uname用于数据绑定显示
    /// <summary>
    /// Runs one lookup for each bound row to map a login id to the user's display name from vtuser.
    /// </summary>
    protected string getUname(object logid)
    {
        return LDBcon.comClassRetStr("select uname from vtuser where loginid='" + logid.ToString().Trim() + "'", "uname");
    }//end func
    #endregion

    #region 创建设置列表数据源sql语句 for 最新20份文件
    /// <summary>
    /// Builds the query for the 20 newest archived files in trees where the user's role has
    /// reads=1, newest first by id. In fine-grained mode it also drops file numbers listed for this
    /// user in noRightFile. It returns the query for binding and stores an aliased copy for export.
    /// </summary>
    private string getSqlStr_20()
    {
        //判断文件列表数据源内容       
        string loginid = "";
        // Without a session login the method returns "" and does not set the export fields.
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            return "";
        }
        // If the role lookup throws, the empty catch leaves sqlstr as "". The export copy is then
        // also empty.
        int roleid = 0;//角色编号
        string sqlstr = "";
        // Unlike fileadminmgttree, this setting is compared below exactly with "true", with no
        // lowercasing.
        string singleRights = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").ToString().Trim();//true为精确管理模式，false为粗管理模式.
        try
        {
            // The role id decides which trees are readable through vtfile_power.
            roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
            // Fine-grained mode adds the per-user noRightFile exclusion, and coarse mode leaves it
            // out.
            if (singleRights == "true")
            {
                //仅permisson中reads设为1并且没有被管理员禁止阅读的文件（noRightFile）才可阅读
                sqlstr = "select  top 20 id , fileno,fname,treeid,version,people,filestate,cdate,note from vtfile  where " +
                    " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) " +
                    " and filestate='已归档文件'  and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "')) "
                    + " order by id desc";
            }
            else
            {
                // Coarse mode uses the same filter but without the per-user forbidden-file list.
                sqlstr = "select  top 20 id , fileno,fname,treeid,version,people,filestate,cdate,note from vtfile  where " +
                    " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) " +
                    " and filestate='已归档文件' "
                    + " order by id desc";
            }
        }
        catch
        {
        }
        // This name becomes the prefix of the exported file name.
        output_name.Value = "最新20份文件";
        // Only the stored copy gets the export column aliases. The string returned for binding
        // keeps the original column names.
        output_sql.Value = replaceKeywords(sqlstr);
        // ViewState carries the last query across postbacks, so the export button exports
        // whichever list was built last.
        ViewState["output_sql"] = output_sql.Value;
        // The unaliased query is what getlist_new20 binds to DataList1.
        return sqlstr;
    }
    #endregion
    #region 创建设置列表数据源sql语句
    /// <summary>
    /// Builds the category listing. db_owner users and the tree's fileAdministrator see every file
    /// of the tree, whatever its state or del flag. Other users see files that are archived or were
    /// created by their own login id, with del=0. The totree branches add files linked into this
    /// tree from other categories, and fine-grained mode removes files in noRightFile.
    /// </summary>
    private string getSqlStr()
    {
        //判断文件列表数据源内容       
        string sqlstr = "";
        //获取当前登陆的用户角色信息
        string loginid = "";
        // Without a session login this returns "". getlist would then bind an empty query.
        if (Session["loginid"] == null)
        {            
            return "";
        }
        loginid = Session["loginid"].ToString().Trim();
        // The id comes from the label set on first load rather than the request, so paging and
        // delete postbacks stay on the same category.
        string treeid = lbl_treeid.Text.Trim();
        // As elsewhere, only the exact text "true" selects fine-grained mode.
        string singleRights = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").ToString().Trim();//true为精确管理模式，false为粗管理模式.
        // The totree branches below are chosen on what LDBcon.checkexit returns for this query.
        bool totreeExistence = LDBcon.checkexit("select totreeid from totree ");//是否存在totree数据表
        // Here the role name is read straight from the vtuser row, not through the vtrole join
        // used by checkMgtTreeRight.
        string userrolename = LDBcon.comClassRetStr("select rolename from vtuser where vtuser.loginid='" + loginid + "'", "rolename").ToLower();
        //系统管理员或该类别的默认管理员可见该类别下的全部文件
        if (userrolename == "db_owner" || LDBcon.checkexit("select treeid from vtTree where treeid=" + treeid + " and  fileAdministrator='" + loginid + "'"))
        {
            // A user who owns the tree sees all of its files, with no state, del or noRightFile
            // filter.
            if (totreeExistence)//存在分关联类别时的sql语句
            {
                // vtfile and totree are listed in FROM with no join condition, which repeats each
                // file row once per totree row. The distinct removes those repeats.
                sqlstr = "select distinct vtfile.id ,vtfile.orderid as orderid,  vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate,note from vtfile , totree  " +
                            " where  ((vtfile.treeid=" + treeid + ") or  vtfile.fileno in (select totree.fileno from totree where  totreeid=" + treeid + "))" +
                            "  order by orderid desc";
            }
            else
            {
                // Without totree only files stored directly under this tree are listed, newest
                // orderid first.
                sqlstr = "select distinct id ,vtfile.orderid as orderid, fileno,fname,treeid,version,people,filestate,cdate,note from vtfile  where  treeid=" + treeid + "  " +
                            "order by orderid desc";
            }
        }//end if   
        else if (totreeExistence)//当分关联类别表存在时
        {
            //singleFileRight 为true时，可进行细粒度管理
            if (singleRights == "true")
            {
                //删除的文件不在文件列表中显示；被管理员禁止阅读的文件不显示
                sqlstr = "select distinct vtfile.id , vtfile.orderid as orderid, vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate,note from vtfile , totree  " +
                    " where   ((vtfile.treeid=" + treeid + ") or (vtfile.fileno=totree.fileno and totree.totreeid=" + treeid + ")) and (filestate='已归档文件' or "
                    + "loginid='" + loginid + "') and  del=0  and (vtfile.fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') ) order by orderid desc";
            }
            else
            {
                // Coarse mode keeps the archived-or-own and del=0 filters but does not consult
                // noRightFile.
                sqlstr = "select distinct vtfile.id ,vtfile.orderid as orderid,  vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate,note from vtfile , totree where   ((vtfile.treeid=" + treeid + ") or (vtfile.fileno=totree.fileno and totree.totreeid="
                + treeid + ")) and (filestate='已归档文件' or loginid='" + loginid + "') and  del=0  "
                    + "order by orderid desc";   
            }               
        }//end if
        else if (singleRights == "true")//当分关联类别表不存在时
        {              
            // Without the totree branch only files stored directly under the tree are considered.
            // The fine-grained noRightFile filter still applies.
            sqlstr = "select distinct id ,vtfile.orderid as orderid, fileno,fname,treeid,version,people,filestate,cdate ,note from vtfile  where   (treeid=" + treeid + ") and (filestate='已归档文件' or "
               + "loginid='" + loginid + "') and  del=0  " +" and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "')) order by orderid desc";
        }
        else
        {
            // This is the least restricted non-admin listing: the tree's own files that are
            // archived or the user's own, and not deleted.
            sqlstr = "select distinct id ,vtfile.orderid as orderid,  fileno,fname,treeid,version,people,filestate,cdate,note from vtfile  where   (treeid=" + treeid + ") and (filestate='已归档文件' or "
               + "loginid='" + loginid + "') and  del=0  order by orderid desc";
        }//end else
        // Label7 may hold the shortened tree name, and that is what names the export.
        output_name.Value = Label7.Text.Trim();
        // Stores the export copy, as getSqlStr_20 does.
        output_sql.Value = replaceKeywords(sqlstr);
        // Overwrites any earlier search query, so a later export matches this category list.
        ViewState["output_sql"] = output_sql.Value;
        // The unaliased query is returned to getlist for binding.
        return sqlstr;
    }
    #endregion

    #region 显示excel解决关键词乱码问题
    /// <summary>
    /// Adds Chinese column aliases to a select list by plain text replacement, so the exported
    /// sheet gets readable headers. Patterns that end in a comma only match inside the select list.
    /// Replace changes every match, so it relies on those comma forms not appearing in WHERE
    /// clauses.
    /// </summary>
    protected string replaceKeywords(string sqlstr)
    {
        // "id ," with the space matches both "id ," and "vtfile.id ,". It does not match "treeid,"
        // or "fileno,", because neither has a space before the comma.
        sqlstr = sqlstr.Replace("id ,", "id as 序号,");
        sqlstr = sqlstr.Replace("fileno,", "fileno as 文件编号,");
        sqlstr = sqlstr.Replace("fname,", "fname as 文件名称,");
        sqlstr = sqlstr.Replace("treeid,", "treeid as 类别id,");
        // version, people and cdate can occur again later, for example in "cdate between". For
        // that reason only their first occurrence, the one in the select list, is aliased.
        sqlstr = replaceFirst(sqlstr, "version", "version as 版本号");
        sqlstr = replaceFirst(sqlstr, "people", "people as 编制人");
        // The comma keeps filestate='…' conditions in the WHERE clause from being altered.
        sqlstr = sqlstr.Replace("filestate,", "filestate as 文件状态,");
        sqlstr = replaceFirst(sqlstr, "cdate", "cdate as 创建日期");
        return sqlstr;
    }
    //只替换第一次出现的内容（即select列表中的字段）
    private static string replaceFirst(string text, string oldValue, string newValue)
    {
        // An ordinal search finds the exact characters, whatever the current culture.
        int pos = text.IndexOf(oldValue, StringComparison.Ordinal);
        // If the value is absent, the text is returned unchanged.
        if (pos < 0)
        {
            return text;
        }
        // For example, "a version b version" becomes "a version as 版本号 b version". The second
        // occurrence is untouched.
        return text.Substring(0, pos) + newValue + text.Substring(pos + oldValue.Length);
    }
    #endregion
    #region 获取文件列表数据源
    //创建绑定数据,便于分页的函数
    private void getlist(string sqlstr)
    {
        // lblCurrent holds the 1-based page number. Paging clicks and the page dropdown change it
        // before calling getlist.
        int currentpage = System.Convert.ToInt32(lblCurrent.Text);
        // The whole result set is loaded into memory, and PagedDataSource then picks out the rows
        // for the current page.
        DataTable dt = LDBconTow.getTbl(sqlstr);
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dt.DefaultView;
        // Label9 shows the total row count, not the number of rows on this page.
        Label9.Text = dt.Rows.Count.ToString();
        pds.AllowPaging = true;
        // 15 rows per page. For example, 31 rows give PageCount 3, and page 3 shows only the 31st
        // row.
        pds.PageSize = 15;//每页15行
        // PagedDataSource counts pages from 0, so page 1 maps to index 0.
        pds.CurrentPageIndex = currentpage - 1;
        // lblTotal is the upper bound that linkbNext_Click checks against.
        lblTotal.Text = pds.PageCount.ToString();
        //设置前一页和下一页的可用性
        linkbPrev.Enabled = true;
        linkbNext.Enabled = true;
        // The Prev button is unusable on the first page.
        if (currentpage == 1)
            linkbPrev.Enabled = false;

        // The Next button is unusable on the last page. With a single page both buttons end up
        // disabled.
        if (currentpage == pds.PageCount)
            linkbNext.Enabled = false;
        //添加页码到dpd_page控件
        if (dpd_Page.Items.Count == 0)
        {
            // Items are added only when the dropdown is empty. After that they are kept across
            // postbacks, so the page choices reflect the listing that first filled them.
            for (int i = 1; i <= pds.PageCount; i++)
            {
                dpd_Page.Items.Add(i.ToString());
            }
        }
        // DataList1_ItemDataBound runs for each row during DataBind and sets that row's buttons.
        DataList1.DataSource = pds;
        DataList1.DataBind();

    }
    #endregion

    #region 获取限制数量的文件列表数据源
    /// <summary>
    /// Binds the newest-files query. Its top 20 limit matches the page size, so everything fits on
    /// one page and all paging controls are hidden.
    /// </summary>
    private void getlist_new20(string sqlstr)
    {
        int currentpage = System.Convert.ToInt32(lblCurrent.Text);
        DataTable dt = LDBconTow.getTbl(sqlstr);
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dt.DefaultView;
        Label9.Text = dt.Rows.Count.ToString();
        pds.AllowPaging = true;
        // With at most 20 rows and a page size of 20 there is never a second page.
        pds.PageSize = 20;//每页20行
        pds.CurrentPageIndex = currentpage - 1;
        // The paging labels, the Prev and Next links and the page dropdown are hidden because this
        // list has one page.
        lblTotal.Visible = false;
        linkbPrev.Visible = false;
        linkbNext.Visible = false;
        Label1.Visible = false;
        lblCurrent.Visible = false;
        Label3.Visible = false;
        Label4.Visible = false;
        Label6.Visible = false;
        lblTotal.Visible = false;
        lbl_to.Visible = false;
        dpd_Page.Visible = false;
        lbl_tail.Visible = false;
        // Binding still goes through PagedDataSource, so the item templates see the same kind of
        // source in every listing.
        DataList1.DataSource = pds;
        DataList1.DataBind();
    }
    #endregion

    #region 获取所有的文件列表数据源，不分页
    /// <summary>
    /// Binds every row of a search result at once and hides the paging controls, which the search
    /// result views do not use.
    /// </summary>
    private void getlist_nopaging(string sqlstr)
    {
        int currentpage = System.Convert.ToInt32(lblCurrent.Text);
        DataTable dt = LDBconTow.getTbl(sqlstr);
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dt.DefaultView;
        Label9.Text = dt.Rows.Count.ToString();
        // With paging off the whole view is shown. The page index set next has no effect on which
        // rows appear.
        pds.AllowPaging = false;        
        pds.CurrentPageIndex = currentpage - 1;
        // The same controls are hidden as in getlist_new20, so a search result shows no paging UI.
        lblTotal.Visible = false;
        linkbPrev.Visible = false;
        linkbNext.Visible = false;
        Label1.Visible = false;
        lblCurrent.Visible = false;
        Label3.Visible = false;
        Label4.Visible = false;
        Label6.Visible = false;
        lblTotal.Visible = false;
        lbl_to.Visible = false;
        dpd_Page.Visible = false;
        lbl_tail.Visible = false;
        DataList1.DataSource = pds;
        DataList1.DataBind();
    }
    #endregion

    #region 按钮权限
    /// <summary>
    /// For each data row, turns on the delete and download buttons when the user's role has the
    /// matching right in vtfile_power for the current category. This handler only ever makes
    /// buttons visible and never hides them.
    /// </summary>
    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {
        String loginid = "";//登陆者id
        int roleid = 0;//角色编号
        string treeid;//文件所属树编号
        bool b = false;//true,具有该按钮权限
        string isState = "";
        //从session里获取登陆者id
        if (Session["loginid"] == null)
        {
            // Without a session login every row keeps its buttons as they were.
            return; 
        }
        loginid = Session["loginid"].ToString();
        // Header, footer and separator items have no file id, so only data rows are processed.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)//数据绑定事件
        {
            // The row's file id comes from the lbl_id label in the item template.
            String strid = ((Label)e.Item.FindControl("lbl_id")).Text;//文件的id
            try
            {
                string fieldNo = LDBcon.comClassRetStr("select fileno from vtfile where id=" + strid, "fileno");//文件编号
                // The file state decides which buttons may appear, as checked below.
                isState = LDBcon.comClassRetStr("select filestate from vtfile where id=" + strid, "filestate");
                //从数据库里取得roleid
                roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + loginid + "'", "RoleID");
                // The right is checked against the category in the URL. When the page was opened
                // without an id, reading it throws, and the empty catch leaves both buttons
                // untouched.
                treeid = toSqlId(Request.QueryString["id"].ToString().Trim());//获得类别编号
                //判断删除权限
                b = LDBcon.checkexit("select deletes from vtfile_power where roleid=" + roleid + " and treeid=" + treeid + " and deletes=1");
                //拥有删除权限，且文件为临时文件或已归档文件时显示删除按钮
                if (b)
                {
                    // Only temporary and archived files can get a visible delete button. Files in
                    // any other state never do.
                    if (isState == "临时文件" || isState == "已归档文件")
                    {
                        ((ImageButton)e.Item.FindControl("ImageButton5")).Visible = true;//删除按钮可见
                    }
                }
                //判断下载权限
                b = LDBcon.checkexit("select download from vtfile_power where roleid=" + roleid + "" +
                    " and treeid=" + treeid + " and Download=1");
                //待修改文件不显示下载按钮
                if (b && isState!="待修改文件")
                {
                    // The download button is skipped for files in the pending-change state, even
                    // when the role may download.
                    ImageButton imgdown = (ImageButton)e.Item.FindControl("img_download");
                    imgdown.Visible = true;//下载按钮开启
                    // The file id is written into the client call that opens the download dialog.
                    imgdown.OnClientClick = "df(" + strid + " )";//弹出下载对话框
                }
            }
            catch { }
        }//end if
    }//end func
    #endregion

    #region 彻底删除文件
    /// <summary>
    /// Permanently deletes a file. The file must be temporary or archived. Its stored copy is
    /// removed according to saveWay, then its record and related rows are deleted, the action is
    /// logged and the list is rebuilt.
    /// </summary>
    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {
        // Without a session login nothing is deleted.
        if (Session["loginid"] == null)
        {            
            return;
        }
        string loginid = Session["loginid"].ToString();//取当前用户loginid 
        string sqlstr = "";//sql字符串
        // The id comes from the row's label. A non-numeric label throws here, outside any try
        // block.
        int strid = System.Convert.ToInt32(((Label)e.Item.FindControl("lbl_id")).Text.Trim());//确定所删除文件的id；
        // The state is checked again on the server, so a posted delete of a file in another state
        // returns without changing anything.
        string strfilestate = LDBcon.comClassRetStr("select filestate from vtfile where id=" + strid, "filestate").Trim();//查出删除文件的状态;  
        // Only the temporary and archived states pass this check, which matches the rule for
        // showing the delete button.
        if(strfilestate != "临时文件" && strfilestate !="已归档文件" )
        {
            return;
        }
        // The file number is needed later to clear the related rows and to write the log text.
        string strfileno = LDBcon.comClassRetStr("select fileno from vtfile where id=" + strid, "fileno");//取出删除文件的fileno        
        string strtreeid = LDBcon.comClassRetStr("select treeid from vtfile where id=" + strid, "treeid");//取出所删除文件treeid  
        //对于远程上传的文件
        string ftpPath = "";//ftp存储路径
        // The storage method is lowercased before the branch comparisons below.
        string savewayDelete = LDBcon.comClassRetStr("select saveWay from vtfile where id=" + strid, "saveWay").ToLower();
        try
        {
            // For FTP storage the remote path is found from the file id. An empty path skips the
            // remote delete, but old versions are still removed.
            if (savewayDelete == "ftp")
            {
                ftpPath = sysftp.getFtpPath_fromFileid(strid);
                if (ftpPath != "")
                {
                    CryptoHelp.deleteFtpFile(ftpPath);
                }               
                // Earlier stored versions of the file are deleted along with the current copy.
                commons.deleteFile_oldVersion(strid);//删除旧版本文件
            }
            else if (savewayDelete == "folder")
            {
                // Folder storage looks up its path through a different helper, then removes the
                // file and its old versions in the same way as the FTP branch.
                ftpPath = sysftp.getFolderFtpPath(strid);
                if (ftpPath != "")
                {
                    CryptoHelp.deleteFtpFile(ftpPath);
                }
                commons.deleteFile_oldVersion(strid);//删除旧版本文件
            }
        }//得到其文件地址，作为参数，传递给删除函数
        catch { }
        string userFrom = "";
        // The client address is recorded in the operation log entry.
        userFrom = Request.ServerVariables["REMOTE_ADDR"];
        //彻底删除文件记录并写入操作日志
        try
        {
            // Records whose saveWay is not one of these three values are left in place, and
            // nothing is logged for them.
            if (savewayDelete == "ftp" || savewayDelete == "database" || savewayDelete == "folder")
            {
                sqlstr = "delete from vtfile where id=" + strid;
                LDBcon.executeQry(sqlstr);
                // Once the main row is gone, rows in other tables that share the file number are
                // cleared.
                commons.deleteAll_other(strfileno);//删除打印机，附件表相关内容
                // The log records the user's display name, the file number, the action type, the
                // time and the client address.
                BelveTia.insertvtLog(LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid + "'", "uname"),
                                    "删除记录：文件编号为 " + strfileno + "的文件记录", "数据删除操作", DateTime.Now, userFrom);//输入操作日志
            }
        }
        catch { }
        // Always rebinds the category listing held in lbl_treeid, whichever list was on screen
        // when delete was pressed.
        getlist(getSqlStr());
    }
    #endregion

    #region 翻页控制
    #region Next
    /// <summary>
    /// Moves forward one page, never past lblTotal, and rebuilds the category listing for the new
    /// page.
    /// </summary>
    protected void linkbNext_Click(object sender, EventArgs e)
    {
        int currentpage = System.Convert.ToInt32(lblCurrent.Text);
        // This bound check keeps the page number at the last page. For example, with 3 pages, page
        // 3 stays 3.
        if (currentpage < System.Convert.ToInt32(lblTotal.Text))
        {
            lblCurrent.Text = System.Convert.ToString(currentpage + 1);
        }
        // The query is rebuilt from lbl_treeid, so paging always pages through the category
        // listing.
        getlist(getSqlStr());
        //下拉选择页数和点击下一页同步
        dpd_Page.Text = lblCurrent.Text;
    }
    #endregion

    #region Prev
    /// <summary>
    /// Moves back one page. getlist disables this button on page 1.
    /// </summary>
    protected void linkbPrev_Click(object sender, EventArgs e)
    {
        int currentpage = System.Convert.ToInt32(lblCurrent.Text);
        // The decrement is guarded only against going below zero.
        if (currentpage > 0)
        {
            lblCurrent.Text = System.Convert.ToString(currentpage - 1);
        }
        // Rebinds the category listing for the new page number.
        getlist(getSqlStr());
        //下拉选择页数和点击上一页同步
        dpd_Page.Text = lblCurrent.Text;
    }
    #endregion
    #endregion


    #region 查询
    //查询按钮
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // The list title changes as soon as the search button is pressed, even if validation below
        // stops the search.
        Label7.Text = "查询结果";
        lbl_state.Text = "";
        // The keyword is trimmed and lowercased before anything else uses it. An empty keyword
        // only puts the focus back on the text box.
        string keyword = txtKeyword.Text.Trim().ToLower(); 
        if (keyword == "")
        {
            txtKeyword.Focus();
            return;
        }
        // The dropdown value is a vtfile column name. That name is inserted into the query text
        // without quotes by the search methods.
        string dpdkeyword = dpdKeywords.SelectedValue.Trim();
        if (dpdkeyword == "")
        {
            dpdKeywords.Focus();
            return;
        }

        // These fields are searched by login id, so the typed display name is first mapped to a
        // login id through an exact match on uname.
        if (dpdkeyword == "checker" || dpdkeyword == "approver" || dpdkeyword == "sender" || dpdkeyword == "lendapprover" || dpdkeyword == "updateapprover" || dpdkeyword == "delapprover" || dpdkeyword == "loginid" || dpdkeyword == "people")
        {
            keyword = LDBcon.comClassRetStr("select loginid from vtuser where uname='" + toSqlText(keyword) + "'", "loginid");
            if (keyword == "")
            {
                // An unknown name shows a hint and stops the search. The list is then cleared as
                // described below.
                lbl_state.Text = "提示：用户不存在";
                txtKeyword.ToolTip = "必须采用精确查询用户";
                // A query on an empty file number is bound to clear the list while keeping the
                // unpaged layout.
                getlist_nopaging("select * from vtfile where fileno=''");
                return;
            }
        }//保存方式加入关键字保存
        else if (dpdkeyword == "saveway")
        {
            // Several typed synonyms are mapped onto the stored saveWay values "database", "ftp"
            // and "folder". Any other text is searched as typed.
            if (keyword == "数据库" || keyword.ToLower() == "database" || keyword == "数据库方式" || keyword == "数据库保存" || keyword == "数据库保存方式")
            {
                keyword = "database";
            }
            if (keyword.ToLower() == "ftp" || keyword.ToLower() == "ftp服务器" || keyword.ToLower() == "ftp方式" || keyword.ToLower() == "ftp保存方式")
            {
                keyword = "ftp";
            }
            if (keyword.ToLower() == "folder" || keyword.ToLower() == "文件夹" || keyword.ToLower() == "文件夹保存" || keyword.ToLower() == "文件夹保存方式" || keyword.ToLower() == "文件夹方式")
            {
                keyword = "folder";
            }
        }
        //版本号
        else if (dpdkeyword == "vername")
        {
            // Version names live in a separate table and need their own join, so this search
            // returns early.
            verSearch(keyword);
            return;
        }//附件
        else if (dpdkeyword == "attname")
        {
            // Attachment names are searched in the same way, through attSearch.
            attSearch(keyword);
            return;
        }
        // Both date values are passed on only when the date-range checkbox is ticked.
        string startDate = txtD1.Value.Trim();
        string endDate = txtD2.Value.Trim();
        // Exact and fuzzy modes make the same calls. The called methods read Radio1 and Radio2
        // themselves to choose between LIKE and "=".
        if (Radio2.Checked) //精确查询
        {
            if (Checkbox1.Checked)//选中时间范围
            {
                // The date range needs both ends. A missing start is reported before the end date
                // is checked.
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
                        // Both dates are present, so the search is limited to that creation-date
                        // range.
                        SearchWithDate(keyword, dpdkeyword, startDate, endDate);
                    }
                }
            }
            else if (!Checkbox1.Checked)
            {
                // Without the date range, only the keyword and column are used.
                SearchWithoutDate(keyword, dpdkeyword);
            }//end if
        }//end精确查询
        else if (Radio1.Checked) //模糊查询
        {
            // The fuzzy path uses the same date validation as the exact path.
            if (Checkbox1.Checked)//选中时间范围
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
                        // The date search is run with both ends present.
                        SearchWithDate(keyword, dpdkeyword, startDate, endDate);
                    }
                }
            }
            else if (!Checkbox1.Checked)
            {
                // If neither radio button is checked, neither branch runs and the search does
                // nothing.
                SearchWithoutDate(keyword, dpdkeyword);
            }//end if
        }
    }//按钮查询函数完成

    #region SearchWithoutDate函数
    /// <summary>
    /// Runs a keyword search without a date range and binds every match unpaged. Fuzzy mode uses
    /// LIKE with wildcards on both sides. Exact mode uses "=", except for checker and approver,
    /// which still use LIKE. db_owner sees files in any state. Other users see only archived files
    /// in trees their role can read, minus noRightFile entries in fine-grained mode.
    /// </summary>
    protected void SearchWithoutDate(string keyword, string dpdkeyword)
    {
        #region 从session里获取角色名称和roleid
        if (Session["loginid"] == null)
        {
            // Without a session login nothing is bound.
            return;
        }
        string loginid = Session["loginid"].ToString();
        // The same singleFileRight switch as the listing methods decides whether noRightFile is
        // applied.
        string singleRights = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").ToString().Trim();//true为精确管理模式，false为粗管理模式.
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
        string rolename = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
        #endregion
        // Quotes in the keyword are doubled before it goes inside a quoted literal. For example
        // ab'c matches the stored text ab'c.
        keyword = toSqlText(keyword);
        string sqlstr = "";
        try
        {

            if (Radio1.Checked) //模糊查询
            {
                //文件管理员账户<---特权账户
                if (rolename == "db_owner")
                {
                    // db_owner has no state or tree restriction, so deleted and unarchived files
                    // can also match.
                    sqlstr = "select id ,fileno,fname,treeid,version, people, filestate, cdate,note from vtFile where " + dpdkeyword + " like '%" + keyword + "%' ";
                }
                else //普通账户
                {
                    if (singleRights == "true")//精确管理模式
                    {
                        // Other users are limited to archived files in trees where their role has
                        // reads=1, minus files forbidden to them.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate,note from vtFile where " +
                   " (filestate='已归档文件' ) and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword +
                   " like '%" + keyword + "%'  and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                    }
                    else
                    {
                        // Coarse mode is the same as the fine-grained query but without the
                        // noRightFile exclusion.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate,note from vtFile where " +
                        " (filestate='已归档文件' ) and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " like '%" + keyword + "%' ";                                             
                    }
                }//end else
                // The search result is titled, and its aliased copy is stored so that the export
                // button exports these results.
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                // Search results are shown all at once, without paging.
                getlist_nopaging(sqlstr);
            }//end if模糊查询
            else if (Radio2.Checked) //精确查询
            {
                //超级管理员账户<---特权账户
                if (rolename == "db_owner")
                {
                    // checker and approver are matched by substring even in exact mode.
                    if (dpdkeyword == "checker" || dpdkeyword == "approver")
                    {
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note  from vtFile where " + dpdkeyword + " like'%" + keyword + "%'";
                    }
                    else
                    {
                        // All other columns need an exact, whole-value match in exact mode.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note  from vtFile where " + dpdkeyword + " ='" + keyword + "'";
                    }
                }
                else //普通账户
                {
                    if (singleRights == "true")
                    {
                        // In fine-grained mode the same LIKE exception for checker and approver
                        // applies, together with the forbidden-file filter.
                        if (dpdkeyword == "checker" || dpdkeyword == "approver")
                        {
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where " +
                            " (filestate='已归档文件') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and  " + dpdkeyword + " like '%" + keyword + "%'   and " +
                            "(fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                        }
                        else
                        {
                            // Exact match, restricted to readable archived files that are not
                            // forbidden to this user.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate,note  from vtFile where " +
                           " (filestate='已归档文件') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " ='" + keyword + "' " +
                           " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                        }
                    }
                    else
                    {
                        // Coarse mode keeps the LIKE exception but drops noRightFile.
                        if (dpdkeyword == "checker" || dpdkeyword == "approver")
                        {
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where " +
                            " (filestate='已归档文件') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and  " + dpdkeyword + " like '%" + keyword + "%' ";
                        }
                        else
                        {
                            // Coarse exact match on readable archived files.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate,note  from vtFile where " +
                           " (filestate='已归档文件') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " ='" + keyword + "' ";
                        }
                    }
                }//end else
                // The stored export copy is replaced with this search query.
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                getlist_nopaging(sqlstr);
            }//end if else
        }
        catch
        { }
    }
    #endregion

    #region SearchWithDate函数
    /// <summary>
    /// Works like SearchWithoutDate, with an extra creation-date filter. The range runs from the
    /// start date at 0:0:0 to the end date at 23:59:59. For example, inputs D1 and D2 give "cdate
    /// between 'D1 0:0:0' and 'D2 23:59:59'", which includes the whole last day. The fuzzy queries
    /// also select the workflow columns.
    /// </summary>
    protected void SearchWithDate(string keyword, string dpdkeyword, string startDate, string endDate)
    {
        #region 从session里获取角色名称和roleid
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        string singleRights = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").ToString().Trim();//true为精确管理模式，false为粗管理模式.
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
        string rolename = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
        #endregion
        // The keyword and both dates are quote-escaped because they all go inside quoted literals.
        keyword = toSqlText(keyword);
        startDate = toSqlText(startDate);
        endDate = toSqlText(endDate);
        string sqlstr = "";
        try
        {
            if (Radio1.Checked) //模糊查询
            {
                // The condition simply requires dpdkeyword to be non-empty. If it were empty,
                // sqlstr would stay "" and an empty query would be bound.
                if (!(dpdkeyword == "") && dpdkeyword != "")
                {
                    //文件管理员账户<---特权账户
                    if (rolename == "db_owner")
                    {

                        // The fuzzy admin query also returns checker, approver, sender, sector and
                        // loginid, which the exact-mode queries leave out.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate, checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid,note " +
                       " from vtFile where  " + dpdkeyword + " like '%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else //普通账户
                    {
                        if (singleRights == "true")//精确管理模式
                        {
                            // This is the fine-grained version of the fuzzy query: it keeps
                            // readable trees, archived files and the date range, and removes
                            // forbidden file numbers.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate,cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note from vtFile where" +
                            " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + "" +
                           " like '%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'" +
                            "  and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                        }
                        else
                        {
                            // Coarse fuzzy query, identical except that noRightFile is not used.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate,cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note from vtFile where" +
                             " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + "" +
                             " like '%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'  ";
                        }
                    }//end else
                }
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                // The date-filtered results are bound without paging.
                getlist_nopaging(sqlstr);
            }
            else if (Radio2.Checked) //精确查询
            {
                //文件管理员账户<---特权账户
                if (rolename == "db_owner")
                {

                    if (dpdkeyword == "checker" || dpdkeyword == "approver")
                    {
                        // As in SearchWithoutDate, checker and approver use substring matching in
                        // exact mode.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where " + dpdkeyword + " like'%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }
                    else
                    {
                        // Exact whole-value match on the chosen column within the date range, for
                        // db_owner.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where " + dpdkeyword + " ='" + keyword + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                    }

                }
                else //普通账户
                {
                    if (singleRights == "true")
                    {
                        if (dpdkeyword == "checker" || dpdkeyword == "approver")
                        {
                            // Substring match on checker or approver for a normal user in
                            // fine-grained mode.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where" +
                            " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " like'%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'  and " +
                            "(fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                        }
                        else
                        {
                            // Exact match for a normal user in fine-grained mode, with the
                            // forbidden-file filter.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  ,note from vtFile where" +
                             " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " ='" + keyword + "'" +
                             " and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'  and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                        }
                    }
                    else
                    {
                        if (dpdkeyword == "checker" || dpdkeyword == "approver")
                        {
                            // Coarse mode keeps the substring rule for checker and approver.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate,note  from vtFile where" +
                          " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " like'%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'  ";   
                        }
                        else
                        {
                            // Coarse exact match within the date range.
                            sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate,note   from vtFile where" +
                             " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " ='" + keyword + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59' ";                            
                        }
                    }//end else
                }//end else
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                // Bound unpaged, like every search result.
                getlist_nopaging(sqlstr);
            }//end if else
        }
        catch
        { }
    }
    #endregion
    #endregion 查询

    #region 转到excel
    /// <summary>
    /// Exports the query stored in ViewState by the last listing or search. The file is named after
    /// output_name.
    /// </summary>
    protected void imgBtn_toexcel_Click(object sender, ImageClickEventArgs e)
    {
        // A missing ViewState entry, for example before any listing was built on this page,
        // becomes "" and nothing is exported.
        string outputSql = ViewState["output_sql"] == null ? "" : ViewState["output_sql"].ToString().Trim();
        // The export runs only when LDBcon.checkexit gives a true result for the stored query.
        if (outputSql != "" && LDBcon.checkexit(outputSql))
        {
            // The aliased query is handed to the export helper, with "-文件列表" appended to the list
            // name.
            common.toExcel(outputSql, output_name.Value.Trim() +"-文件列表");
        }
    }//end 

    #region 最新20份文件的Excel数据源sql语句
    /// <summary>
    /// Builds an export query for the 20 newest readable archived files, with its aliases written
    /// in directly. Unlike getSqlStr_20, it never applies noRightFile and leaves out the id column.
    /// </summary>
    private string getSqlStr_20_excel()
    {
        //判断文件列表数据源内容       
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            // Without a session login it returns "".
            return "";
        }
        int roleid = 0;//角色编号
        string sqlstr = "";        
        try
        {
            // The aliases are written straight into the select list, so replaceKeywords is not
            // needed here.
            roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
            //仅permisson中reads设为1才可阅读
            sqlstr = "select  top 20  fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile  where " +
                " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) " +
                " and filestate='已归档文件' order by id desc";
        }
        catch
        {
        }
        return sqlstr;
    }
    #endregion
    #region 类别文件列表的Excel数据源sql语句
    /// <summary>
    /// Builds a category export query with aliases written in. It differs from getSqlStr in that
    /// the admin branches also require del=0, and other users get only archived files, not their
    /// own unarchived ones.
    /// </summary>
    private string getSqlStr_excel()
    {
        //判断文件列表数据源内容       
        string sqlstr = "";
        //获取当前登陆的用户角色信息
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            return "";
        }
        string userrolename = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
        // This version reads the id from the query string itself and cleans it with toSqlId,
        // instead of using lbl_treeid.
        string treeid = toSqlId(Request.QueryString["id"].Trim());
        bool totreeExistence = LDBcon.checkexit("select totreeid from totree ");//是否存在totree数据表
        //系统管理员或该类别的管理员可见该类别下的全部文件
        if (userrolename == "db_owner" || LDBcon.checkexit("select treeid from vtTree where treeid=" + treeid + " and  fileAdministrator='" + loginid + "'"))
        {
            if (totreeExistence)
            {
                sqlstr = "select distinct vtfile.id as 编号, vtfile.fileno as 文件编号,vtfile.fname as 文件名称,vtfile.treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,vtfile.cdate  as 创建日期 from vtfile , totree  where  ((vtfile.treeid=" + treeid + ") or  vtfile.fileno in (select totree.fileno from totree where  totreeid=" + treeid + ")) and vtfile.del=0 order by vtfile.id desc";                    
            }
            else
            {
                sqlstr = "select  distinct vtfile.id as 编号, fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile  where  treeid=" + treeid + "  and del=0 order by id desc";
            }     
        }//end if        
        else if (totreeExistence)//当分关联类别表存在时
        {
            // As in getSqlStr, the comma join with totree is collapsed by distinct.
            sqlstr = "select  distinct vtfile.id as 编号, vtfile.fileno as 文件编号,vtfile.fname as 文件名称,vtfile.treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,vtfile.cdate  as 创建日期 from vtfile , totree where   ((vtfile.treeid=" + treeid + ") or (vtfile.fileno=totree.fileno and totree.totreeid=" + treeid + ")) and (filestate='已归档文件' ) and  del=0  order by vtfile.id desc";
        }
        else//当分关联类别表不存在时
        {
            sqlstr = "select  distinct vtfile.id as 编号,  fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile  where   (treeid=" + treeid + ") and (filestate='已归档文件') and  del=0  order by id desc";
        }
        return sqlstr;
    }
    #endregion

    #endregion

    #region 	(主要实现下拉菜单中查询关键词的自定义实现)自定义查询关键词
    /// <summary>
    /// Adds a dropdown entry for each row of user_adds. The text is show_name and the value is
    /// vtfile_name, which the search methods then use as a column name.
    /// </summary>
    protected void addUserKeyWords()
    {
        string sqlselcet = "select vtfile_name, show_name from user_adds ";
        // The connection is opened outside the try block, so a failure to open propagates instead
        // of being swallowed.
        SqlConnection conn = LDBcon.getcon();//获得数据库的连接
        SqlCommand cmd = new SqlCommand(sqlselcet, conn);
        conn.Open();    
        //将余下的菜单项动态加入到下拉列表中
        ListItem l = null;
        //user_adds表没有数据时也能正常运行，finally中释放数据库连接
        try
        {
            // An empty user_adds table simply adds no items.
            SqlDataReader sdr = cmd.ExecuteReader();
            while (sdr.Read())
            {
                // The list item text is shown to the user, and the value is used as the column in
                // the search query.
                l = new ListItem(sdr["show_name"].ToString().Trim(), sdr["vtfile_name"].ToString().Trim());
                dpdKeywords.Items.Add(l);
            }
            // The reader is closed only on success. After an error, the finally block still closes
            // the connection.
            sdr.Close();
        }
        catch
        {
        }
        finally
        {
            // The connection is closed whether reading succeeded or failed.
            conn.Close();
        }
    }
    #endregion

    #region 取得文件类型
    /// <summary>
    /// Looks up a file's ftype by file number. An empty file number returns "" without running a
    /// query.
    /// </summary>
    protected string GetFType(object fn)
    {
        string tmp = fn.ToString().Trim();
        if (tmp != "")
        {
            // The file number is used as a quoted literal and is not escaped.
            return LDBcon.comClassRetStr("select ftype from vtfile where fileno='" + tmp + "'", "ftype");
        }
        else
        {
            return "";
        }
    }
    #endregion

    #region 版本号搜索
    /// <summary>
    /// Searches the version history table oldversion by name and lists the current vtfile rows of
    /// the matching files. Fuzzy mode joins vtFile to oldversion with no distinct, so a file with
    /// several matching old versions appears once per match. Exact mode finds one file number and
    /// lists that file.
    /// </summary>
    protected void verSearch(string kword)
    {
        #region 从session里获取角色名称和roleid
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        string singleRights = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").ToString().Trim();//true为精确管理模式，false为粗管理模式.
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
        string rolename = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
        #endregion
        // Quotes in the version name are doubled before it is placed in the SQL.
        kword = toSqlText(kword);
        //查询的sql语句
        string sqlstr = "";
        string fno = "";
        try
        {
            if (Radio1.Checked) //模糊查询
            {
                //管理员账户
                if (rolename == "db_owner")
                {
                    // db_owner sees matching files in every state.
                    sqlstr = "select  vtfile.id ,vtfile.fileno,vtfile.fname,vtfile.treeid,vtfile.version, vtfile.people, vtfile.filestate, vtfile.cdate, checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note " +
                   " from vtFile,oldversion where (vtfile.fileno=oldversion.fileno ) and (oldversion.fname like '%" + kword + "%')  ";
                }
                else //普通用户
                {
                    if (singleRights == "true")//精细模式
                    {
                        //文档查询时只查询“归档文件”
                        sqlstr = "select  vtfile.id ,vtfile.fileno,vtfile.fname,treeid,vtfile.version, people, filestate,vtfile.cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note from vtFile,oldversion where" +
                                   " (vtfile.fileno=oldversion.fileno ) and ( oldversion.fname  like '%" + kword + "%' ) and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  " +
                                   " and (vtfile.fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                    }
                    else
                    {
                        // Coarse fuzzy version search, without the noRightFile filter.
                        sqlstr = "select  vtfile.id ,vtfile.fileno,vtfile.fname,treeid,vtfile.version, people, filestate,vtfile.cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note from vtFile,oldversion where" +
                                   " (vtfile.fileno=oldversion.fileno ) and (oldversion.fname  like '%" + kword + "%' ) and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')   ";
                    }
                }
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                getlist_nopaging(sqlstr);
            }//end if模糊查询
            else if (Radio2.Checked) //精确查询
            {
                // Only the single file number returned by the lookup is used, even if several old
                // versions share the exact name.
                fno = LDBcon.comClassRetStr("select fileno from oldversion where fname ='" + kword + "'", "fileno");
                //超级管理员账户
                if (rolename == "db_owner")
                {
                    // db_owner gets the file for that number with no further restriction.
                    sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where fileno='" + fno + "'";
                }
                else //普通账户
                {
                    if (singleRights == "true")
                    {
                        // Fine-grained exact version search, limited to a readable, archived and
                        // not forbidden file.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note  from vtFile where " +
                    "  (fileno='" + fno + "') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')   " +
                    " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                    }
                    else//粗模式
                    {
                        // Coarse exact version search, with the same limits but without
                        // noRightFile.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note  from vtFile where " +
                                    "  (fileno='" + fno + "') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件') ";
                    }
                }
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                // Version search results are bound unpaged.
                getlist_nopaging(sqlstr);
            }//end if else
        }
        catch
        { }
    }//end verSearch函数
    #endregion
    #region 附件搜索
    /// <summary>
    /// Searches attachment names in attfile in the same way verSearch searches version names. Fuzzy
    /// mode joins and may repeat a file once per matching attachment, and exact mode resolves one
    /// file number first.
    /// </summary>
    protected void attSearch(string kword)
    {
        #region 从session里获取角色名称和roleid
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        string singleRights = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").ToString().Trim();//true为精确管理模式，false为粗管理模式.   
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");   
        string rolename = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
        #endregion
        // Quotes in the attachment name are doubled.
        kword = toSqlText(kword);
        //查询的sql语句
        string sqlstr = "";
        string fno = "";
        try
        {
            if (Radio1.Checked) //模糊查询
            {
                //管理员账户
                if (rolename == "db_owner")
                {
                    // db_owner sees files with matching attachments in any state.
                    sqlstr = "select  vtfile.id ,vtfile.fileno,vtfile.fname,vtfile.treeid,vtfile.version, vtfile.people, vtfile.filestate, vtfile.cdate, checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note " +
                   " from vtFile,attfile where (vtfile.fileno=attfile.fileno ) and (attfile.attfname like '%" + kword + "%')  ";
                }
                else //普通用户
                {
                    if (singleRights == "true")//精细模式
                    {
                        //文档查询时只查询“归档文件”
                        sqlstr = "select  vtfile.id ,vtfile.fileno,vtfile.fname,treeid,vtfile.version, people, filestate,vtfile.cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note from vtFile,attfile where" +
                                   " (vtfile.fileno=attfile.fileno ) and ( attfile.attfname  like '%" + kword + "%' ) and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')  " +
                                   " and (vtfile.fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                    }
                    else
                    {
                        // Coarse fuzzy attachment search, without the forbidden-file filter.
                        sqlstr = "select  vtfile.id ,vtfile.fileno,vtfile.fname,treeid,vtfile.version, people, filestate,vtfile.cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid ,note from vtFile,attfile where" +
                                   " (vtfile.fileno=attfile.fileno ) and (attfile.attfname  like '%" + kword + "%' ) and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')   ";
                    }
                }
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                getlist_nopaging(sqlstr);
            }//end if模糊查询
            else if (Radio2.Checked) //精确查询
            {
                // Only one file number is used, even if several attachments have this exact name.
                fno = LDBcon.comClassRetStr("select fileno from attfile where attfname ='" + kword + "'", "fileno");
                //超级管理员账户
                if (rolename == "db_owner")
                {
                    // db_owner lists that file with no restriction.
                    sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where fileno='" + fno + "'";
                }
                else //普通账户
                {
                    if (singleRights == "true")
                    {
                        // Fine-grained exact attachment search.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note from vtFile where " +
                    "  (fileno='" + fno + "') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件')   " +
                    " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                    }
                    else//粗模式
                    {
                        // Coarse exact attachment search.
                        sqlstr = "select  id ,fileno,fname,treeid,version, people, filestate, cdate ,note  from vtFile where " +
                                    "  (fileno='" + fno + "') and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件') ";
                    }
                }
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(sqlstr);
                ViewState["output_sql"] = output_sql.Value;
                // Bound unpaged, like the other searches.
                getlist_nopaging(sqlstr);
            }//end if else
        }
        catch
        { }
    }//end attSearch函数
    #endregion
    #region 获取文件图标，类型图标。
    /// <summary>
    /// Maps a file's type to an icon path. Any type containing "prt" or "asm" is grouped under that
    /// icon. For example ".PRT" is lowercased to ".prt" and shown with prt.gif. A type without a
    /// matching image file gets unknown.gif.
    /// </summary>
    protected string getIcon(object fno)
    {
        string fType = GetFType(fno).ToLower();
        if (fType.Contains("prt"))
        {
            fType = "prt";
        }
        else if (fType.Contains("asm"))
        {
            fType = "asm";
        }
        // The check is made on disk through Server.MapPath, so adding an image file for a new type
        // is enough to make its icon appear.
        if (System.IO.File.Exists(Server.MapPath("../images/filetype/" + fType + ".gif")))
        {
            return "../images/filetype/" + fType + ".gif";
        }
        else
        {
            return "../images/filetype/unknown.gif";
        }
    }
    #endregion
    #region 显示文件列表标题
    protected string getTreeName()
    {
        //获取当前数的名称并显示为文件列表名称
        if (Request["id"] != null)
        {
            // The id is cleaned with toSqlId before it goes into the tree-name query.
            return LDBcon.comClassRetStr("select treename from vttree where treeid=" + toSqlId(Request["id"].ToString()), "treename");
        }
        else
        {
            //如果当前没有选择类别 也就是没有treeid 显示为最新文件
            return "最新文件";
        }
    }
    #endregion
    #region 如果类别名太长，用来截取左侧类别名用
    protected string getTreeName2()
    {
        //获取当前数的名称并显示为文件列表名称
        if (Request["id"] != null)
        {
            // Uses the same shortening rule as Page_Load: longer than 14 characters becomes 13
            // characters plus "..".
            string sn = LDBcon.comClassRetStr("select treename from vttree where treeid=" + toSqlId(Request["id"].ToString()), "treename");
            if (sn.Length > 14)
            {
                sn = sn.Substring(0, 13) + "..";
            }
            return sn;
        }
        else
        {
            //如果当前没有选择类别 也就是没有treeid 显示为最新文件
            return "最新文件";
        }
    }
    #endregion
    #region 显示隐藏查询面板
    /// <summary>
    /// Toggles the search panel and uses the button's current image URL as the state. Only the two
    /// exact paths below are recognised, so any other URL leaves the panel unchanged.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        //显示查询表单
        if (ImageButton1.ImageUrl == "../Images/arrow_d.gif")
        {
            // Showing the panel switches the button to the collapse image and the collapse
            // tooltip.
            Panel1.Visible = true;
            ImageButton1.ImageUrl = "../Images/arrow_u.gif";
            ImageButton1.ToolTip = "收起查询面板";
        }
        else if (ImageButton1.ImageUrl == "../Images/arrow_u.gif")
        {
            // Hiding the panel restores the expand image and the expand tooltip.
            Panel1.Visible = false;
            ImageButton1.ImageUrl = "../Images/arrow_d.gif";
            ImageButton1.ToolTip = "展开查询面板";
        }
    }
    #endregion

    #region 实现文件列表下的页码跳转
    protected void dpd_Page_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The selected page number becomes the current page, and the category listing is rebuilt
        // for that page.
        lblCurrent.Text = dpd_Page.SelectedItem.Text;
        getlist(getSqlStr());
    }
    #endregion
}//end class
