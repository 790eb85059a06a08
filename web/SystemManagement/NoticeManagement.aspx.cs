/*
 * Manages the notice list: only signed-in users who pass a role check can open the page. On first
 * load, gridbind chooses between the full list, with add and delete enabled, and a read-only list
 * of notices that have not expired. The search panel rebuilds the grid's query from a keyword, a
 * column choice, an exact or fuzzy mode and an optional creation-date range, and it turns paging
 * off. Each binding also stores a copy of its SQL with Chinese column aliases in a hidden field
 * and in ViewState, which the Excel export later reads. Deletion removes only notices whose expiry
 * date has passed, in bulk from the checkboxes or one row at a time with a log entry.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SystemManagement_NoticeManagement : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect(string) ends the current response by default, so a missing session
        // never reaches the code below.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");//会话不允许则要求重新登陆
        }
        if (!Page.IsPostBack)
        {
            // The role name lookup escapes single quotes in the login id before putting it into
            // the SQL literal.
            string loginid = Session["loginID"].ToString().Trim();
            string strSql2 = "select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ";
            string rolename = LDBcon.comClassRetStr(strSql2, "rolename").ToLower();
            // Entry is allowed if the user has the othersMgt right under vtRole or the role name,
            // lowercased, is db_owner. This differs from the page's checkRight method, which tests
            // othersMgt or the login id admin. So a db_owner user without othersMgt can open the
            // page but still gets the read-only list.
            if (!document.checkRight(loginid, "vtRole", "othersMgt") && rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");//面板操作无权限，跳转到cs的NoAuthority页面去
            }
            // Binding only when not a postback keeps postbacks from overwriting the checkbox
            // states and search results that event handlers rely on.
            gridbind();
        }
    }
    /// <summary>
    /// 这个页面数据绑定，绑定公告gridview
    /// </summary>
    protected void gridbind()
    {
        //如果有此页面的权限
        if (checkRight())
        {
            // The confirm dialog's return value cancels the postback when the user answers no.
            ImageButton2.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");//为删除按钮增加客户端弹出对话框的js代码
            grid1Bind();
        }
        else
        {
            ImageButton2.Enabled = false;//删除按钮不可用
            ImageButton2.ToolTip = "您没有删除权限";
            ImageButton1.Enabled = false;//增加按钮不可用
            ImageButton1.ToolTip = "您没有添加权限";
            grid1Bind_noRight();
        }
    }
    /// <summary>
    /// 公告list绑定
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] != null)
        {
            // The column list spacing ("id, theme,person, cdate,edate") has to match the patterns
            // in replaceKeywords, or the aliases will not be added.
            string strSql = "select id, theme,person, cdate,edate from notice order by cdate desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = strSql;
            GridView1.DataSource = SqlDataSource1;
            GridView1.DataBind();
            output_name.Value = "系统公告";
            // The aliased SQL is kept in both places; toexcel reads only the ViewState copy.
            output_sql.Value = replaceKeywords(strSql);
            ViewState["output_sql"] = output_sql.Value;
        }
    }
    /// <summary>
    ///  公告当前list绑定
    /// </summary>
    protected void grid1Bind_noRight()
    {
        if (Session["loginid"] != null)
        {
            // Keeps notices whose edate is today or later. DateTime.Now.Date is turned into text
            // by the current culture's format, so SQL Server must be able to parse that format.
            // Rows with a NULL edate fail both comparisons and are left out.
            string strSql = "select id, theme,person, cdate,edate from notice where (edate >'" + DateTime.Now.Date + "' or edate ='" + DateTime.Now.Date + "')  order by cdate desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = strSql;
            GridView1.DataSource = SqlDataSource1;
            GridView1.DataBind();
            output_name.Value = "系统公告";
            output_sql.Value = replaceKeywords(strSql);
            ViewState["output_sql"] = output_sql.Value;
        }
    }
    /// <summary>
    /// 获取中文替换的sql.
    /// </summary>
    /// <param name="sqlstr"></param>
    /// <returns></returns>
    protected string replaceKeywords(string sqlstr)
    {
        // Each Replace acts on every match in the whole string, not just the select list. For
        // example, "select id, theme,person, cdate,edate from notice" becomes "select id as 序号,
        // theme as 主题,person as 创建人, cdate as 创建日期,edate as 过期日期 from notice". The WHERE clauses
        // built in this page write edate after a space or "(", so ",edate" matches only in the
        // select list.
        sqlstr = sqlstr.Replace("id,", "id as 序号,");
        sqlstr = sqlstr.Replace("theme,", "theme as 主题,");
        sqlstr = sqlstr.Replace(",person,", ",person as 创建人,");
        sqlstr = sqlstr.Replace(",edate", ",edate as 过期日期");
        sqlstr = sqlstr.Replace("cdate,", "cdate as 创建日期,");
        return sqlstr;
    }
    /// <summary>
    ///  页面权限，是否为admin,vtrole中系统管理面板中的其他管理是否有权限
    /// </summary>
    /// <returns></returns>
    protected bool checkRight()
    {
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            return false;
        }
        // Access is granted by the othersMgt right or by the literal login id admin. A role of
        // db_owner does not count here.
        if (document.checkRight(loginid, "vtRole", "othersMgt") || loginid == "admin")
        {
            return true;
        }
        return false;
    }
   
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        lbl_state.Text = "";
        // The keyword is lowercased before searching, so exact matches compare against lowercase
        // text.
        string keyword = txtKeyword.Text.Trim().ToLower();
        if (keyword == "")
        {
            txtKeyword.Focus();
            return;
        }
        string dpdkeyword = dpdKeywords.SelectedValue;
        string StartDate = txtD1.Value.Trim();
        string EndDate = txtD2.Value.Trim();
        if (dpdkeyword == "")
        {
            dpdKeywords.Focus();
            return;
        }

        // Radio2 means exact search and Radio1 means fuzzy search. If neither is checked, nothing
        // happens. With Checkbox1 checked, both dates are required, and an empty one stops the
        // search with a message in lbl_state.
        if (Radio2.Checked == true)//精确查询
        {
            if (Checkbox1.Checked == true)//精确查询，有日期
            {
                if (StartDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else if (StartDate != "")
                {
                    if (EndDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else if (EndDate != "")
                    {
                        SearchWithDate(keyword, dpdkeyword, StartDate, EndDate);
                        return;
                    }
                }
            }
            else if (Checkbox1.Checked == false)//精确查询，无日期
            {
                SearchWithoutDate(keyword, dpdkeyword);
                return;
            }
        }
        else if (Radio1.Checked == true)//模糊查询
        {
            if (Checkbox1.Checked == true)//模糊查询，有日期
            {
                if (StartDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;

                }
                else if (StartDate != "")
                {
                    if (EndDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;

                    }
                    else if (EndDate != "")
                    {
                        SearchWithDate(keyword, dpdkeyword, StartDate, EndDate);
                        return;
                    }
                }
            }
            else if (Checkbox1.Checked == false)//模糊查询，无日期
            {
                SearchWithoutDate(keyword, dpdkeyword);
            }
        }
    }
    /// <summary>
    /// Builds a WHERE clause on the column named by dpdkeyword, binds it with paging off and saves
    /// the aliased SQL for export. When the column is edate, the keyword must be one of the listed
    /// yes or no words. Any other keyword clears the grid.
    /// </summary>
    protected void SearchWithoutDate(string keyword, string dpdkeyword)
    {
        if (Session["loginid"] == null) return;
        string loginid = Session["loginid"].ToString();
        string strSql = "";
        // Only the keyword gets its quotes doubled. dpdkeyword is put into the SQL as a column
        // name exactly as the dropdown gives it.
        keyword = keyword.Replace("'", "''");

        //模糊查询
        if (Radio1.Checked == true)
        {
            if (dpdkeyword == "edate")
            {
                //dpdkeyword为"edate" 
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    string edate =  System.DateTime.Now.Date.ToString();
                    strSql = "select id, theme,person, cdate,edate  from notice where edate  < '" + edate + "'";

                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    string edate = System.DateTime.Now.Date.ToString();
                    // The not-expired case uses a strict greater-than, so a notice expiring today
                    // matches neither the expired words nor the not-expired words.
                    strSql = "select id, theme,person, cdate,edate  from notice where edate  > '" + edate + "'";

                }
                else
                {
                    // Binding to null empties the grid when the keyword is not one of the
                    // recognised words.
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    txtKeyword.Focus();
                    return;
                }
            }
            else
            {
                // The fuzzy search wraps the keyword in % on both sides; for example, keyword ab
                // gives "like '%ab%'".
                strSql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " like '%" + keyword + "%'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = strSql;
            GridView1.DataSource = SqlDataSource1;
            GridView1.AllowPaging = false; //分页关闭
            GridView1.DataBind();
            output_name.Value = "查询结果";
            output_sql.Value = replaceKeywords(strSql);
            ViewState["output_sql"] = output_sql.Value;
        }
        else if (Radio2.Checked == true)//精确查询
        {
            if (dpdkeyword == "edate")
            {
                //dpdkeyword为"edate" 
                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    string edate =  System.DateTime.Now.Date.ToString();
                    strSql = "select id, theme,person, cdate,edate  from notice where edate  < '" + edate + "'";

                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    string edate =  System.DateTime.Now.Date.ToString();
                    strSql = "select id, theme,person, cdate,edate  from notice where edate  > '" + edate + "'";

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
                // The exact search compares the column to the lowercased keyword with "=".
                strSql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " = '" + keyword + "'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = strSql;
            GridView1.DataSource = SqlDataSource1;
            GridView1.AllowPaging = false; //分页关闭
            GridView1.DataBind();
            output_name.Value = "查询结果";
            output_sql.Value = replaceKeywords(strSql);
            ViewState["output_sql"] = output_sql.Value;
        }

    }
    /// <summary>
    /// Works like SearchWithoutDate, but also limits cdate to a range running from the start of
    /// startDate to the end of endDate. For example, startDate D and endDate E give "between 'D
    /// 0:0:0' and 'E 23:59:59'", which includes both whole days.
    /// </summary>
    protected void SearchWithDate(string keyword, string dpdkeyword, string startDate, string endDate)
    {
        if (Session["loginid"] == null) return;
        string loginid = Session["loginid"].ToString();
        string strSql = "";
        keyword = keyword.Replace("'", "''");
        startDate = startDate.Replace("'", "''");
        endDate = endDate.Replace("'", "''");
        // Any exception is swallowed, so a failed query leaves the grid as it was and shows no
        // message.
        try
        {
            if (Radio1.Checked == true)  //模糊查询
            {
                if (dpdkeyword == "edate")
                {
                    //dpdkeyword为"edate" 
                    if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                    {
                        string edate =  System.DateTime.Now.Date.ToString();
                        strSql = "select id, theme,person, cdate,edate  from notice where (" + dpdkeyword + " < '" + edate + "') and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";

                    }
                    else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                    {
                        string edate =  System.DateTime.Now.Date.ToString();
                        strSql = "select id, theme,person, cdate,edate  from notice where (" + dpdkeyword + " > '" + edate + "') and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59' ";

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
                    strSql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " like '%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                
                SqlDataSource1.SelectCommand = strSql;
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                GridView1.DataSource = SqlDataSource1;
                GridView1.AllowPaging = false;
                GridView1.DataBind();
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(strSql);
                ViewState["output_sql"] = output_sql.Value;
            }
            else if (Radio2.Checked == true)//精确查询
            {
                if (dpdkeyword == "edate")
                {
                    //dpdkeyword为"edate" 
                    if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                    {
                        string edate =  System.DateTime.Now.Date.ToString();
                        strSql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " < '" + edate + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";

                    }
                    else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                    {
                        string edate =  System.DateTime.Now.Date.ToString();
                        strSql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " > '" + edate + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";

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
                    strSql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " = '" + keyword + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                SqlDataSource1.SelectCommand = strSql;
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                GridView1.DataSource = SqlDataSource1;
                GridView1.AllowPaging = false;
                GridView1.DataBind();
                output_name.Value = "查询结果";
                output_sql.Value = replaceKeywords(strSql);
                ViewState["output_sql"] = output_sql.Value;
            }
        }
        catch { }

    }
    /// <summary>
    /// Sends one DELETE for each checked row on the currently bound grid page. The notice id is
    /// read from the row checkbox's ToolTip.
    /// </summary>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)//删除
    {
        CheckBox chk = sender as CheckBox;
        string strSql = "";
        // Rows that have not expired are skipped by the WHERE clause, whose condition is a NULL
        // edate or an edate before today. Rebinding afterwards shows only the rows that are left.
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            chk = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
            if (chk.Checked == true)
            {
                strSql = "delete from notice where id=" + chk.ToolTip + " and (edate is null or edate <'" + DateTime.Now.Date + "')";
                LDBcon.executeQry(strSql);
            }
        }
        gridbind();


    }
    /// <summary>
    /// Sets every row checkbox to the header checkbox's state. This covers only the rows currently
    /// in GridView1.Rows, meaning the current page when paging is on.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)//全选
    {
        CheckBox chk = sender as CheckBox;

        if (chk.Checked == true)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cbox = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                cbox.Checked = true;
            }
        }
        else if (chk.Checked == false)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cbox = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                cbox.Checked = false;
            }
        }

    }
    protected void toexcel_Click(object sender, ImageClickEventArgs e)
    {
        // The export uses the SQL saved by the last binding, not the hidden field the client could
        // edit. It runs only when the saved SQL is non-empty and LDBcon.checkexit accepts it.
        string exportSql = ViewState["output_sql"] as string;
        if (exportSql != null && exportSql.Trim() != "" && LDBcon.checkexit(exportSql.Trim()))
        {
            common.toExcel(exportSql.Trim(), output_name.Value.Trim() + "-公告列表");
        }
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        // gridbind rebinds the default list, so changing pages drops any search results that were
        // showing.
        gridbind();
    }
   
    protected void img_open_Click(object sender, ImageClickEventArgs e)//切换面板开关
    {
        // The panel state is read back from the image URL. A URL matching neither arrow leaves
        // everything unchanged.
        if (img_open.ImageUrl == "../Images/arrow_d.gif")
        {
            img_open.ImageUrl = "../Images/arrow_u.gif";
            img_open.ToolTip = "收起查询面板";
            Panel1.Visible = true;
        }
        else if (img_open.ImageUrl == "../Images/arrow_u.gif")
        {
            img_open.ImageUrl = "../Images/arrow_d.gif";
            img_open.ToolTip = "展开查询面板";
            Panel1.Visible = false;
        }

    }
   
  
   
    /// <summary>
    /// Removes one notice, identified by the clicked button's CommandName, and writes a log entry.
    /// </summary>
    protected void ImageButton6_Click(object sender, ImageClickEventArgs e)//移除
    {
        if (Session["loginid"] == null) return;
        string loginid = Session["loginid"].ToString();
        ImageButton imgbutton = sender as ImageButton;
        // The theme is read before the delete so that the log message can still name the notice.
        string strsql2 = "select theme from notice where id=" + imgbutton.CommandName.Trim();
        string strTheme = LDBcon.comClassRetStr(strsql2, "theme");
        string remoteaddr;
        string uname;
        try
        {
            string strSql = "select id from notice where Id=" + imgbutton.CommandName.Trim() + " and (edate <'" + DateTime.Now.Date+"')";
            // Unlike the bulk delete, this check needs an edate before today, so notices with a
            // NULL edate are not removed here.
            if (LDBcon.checkexit(strSql))
            {
                string strSql1 = "delete from notice where Id=" + imgbutton.CommandName.Trim() + " and (edate <'" + DateTime.Now.Date + "')";
                LDBcon.executeQry(strSql1);
                uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");
                remoteaddr = "";
                // REMOTE_ADDR is the client address as IIS reports it, which is recorded with the
                // user's display name in vtlog.
                remoteaddr = Request.ServerVariables["REMOTE_ADDR"]; //得出ip
                BelveTia.insertvtLog(uname, "删除系统公告： " + strTheme, "系统公告管理操作", DateTime.Now, remoteaddr);//向vtlog插入日志记录
            }
           
        }
        catch { }
        // The grid is rebound even when nothing was deleted or an exception was swallowed.
        gridbind();


    }
}
