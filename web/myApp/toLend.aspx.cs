/*
 * Lets a logged-in user ask to borrow archived files from one category, whose id comes from the
 * query string "id". Page_Load and CanLend decide from vtfile_power whether the user's role may
 * borrow. gridBind lists the category's files in GridView1. button1_Click copies the ticked file
 * ids into Label3 and binds GridView2, and GridView2_DataBound pre-ticks the files that have no
 * active loan. Button3_Click inserts a pending lentFile row for each ticked file and notifies each
 * distinct approver. Every checkbox carries its file id in ValidationGroup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

public partial class myApp_toLend : System.Web.UI.Page
{
    /// <summary>
    /// On the first request only, resolves the user's role and chooses one of three outcomes: a
    /// notice that the category is already readable, a notice that borrowing is not allowed, or the
    /// file list.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string loginid = "";
       
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        loginid = Session["loginid"].ToString().Trim();  
        if (!IsPostBack)
        {
            int roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + SqlText(loginid) + "'", "roleid");
            // An empty id returns with no grid and no message.
            if (Request.QueryString["id"].ToString() == "")
            {
                return;
            }
            int treeId = Convert.ToInt32(Request.QueryString["id"].ToString().Trim());
            //判断是否具有阅读权
            if (LDBcon.comClassRetInt("select reads from vtfile_power  where roleid=" + roleid + " and treeId=" + treeId, "reads") == 1)
            {
                Label2.Text = "提示：您已经具有该类文件的阅读权，无需借阅该类别文件";
                return;
            }
            //存在该角色对应的权限 还要判断是否具有借阅权
            else if (LDBcon.comClassRetInt("select lends from vtfile_power  where roleid=" + roleid + " and treeId=" + treeId, "lends") != 1)
            {
                Label2.Text = "提示：你不具有该类文件的借阅权！";
            }
            else
            {                
                gridBind();                
            }
        }
        // Set on every request, so pressing Enter in the form submits the borrow request
        // (Button3).
        Form.DefaultButton = "Button3";
    }

    /// <summary>
    /// Rechecks CanLend so that paging, Button4 and the reset buttons never list files for a role
    /// that cannot borrow. Only files in the archived state ('已归档文件') of this category are listed,
    /// newest id first.
    /// </summary>
    protected void gridBind()
    {
        if (!CanLend())
        {
            return;
        }
        string selectsql = "SELECT [fileno], [fname], [id], [version], [filestate],[people],[cdate],lendapprover FROM [vtFile] "
                 + "WHERE (([fileState] = '已归档文件') AND ([treeid] = " + Convert.ToInt32(Request.QueryString["id"].ToString().Trim()) + "))  order by [id] desc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = selectsql;
        GridView1.DataBind();
    }

    /// <summary>
    /// Maps a login id to the user's display name through vtUser, quoting the id with SqlText.
    /// </summary>
    protected string GetUname(object o)
    {
        string uName = "";
        uName = LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + SqlText(o) + "'", "Uname");

        return uName;
    }

    /// <summary>
    /// Same rule as Page_Load, but it returns a flag instead of showing a message. It returns true
    /// only when lends is 1 and reads is not 1. For example, reads 0 and lends 1 gives true, while
    /// reads 1 and lends 1 gives false, because readers need not borrow. A missing session or id
    /// also gives false.
    /// </summary>
    private bool CanLend()
    {
        if (Session["loginid"] == null || Request.QueryString["id"] == null || Request.QueryString["id"].ToString() == "")
        {
            return false;
        }
        string loginid = Session["loginid"].ToString().Trim();
        int roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + SqlText(loginid) + "'", "roleid");
        int treeId = Convert.ToInt32(Request.QueryString["id"].ToString().Trim());
        if (LDBcon.comClassRetInt("select reads from vtfile_power  where roleid=" + roleid + " and treeId=" + treeId, "reads") == 1)
        {
            return false;
        }
        return LDBcon.comClassRetInt("select lends from vtfile_power  where roleid=" + roleid + " and treeId=" + treeId, "lends") == 1;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil. Null becomes an empty string.
    /// </summary>
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Select-all box: copies its own state to every row's chk_id box. This covers only the rows on
    /// GridView1's current page.
    /// </summary>
    protected void CheckBox2_CheckedChanged1(object sender, EventArgs e)
    {
        CheckBox cb = sender as CheckBox;
        if (cb.Checked)
        {
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                CheckBox ckb = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
                ckb.Checked = true;
            }
        }
        else
        {
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                CheckBox ckb = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
                ckb.Checked = false;
            }
        }
    }

    protected void GridView1_DataBound1(object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// Gathers the ticked file ids and turns them into an SQL IN list kept in Label3. For example,
    /// ids "12" and "7" give "12,7,", the trailing comma is cut, and Label3 reads "(12,7)".
    /// Convert.ToInt32 throws if an id is not numeric.
    /// </summary>
    protected void button1_Click(object sender, EventArgs e)
    {
        Label2.Text = "";
        List<string> mid = new List<string>();
        string treeIds = "";
        CheckBox chk_box = new CheckBox();

        for (int i = 0; i < this.GridView1.Rows.Count; i++)
        {
            chk_box = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
            if (chk_box.Checked)
            {
                // ValidationGroup holds the row's file id, not a validation group.
                mid.Add(chk_box.ValidationGroup);
            }
        }
        if (mid.Count == 0)
        {
            Label2.Text = "提示：请选择要借阅的文件";
            
            return;
        }
        foreach (string m in mid)
        {
            treeIds = treeIds + Convert.ToInt32(m.Trim()) + ",";
        }
        // Safe to cut one character here, because the empty case returned above.
        treeIds = treeIds.Substring(0, treeIds.Length - 1);
        Label3.Text = "(" + treeIds + ")";
        this.SqlDataSource2.SelectCommand = "SELECT fileno, fname, id,  version, people,cdate FROM vtFile WHERE id IN " + Label3.Text.Trim();
        this.SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        // Binding raises GridView2_DataBound, which decides which rows start ticked.
        this.GridView2.DataBind();
        Button3.Enabled = true;
        Panel1.Visible = true;
    }

    /// <summary>
    /// For each confirmation row, looks up its fileno and checks lentFile for an active loan by
    /// this user. A loan is active if it is agreed ('同意') with no end date or a future end date,
    /// pending ('待批'), or '转他人'. Rows without one are ticked. Rows with one are unticked, disabled
    /// and given a tooltip.
    /// </summary>
    protected void GridView2_DataBound(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        List<string> mid = new List<string>();
        CheckBox chk_box = new CheckBox();
        for (int i = 0; i < this.GridView1.Rows.Count; i++)
        {
            chk_box = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
            if (chk_box.Checked)
            {
                mid.Add(chk_box.ValidationGroup);
            }
        }
        try
        {
            // Skipped when nothing in GridView1 is ticked, which is the case when the reset
            // buttons bind an empty GridView2.
            if (mid.Count != 0 && this.GridView2.Rows.Count != 0)
            {
                for (int i = 0; i < this.GridView2.Rows.Count; i++)
                {
                    
                    CheckBox chk = GridView2.Rows[i].FindControl("chk_selected_id") as CheckBox;
                    Label lab = GridView2.Rows[i].FindControl("Label2") as Label;    //文件id
                    string fileno = LDBcon.comClassRetStr("select fileno from vtfile where id=" + Convert.ToInt32(lab.Text.Trim()), "fileno").Trim();
                    // DateTime.Now is written into the SQL text in the server culture's date
                    // format.
                    string exist = LDBcon.GetIdentity("SELECT * FROM lentFile WHERE ((state = '同意' and (edate is null or edate > '" + DateTime.Now + "')) OR state = '待批' or state='转他人') AND lenderid='" + SqlText(loginid) + "' and  fileno = '" + SqlText(fileno) + "'");
                    // An empty result is taken to mean no active loan.
                    if (exist == "")
                    {
                        chk.Checked = true;
                    }
                    else
                    {
                        chk.Checked = false;
                        chk.Enabled = false;
                        chk.ToolTip = "已有借阅记录";
                        mid.Remove(lab.Text.Trim());
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Rechecks the session and the lend right before writing, then works only on the ticked rows
    /// of GridView2. Disabled rows were unticked in GridView2_DataBound, so they are never
    /// submitted.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        if (!CanLend())
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        List<string> mid = new List<string>();
        
        
           
            CheckBox chk_box = new CheckBox();
            for (int i = 0; i < this.GridView2.Rows.Count; i++)
            {
                chk_box = GridView2.Rows[i].FindControl("chk_selected_id") as CheckBox;
                if (chk_box.Checked)
                {
                    mid.Add(chk_box.ValidationGroup);
                }
            }
        

        List<string> successList = new List<string>();
        List<string> failList = new List<string>();
        List<string> notifyList = new List<string>();
        Label4.Text = "";
        string approver = "";
        if (mid.Count == 0)
        {
            Label4.Visible = true;
            Label4.Text = "提示：请选择要借阅的文件";
            return;
        }

        string fileno = "";
        string fname = "";
        int prints = chk_prints.Checked ? 1 : 0;
        int downloads = chk_downloads.Checked ? 1 : 0;
        for (int i = 0; i < mid.Count; i++)
        {
            approver = LDBcon.comClassRetStr("select lendApprover from vtfile where id=" + Convert.ToInt32(mid[i].Trim()), "lendApprover").Trim();


            // A file with no lendApprover cannot be routed, so it counts as a failure.
            if (approver == "")
            {
                failList.Add(mid[i]);
                continue;
            }
            fileno = LDBcon.comClassRetStr("select fileno from vtFile where id=" + Convert.ToInt32(mid[i].Trim()), "fileno").Trim();
            // A file that already has a loan record is skipped without being counted. So successes
            // plus failures can be fewer than the files ticked.
            if (document.checkExist_inLentfile(fileno, loginid))
            {
                continue;
            }
            fname = LDBcon.comClassRetStr("select fname from vtFile where id=" + Convert.ToInt32(mid[i].Trim()), "fname").Trim();
            string sqlInsert = @"insert into lentFile (fileno,fname,lenderId,approverId,state,returned,cdate,lendReason,prints,downloads) values ('{0}','{1}','{2}','{3}','{4}',{5},'{6}','{7}',{8},{9})";
            try
            {


                // Inserts a pending request with returned set to 0, the reason from TextBox1, and
                // the print and download flags. A failed insert counts as a failure.
                LDBcon.executeQry(string.Format(sqlInsert, new object[] { SqlText(fileno), SqlText(fname), SqlText(loginid), SqlText(approver), "待批", 0, DateTime.Now, SqlText(TextBox1.Text.Trim()), prints, downloads }));

                successList.Add(mid[i]);
            }
            catch
            {
                failList.Add(mid[i]);
            }
        }
        if (failList.Count == 0)
        {
            Label4.Text = "提示：" + successList.Count.ToString() + "份文件提交成功！";
            Label4.Visible = true;
        }
        else
        {
            Label4.Text = "提示： 成功提交:" + successList.Count.ToString() + " 份。未能提交:" + failList.Count.ToString() + " 份";
            Label4.Visible = true;
        }
        if (successList.Count != 0)
        {
            string approverLoginId = "";
            string approverId = "";
            string treeName = "";
            // Collects each distinct approver uid, plus one name string that lists every
            // successful file. For example, files A and B with approver u1 and file C with
            // approver u2 give notifyList [u1, u2], and both messages list "A,B,C,".
            for (int i = 0; i < successList.Count; i++)
            {
                approverLoginId = LDBcon.comClassRetStr("select lendApprover from vtfile where id=" + Convert.ToInt32(successList[i].Trim()), "lendApprover").Trim();
                treeName = treeName + LDBcon.comClassRetStr("select fname from vtfile where id=" + Convert.ToInt32(successList[i].Trim()), "fname").Trim() + ",";
                approverId = LDBcon.comClassRetStr("select uid from vtUser where loginid='" + SqlText(approverLoginId) + "'", "uid").Trim();
                if (!notifyList.Contains(approverId))
                {
                    notifyList.Add(approverId);
                }
            }
            // CheckBox3 sends an in-system message and CheckBox4 sends an email. Each approver's
            // uid is mapped back to a login id for the recipient.
            if (this.CheckBox3.Checked)
            {
                for (int j = 0; j < notifyList.Count; j++)
                {

                    email.sendSystemMsg(LDBcon.comClassRetStr("select loginid from vtUser where uid=" + notifyList[j].Trim(), "loginid"), loginid, "文件借阅申请审批通知", "您有新的文件借阅申请需要审批.文件:" + treeName + " 请尽快办理.", DateTime.Now, 1);
                }

            }
            if (this.CheckBox4.Checked)
            {
                for (int k = 0; k < notifyList.Count; k++)
                {
                    email.dealEmail("您有新的文件借阅申请需要审批.文件:" + treeName + " 请尽快办理.", LDBcon.comClassRetStr("select loginid from vtUser where uid=" + notifyList[k].Trim(), "loginid"), "文件借阅申请审批", Server.MapPath(LDBcon.xmlPath));
                }

            }
            successList.Clear();
            failList.Clear();
            // Cleared only after at least one success. Button3 stays disabled until button1_Click
            // runs again, so the same batch cannot be resubmitted.
            Button3.Enabled = false;
        }
    }

    /// <summary>
    /// Rebuilds the file list and clears the saved IN list.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {
        gridBind();
        Label3.Text = "";
    }

    /// <summary>
    /// Does the same reset as Button2_Click: it hides the confirmation panel and message, stores an
    /// empty list in ViewState["mid"], empties GridView2 and rebinds GridView1.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        Panel1.Visible = false;
        Label4.Text = "";
        Label4.Visible = false;
        List<string> mid = new List<string>();
        ViewState["mid"] = mid;
        GridView2.DataSource = null;
        GridView2.DataBind();
        gridBind();
    }

    /// <summary>
    /// The data source is set up in code, so each page change must call gridBind again. Ticks on
    /// the previous page are not kept.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        gridBind();
    }

    /// <summary>
    /// Cancels the confirmation step with the same reset as ImageButton1_Click.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        Label4.Visible = false;
        Label4.Text = "";
        Panel1.Visible = false;
        List<string> mid = new List<string>();
        ViewState["mid"] = mid;
        GridView2.DataSource = null;
        GridView2.DataBind();
        gridBind();
    }
    
}
