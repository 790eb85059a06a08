/*
 * Lists the logged-in user's borrowing requests from lentFile in GridView1, and lets the user
 * filter them by state, page through them and delete one. Every bind goes through SqlDataSource1:
 * grid1Bind sets the unfiltered query, NewMethod picks a query from DropDownList1's value, and
 * paging calls whichever matches the current filter so the filter persists. Several row helpers
 * re-read a request's state and return an active link, target, colour or style only when it is
 * '同意', and '#', '_self' or empty values otherwise. GridView1_DataBound then wires client-side
 * click handlers and reveals download links row by row. The binders and the delete handler send a
 * session with no loginid to the relogin page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;

public partial class myWorks_lentFiles : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            // Redirect with one argument ends the request, so an expired session never reaches the
            // list setup.
            Response.Redirect("../relogin.aspx");
        }
        // Items are added only on the first load; adding them on every postback would duplicate
        // the entries the dropdown already holds.
        if (!IsPostBack)
        {
            // '全部' is the value NewMethod and the paging handler test for the unfiltered list.
            DropDownList1.Items.Add(new ListItem("全部", "全部"));
            DropDownList1.Items.Add(new ListItem("同意", "同意"));
            DropDownList1.Items.Add(new ListItem("待批", "待批"));
            DropDownList1.Items.Add(new ListItem("不同意", "不同意"));
            //初始化申请列表
            grid1Bind();
        }
    }



    /// <summary>
    /// Binds the unfiltered list: rows with del=0, owned by the current user, not in state '转他人',
    /// and with edate null or later than now, newest id first.
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string myid = Session["loginid"].ToString();
        string sqlstr;
        // DateTime.Now is written into the SQL as text in the server's current culture format, so
        // SQL Server must be able to parse that format. Unlike NewMethod's queries, this one also
        // selects downloads and prints.
        sqlstr = "select id,fileno,fname,state,adate,edate,leaderReason,approverid,downloads,prints from lentFile where (edate is null or edate >'" + DateTime.Now + "') and del=0  and  lenderId='" + myid + "' and (state != '转他人') order by id desc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        // DataBind runs SqlDataSource1's query only after the connection string and command are
        // set.
        GridView1.DataBind();
    }



    /// <summary>
    /// fno is resolved to its vtfile id, which commons._openDocpage turns into the link; any state
    /// other than '同意' yields '#'.
    /// </summary>
    protected string getUrl(Object fno,Object lentfile_id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + lentfile_id.ToString().Trim(), "state") == "同意")
        {
            string id = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
            return commons._openDocpage(id);
        }
        return "#";

    }
    /// <summary>
    /// Color.Empty leaves the control's default colour for requests that are not agreed.
    /// </summary>
    protected System.Drawing.Color getColor(Object fno, Object lentfile_id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + lentfile_id.ToString().Trim(), "state") == "同意")
        {
            return System.Drawing.Color.Blue;
        }
        return System.Drawing.Color.Empty;
    }
    protected string getFid(object fno)
    {
        return LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");

    }
    /// <summary>
    /// Returns '1' only when a row with this id exists and has downloads=1; a missing row also
    /// gives '0'.
    /// </summary>
    protected string getDownload(Object id)//是否可以下载
    {
        if (LDBcon.checkexit("select * from lentFile where id=" + id.ToString() + " and downloads=1"))
        {
            return "1";
        }
        return "0";
    }
    protected string Getimg(object o){
      // A value whose text is 'false' in any case, including a bool false, gives wd.gif; anything
      // else, including null or DBNull (both convert to an empty string), gives yd.gif.
      string str=  Convert.ToString(o).ToLower()=="false" ? "wd.gif" : "yd.gif";  
      return str;        
    }

    /// <summary>
    /// Resolves lentFile id to fileno and then to a vtfile id; for example, request 12 on vtfile 34
    /// gives ../document/openDoc.aspx?from=vtfile&amp;id=34&amp;map=lentfile&amp;mapid=12.
    /// </summary>
    protected string getHref(Object id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + id.ToString().Trim(), "state") == "同意")
        {
            string fno = LDBcon.comClassRetStr("select fileno from lentFile where id=" + id.ToString().Trim(), "fileno");
            string vtid = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno + "'", "id");
            return "../document/openDoc.aspx?from=vtfile&id=" + vtid + "&map=lentfile&mapid=" + id.ToString().Trim() + "";

        }
        return "#";

    }
    protected string getApproverName(Object logid)
    {
        return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + logid.ToString() + "'", "uname");
    }
    /// <summary>
    /// Same state gate as getHref, but finds the vtfile id with a single join and links to
    /// docpage2.aspx.
    /// </summary>
    protected string getFileid(Object id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + id.ToString().Trim(), "state") == "同意")
        {
            string fid = LDBcon.comClassRetStr("select vtfile.id as id from vtfile,lentFile where lentFile.id=" + id.ToString().Trim() + " and lentFile.fileno=vtfile.fileno", "id");
            return "../document/docpage2.aspx?id=" + fid;
        }
        return "#";
    }

    /// <summary>
    /// Agreed requests open in a new window; all others return '_self'.
    /// </summary>
    protected string getTarget(Object id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + id, "state") == "同意")
        {
            return "_blank";
        }
        return "_self";
    }
    protected string getStyle(Object id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + id, "state") == "同意")
        {
            return " color:Blue ;";
        }
        return "";
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        NewMethod();
    }

    /// <summary>
    /// Rebinds for the selected filter; the four values are tested separately, and a value matching
    /// none of them leaves the grid as it was.
    /// </summary>
    private void NewMethod()
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string myid = Session["loginid"].ToString();
        if (DropDownList1.SelectedValue == "全部")
        {
            // Same conditions as grid1Bind, but downloads and prints are not selected.
            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + DateTime.Now + "') and del=0 and lenderId='" + myid + "' and (state != '转他人') order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();
        }

        if (DropDownList1.SelectedValue == "同意")
        {
            // A single required state already excludes '转他人', so this filter and the two below
            // omit that condition.
            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + DateTime.Now + "') and del=0 and state='同意'  and lenderId='" + myid + "' order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();
        }
        if (DropDownList1.SelectedValue == "待批")
        {
            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + DateTime.Now + "') and del=0 and (state='待批' )  and lenderId='" + myid + "' order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();
        }
        if (DropDownList1.SelectedValue == "不同意")
        {
            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + DateTime.Now + "') and del=0 and state='不同意'  and lenderId='" + myid + "' order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();
        }
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The page index is set before rebinding so the new data shows that page. '全部' goes
        // through grid1Bind and every other filter through NewMethod.
        GridView1.PageIndex = e.NewPageIndex;
        if (DropDownList1.SelectedValue == "全部")
            grid1Bind();
        else
            NewMethod();
    }

    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        lblstate.Text = "";
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string myid = Session["loginid"].ToString();
        // The delete button's CommandName holds the lentFile id of its row.
        ImageButton ib = sender as ImageButton;
        string state = LDBcon.comClassRetStr("select state from lentFile where id=" + ib.CommandName.Trim(), "state");
        // fileno is read before the delete because the log entry needs it once the row is gone.
        string f_no = LDBcon.comClassRetStr("select fileno from lentFile where id=" + ib.CommandName.Trim(), "fileno");
        try
        {
            // An exception from the delete or from any step after it, including logging, shows the
            // failure text.
            LDBcon.executeQry("delete from lentFile where id =" + ib.CommandName.Trim());
            string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + myid + "'", "uname");
            string ip = "";
            ip = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(uname, "删除借阅申请记录：文件编号： " + f_no, "借阅申请操作", DateTime.Now, ip);
            // Client script that reloads the homeLeft frame of the parent window with
            // appleft.aspx?a=0.
            string strs = "<script>window.parent['homeLeft'].location='appleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", strs, false);
            lblstate.Text = "删除记录操作成功！";
            // Rebinds with the current filter so the deleted row disappears from the grid.
            NewMethod();
        }
        catch
        {
            lblstate.Text = "删除记录操作失败！";
        }

    }
    /// <summary>
    /// Runs after each bind over the current page's rows only, wiring client-side handlers.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        LinkButton lnb = null;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            lnb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
            // The link's ValidationGroup carries a row value, which is URL-encoded into the first
            // argument of ssx(...,1).
            lnb.OnClientClick = "ssx(" + HttpUtility.UrlEncode(lnb.ValidationGroup.ToString().Trim()) + ",1)";

            Label lbl = GridView1.Rows[i].FindControl("lbl_state") as Label;
            // The download link is revealed only when the state label reads '同意' and its ToolTip
            // is '1'.
            if (lbl.Text.Trim() == "同意" && lbl.ToolTip == "1")
            {
                // linkb_download is looked up in cell 6 by position, so moving that column makes
                // FindControl return null.
                LinkButton lnbs = (LinkButton)GridView1.Rows[i].Cells[6].FindControl("linkb_download");
                lnbs.Visible = true;
                lnbs.OnClientClick = "df(" + lnbs.ValidationGroup.ToString().Trim() + " )";
            }
        }
    }
}
