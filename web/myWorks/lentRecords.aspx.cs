/*
 * Lists lent-file requests that are waiting for the signed-in user's approval, lets the user tick
 * several across grid pages, and applies one decision to all of them: approve, reject or hand over
 * to another approver. The ticked lentFile ids are kept as a List<string> in ViewState["fid"].
 * Each row checkbox carries its id in ValidationGroup, GridView1_DataBound re-ticks those rows
 * after every rebind, and grid2Bind lists the ticked rows in GridView2. Button1 opens the decision
 * panel, and the approver picker fills lbl_loginid for a hand-over. Button2_Click validates the
 * input, writes each decision, notifies the people involved, then clears the selection and
 * rebinds.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class myWorks_lentRecords : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect ends the response by default, so the ViewState setup below is only
        // reached with a live session.
        if (Session["loginID"] == null)
        {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            Response.Redirect("../relogin.aspx");
        }
        if (!IsPostBack)
        {            
            // The empty list is created only on the first request; postbacks reuse the list
            // restored from ViewState, so ticks survive paging.
            List<string> mlist = new List<string>();            
            ViewState["loginid"] = Session["loginID"].ToString();            
            ViewState["fid"] = mlist;            
            grid1Bind();
        }
    }
    protected void grid1Bind()
    {
        // Joins each pending request to vtfile on fileno to get the file version, keeps only rows
        // whose approver is the current user, and orders newest id first.
        string sqlstr = "SELECT lentfile.id, lentfile.lenderId,lentfile.fileno,lentfile.fname,lentfile.cdate,lentfile.edate,lentfile.lendReason,lentfile.prints, lentfile.downloads,vtfile.version FROM lentFile,vtfile where  lentfile.approverId='" + Convert.ToString(Session["LoginID"]) + "' and (lentfile.state='待批') and (vtfile.fileno=lentfile.fileno) order by lentfile.id desc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        GridView1.DataBind();
    }
    protected string getUrl(object fno)
    {
        // Resolves the vtfile id from the file number and hands it to commons._openDocpage, which
        // builds the returned string.
        string temp_fid = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
        return commons._openDocpage(temp_fid);
    }
    protected string getFileid(object id)
    {
        // Does the same as getUrl but starts from a lentFile id, joining on fileno to reach the
        // vtfile id.
        string temp_fid = LDBcon.comClassRetStr("select vtfile.id as id from vtfile,lentFile where lentFile.id=" + id.ToString().Trim() + " and lentFile.fileno=vtfile.fileno", "id");
        return commons._openDocpage(temp_fid);
    }
    protected string getfid(object fno)
    {
        return LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString() + "'", "id");
    }
    protected string GetName(object o)
    {
        string temp = o.ToString().Trim();
        // Looks up the user's display name by login id for display in the grid.
        return LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + temp + "'", "Uname");
    }
    //是否允许打印
    protected string GetLendRight(object o)
    {
        string temp = o.ToString().Trim();
        // Returns the "yes" text only when LDBcon.checkexit reports true for this row with
        // prints=1; the download check below works the same way on downloads.
        if (LDBcon.checkexit("select id from lentfile where id=" + temp + " and prints=1"))
            return "有";
        else
            return "无";
    }
    //是否允许下载
    protected string GetDownRight(object o)
    {
        string temp = o.ToString().Trim();
        if (LDBcon.checkexit("select id from lentfile where id=" + temp + " and downloads=1"))
            return "有";
        else
            return "无";
    }
    protected string Getsub(object o)
    {
        // Convert.ToString turns a null cell into an empty string, so null input returns "".
        string temp = Convert.ToString(o);
        // A 45-character reason, for example, becomes its first 30 characters plus "...", which is
        // 33 characters.
        if (temp.Length > 30)
        {
            temp = temp.Substring(0, 30) + "...";
        }
        return temp;
    }

    //全选
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        Label1.Text = "";
        // Adds or removes only the rows on the current grid page; ids ticked on other pages stay
        // in the list.
        List<string> mlist = ViewState["fid"] as List<string>;
        CheckBox cb = sender as CheckBox;
        if (cb.Checked)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox mcheckBox = GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                mcheckBox.Checked = true;                
                if (!mlist.Contains(mcheckBox.ValidationGroup))
                {
                    mlist.Add(mcheckBox.ValidationGroup);
                }
            }
            
            // Joins the ids with commas, for example ids 5 and 9 give "5,9,", and the Substring
            // below drops the trailing comma to give "5,9" for the IN clause.
            string ttid = "";
            foreach (string q in mlist)
            {
                ttid += q +",";
            }
            ViewState["fid"] = ttid;
            grid2Bind(ttid.Substring(0, ttid.Length - 1));                
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox mcheckBox = GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                mcheckBox.Checked = false;
                if (mlist.Contains(mcheckBox.ValidationGroup))
                {
                    mlist.Remove(mcheckBox.ValidationGroup);
                }
            }
            GridView2.DataSource = null;
            GridView2.DataBind();
        }
        // The list is stored back last, so ViewState["fid"] holds a List<string> for the handlers
        // that read it with "as List<string>".
        ViewState["fid"] = mlist; 
    }
    //选择需要审批的文件
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label1.Text = "";
        List<string> view = ViewState["fid"] as List<string>;
        CheckBox mcheckBox = sender as CheckBox;
        if (mcheckBox.Checked)
        {
            // The duplicate check keeps each id once, so the IN list and the count reported after
            // approval match the distinct ticked rows.
            if (!view.Contains(mcheckBox.ValidationGroup))
            {
                view.Add(mcheckBox.ValidationGroup);
                string im = "";
                foreach (string tt in view)
                {
                    im += tt + ",";
                }
                grid2Bind(im.Substring(0, im.Length - 1));
            }
        }
        else
        {
            if (view.Contains(mcheckBox.ValidationGroup))
            {
                view.Remove(mcheckBox.ValidationGroup);
            }
            // An empty list would make the comma-trimming Substring call fail with length -1, so
            // the preview grid is cleared instead.
            if (view.Count != 0)
            {
                string im = "";
                foreach (string tt in view)
                {
                    im += tt + ",";
                }
                grid2Bind(im.Substring(0, im.Length - 1));
            }
            else
            {
                GridView2.DataSource = null;
                GridView2.DataBind();
            }
        }
        ViewState["fid"] = view;
    }
    //再次选择已经经过的文件记忆
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        // Runs after every GridView1 bind, including page changes, and re-ticks the rows whose id
        // is already in the selection.
        List<string> view = ViewState["fid"] as List<string>;
        if (view.Count != 0 && GridView1.Rows.Count != 0)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox mcheckBox = GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                if (view.Contains(mcheckBox.ValidationGroup))
                {
                    mcheckBox.Checked = true;
                }
            }
        }
    }
    //同意，拒绝，转交他人点击开启messageBox
    protected void Button1_Click(object sender, EventArgs e)
    {
        TextBox5.Text = "";
        lbl_loginid.Text = "";
        Label1.Text = "";
        List<string> mlist = ViewState["fid"] as List<string>;
        // The decision panel opens only when at least one request is ticked.
        if (mlist.Count == 0)
        {
            Label1.Text = "提示：请选择要审批的文件！";
            return;
        }
        Label1.Text = "";
        Panel1.Visible = true;
        // Each opening resets the choice to approve and re-enables the submit button, which a
        // successful submission disables.
        RadioButton3.Checked = false;
        RadioButton2.Checked = false;
        RadioButton1.Checked = true;

        Button2.Enabled = true;
    }
    //messageBox关闭操作
    protected void Button3_Click(object sender, EventArgs e)
    {
        Panel1.Visible = false;
        TextBox3.Text = "";
        // Closing this way clears the selection and reloads the pending list, but it leaves
        // GridView2 as it was.
        List<string> mlist = ViewState["fid"] as List<string>;
        mlist.Clear();
        ViewState["fid"] = mlist;
        grid1Bind();
    }
    //messagebox为大的情况下显示的操作
    protected void Button2_Click(object sender, EventArgs e)
    {
        string loginid = "";
        string edate = "";
        #region 初始化
        // Checks run in this order: session, selection, expiry date present, expiry in the future,
        // and a chosen approver for a hand-over. The first failure writes a hint and stops before
        // any database write.
        if (Session["loginid"] != null)
            loginid = Session["loginid"].ToString();
        else
        {
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }
        List<string> mlist = ViewState["fid"] as List<string>;
        if (mlist.Count == 0)
        {
            Label3.Visible = true;
            Label3.Text = "提示：请选择要审批的文件！";
            return;
        }
        if (Checkbox1.Checked && txtD1.Value.Trim() == "")
        {
            Label3.Visible = true;
            Label3.Text = "提示：请选择到期时间！";
            return;
        }
       
        if (Checkbox1.Checked && txtD1.Value.Trim() != "")
        {
            // The expiry is the date text plus the hour, minute and second drop-downs joined as
            // "date h:m:s"; it must not be earlier than the server's current time.
            if (Convert.ToDateTime(txtD1.Value.Trim() + " " + dropd_h.Text + ":" + dropd_m.Text + ":" + dropd_s.Text) < DateTime.Now)
            {
                Label3.Text = "提示：到期时间选择有误，请重新选择！";
                return;
            }
        }
        // edate is built even when no expiry is requested, but the SQL only references @edate when
        // Checkbox1 is checked.
        edate = txtD1.Value.Trim() + " " + dropd_h.Text + ":" + dropd_m.Text + ":" + dropd_s.Text;
        string state = "";
        if (RadioButton1.Checked)
            state = "同意";
        else if (RadioButton2.Checked)
            state = "不同意";
        else if (RadioButton3.Checked)
        {
            state = "转他人";
            // lbl_loginid is filled only by gridv_uname_SelectedIndexChanged, so a hand-over needs
            // the approver picker to have been used.
            if (lbl_loginid.Text.Trim() == "")
            {
                Label3.Visible = true;
                Label3.Text = "提示：请选择批准人！";
                return;
            }
        }
        string lenderLoginid = "";
        string fname = "";
        string result = "";
        string sql = "";
        #endregion
        #region sqlconnection
        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlCommand cmd = null;
        SqlDataReader reader = null;
        // ref_flag becomes true only when every selected id has been processed without an
        // exception; it gates the refresh and reset at the end.
        bool ref_flag = false;
        string upflno = "";
        try
        {
            // No transaction wraps the loop, so rows handled before an exception keep their new
            // state.
            foreach (string id in mlist)
            {
                cmd = new SqlCommand("select lenderId,fname,fileno from lentFile where id=" + id + "", con);
                reader = cmd.ExecuteReader();
                // If several rows matched, the last one read would supply the lender, file name
                // and file number.
                while (reader.Read())
                {
                    lenderLoginid = Convert.ToString(reader[0]).Trim();
                    fname = Convert.ToString(reader[1]).Trim();
                    upflno = Convert.ToString(reader["fileno"]).Trim();
                }
                // The reader is closed before the next command runs on the same connection, which
                // allows only one open reader at a time.
                reader.Close();
                // The message reads "file name, result: decision." and has the approver's opinion
                // appended when one was typed.
                result = "文件:" + fname + "审批结果为:" + state + ".";
                if (TextBox3.Text.Trim() != "")
                {
                    result += "审批意见:" + TextBox3.Text.Trim();
                }
                #region "同意"
                if (RadioButton1.Checked)
                {
                    if (Checkbox1.Checked)
                    {
                        // The expiry column is written only when an expiry was requested; adate
                        // always records the approval time as server time text.
                        sql = "update lentFile set state='同意',adate=@adate,edate=@edate,leaderReason=@reason where id=" + id;
                    }
                    else
                    {
                        sql = "update lentFile set state='同意',adate=@adate,leaderReason=@reason where id=" + id;
                    }

                    cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@adate", System.DateTime.Now.ToString());
                    cmd.Parameters.AddWithValue("@edate", edate);
                    cmd.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    cmd.ExecuteNonQuery();
                    // Notifies the lender through the system message channel with a final argument
                    // of 0; the hand-over branch passes 1.
                    email.sendSystemMsg(lenderLoginid, loginid, "文件借阅审批通知", result.Trim(), DateTime.Now, 0);
                }
                #endregion
                #region "不同意"
                else if (RadioButton2.Checked)
                {
                    if (Checkbox1.Checked)
                        sql = "update lentFile set state='不同意',adate=@adate,edate=@edate,leaderReason=@reason where id=" + id;
                    else
                    {
                        sql = "update lentFile set state='不同意',adate=@adate,leaderReason=@reason where id=" + id;
                    }
                    cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@adate", System.DateTime.Now.ToString());
                    cmd.Parameters.AddWithValue("@edate", edate);
                    cmd.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    cmd.ExecuteNonQuery();
                    email.sendSystemMsg(lenderLoginid, loginid, "文件借阅申请批准通知", result.Trim(), DateTime.Now, 0);
                }
                #endregion
                #region "转他人"
                else if (RadioButton3.Checked)
                {
                    // The hand-over first marks the original row with the transfer state, then
                    // copies the request below.
                    sql = string.Format("update lentfile set state=@state,leaderReason=@reason,adate=@adate where id={0}", id);
                    cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@state", state);
                    cmd.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    cmd.Parameters.AddWithValue("@adate", DateTime.Now.ToString());
                    cmd.ExecuteNonQuery();
                    string lendId = LDBcon.comClassRetStr("select lenderid from lentfile where id=" + id, "lenderid");
                    // The print and download flags are copied from the original row so the new
                    // approver sees the same requested rights.
                    int prints = LDBcon.comClassRetInt("select prints from lentfile where id=" + id, "prints");
                    int downloads = LDBcon.comClassRetInt("select downloads from lentfile where id=" + id, "downloads");

                    // The copy is a new pending row for the chosen approver; from_bit=1 and
                    // from_id link it to the original request id.
                    string sql1 = "insert into lentfile (fileno, fname, lenderid,approverid,state,cdate, downloads,prints,from_bit,from_id) values (@fileno,@fname,@lenderid,@approverid,'待批',@cdate," + downloads + "," + prints + ",1," + id + ")";
                    cmd = new SqlCommand(sql1, con);
                    cmd.Parameters.AddWithValue("@fileno", upflno);
                    cmd.Parameters.AddWithValue("@fname", fname);
                    cmd.Parameters.AddWithValue("@lenderid", lendId);
                    cmd.Parameters.AddWithValue("@approverid", lbl_loginid.Text.Trim());
                    cmd.Parameters.AddWithValue("@cdate", DateTime.Now.ToString());
                    cmd.ExecuteNonQuery();
                    email.sendSystemMsg(lbl_loginid.Text.Trim(), loginid, "文件借阅申请批准通知", "文件：" + fname + " 借阅申请已经转交给您批准。请尽快办理! 留言内容：" + TextBox3.Text.Trim(), DateTime.Now, 1);
                    // An external email is sent only when CheckBox10 is ticked, in addition to the
                    // system message.
                    if (CheckBox10.Checked)
                    {
                        dealEmail("文件：" + fname + " 借阅申请已经转交给您批准。请尽快办理! 留言内容：" + TextBox3.Text.Trim(), lbl_loginid.Text.Trim());
                    }
                }
                #endregion
            }
            // Success is reported with the number of distinct selected ids.
            Label3.Text = "提示：" + mlist.Count + "份文件，批准成功！";
            Label3.Visible = true;
            ref_flag = true;
        }
        catch (Exception ex)
        {
            // Shows the exception text in a browser alert; ref_flag stays false, so the selection
            // is kept.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('" + ex.Message + "');</script>", false);
        }
        finally
        {
            // Runs on success and failure alike, releasing the reader and the connection opened
            // above.
            if (reader != null) reader.Close();
            if (con != null) con.Close();
        }
        #endregion
        //刷新父窗体中内容
        if (ref_flag)
        {
            // Reloads the 'homeLeft' frame of the parent window with left.aspx?a=1, then clears
            // the selection and rebinds the pending list without the decided rows.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>window.parent['homeLeft'].location='left.aspx?a=1'</script>", false);
            TextBox3.Text = "";
            mlist.Clear();
            ViewState["fid"] = mlist;
            grid1Bind();
            // The submit button stays disabled until Button1 re-enables it for a new round.
            Button2.Enabled = false;
        }
    }
    /// <summary>
    /// 发送邮件
    /// </summary>
    /// <param name="result"></param>
    /// <param name="loginid"></param>
    protected void dealEmail(string result, string loginid)
    {
        try
        {
            // Sender address, password and SMTP server are read from the XML file at
            // LDBcon.xmlPath; mail is sent only when all are non-empty and the sender address
            // contains "@".
            string mailAddr = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techEmail");
            string mailpass = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techPass");
            string smtpServer = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "smtp");
            // The recipient address comes from emailAddr by login id, and mail is skipped when it
            // is empty or has no "@".
            if (mailAddr.Trim() != "" && mailAddr.Contains("@") && mailpass != "" && smtpServer != "")
            { string mailaddr1 = LDBcon.comClassRetStr("select email from emailAddr where loginid='" + loginid + "'", "email"); if (mailaddr1 != "" && mailaddr1.Contains("@")) { string fullname = "示例图文档管理系统邮件"; email.sendEmail(mailAddr, fullname, mailAddr, mailpass, mailaddr1, "文件借阅审批通知", result, smtpServer); } }
        }
        catch { }

    }

    //messageBox关闭操作
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // Closes the panel with a full reset: approve preselected, opinion, selection and
        // GridView2 cleared, and the pending list reloaded.
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        List<string> mlist = ViewState["fid"] as List<string>;
        mlist.Clear();
        ViewState["fid"] = mlist;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// 绑定批准文件
    /// </summary>
    /// <param name="mid"></param>
    protected void grid2Bind(string mid)
    {
        try
        {
            SqlConnection conn = LDBcon.getcon();
            SqlCommand com = conn.CreateCommand();
            // mid must be a non-empty comma-separated id list, as built by the checkbox handlers.
            com.CommandText = string.Format("select * from lentFile where id in ({0})", mid);
            conn.Open();
            // The reader is bound directly; on any exception the empty catch leaves GridView2
            // showing its previous content.
            SqlDataReader dr = com.ExecuteReader();
            GridView2.DataSource = dr;
            GridView2.DataBind();
            dr.Close();
            conn.Close();
        }
        catch
        {
        }
    }

    #region 选择审批人
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        // Rebinding fires GridView1_DataBound, which restores the ticks for rows on the new page.
        grid1Bind();
    }
    /// <summary>
    /// 点击选择审批人button初始化messagebox
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btn_select_Click(object sender, EventArgs e)
    {
        //bind
        string sqlstr = "select uid,loginid, uname, dept,company from vtUser where approverYes=1 and state=1";
        // Only users flagged as approvers and with state=1 are offered as hand-over targets.
        SqlDataSource_uname.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource_uname.SelectCommand = sqlstr;
        gridv_uname.DataBind();
        // Hides the hint label so it does not show above the picker.
        Label3.Visible = false;
        panel_select.Visible = true;
    }
    //messageBox关闭操作
    protected void Button3_Click1(object sender, EventArgs e)
    {
        // Does the same full reset as ImageButton1_Click.
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        List<string> mlist = ViewState["fid"] as List<string>;
        mlist.Clear();
        ViewState["fid"] = mlist;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// 选择审批人
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridv_uname_SelectedIndexChanged(object sender, EventArgs e)
    {
        int a = gridv_uname.SelectedIndex;
        // SelectedIndex is -1 when no row is selected; the picker is then closed without changing
        // the chosen approver.
        if (a != -1)
        {
            Label temp = new Label();
            temp = (Label)gridv_uname.Rows[a].FindControl("lbl_name");
            TextBox5.Text = temp.Text;
            temp = (Label)gridv_uname.Rows[a].FindControl("_loginid");
            // The login id stored here becomes approverid of the handed-over request and the
            // recipient of its notifications.
            lbl_loginid.Text = temp.Text;

        }
        panel_select.Visible = false;
    }
    /// <summary>
    /// messagebox为小的情况下显示的按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        // Closes the picker without selecting an approver; any earlier choice in lbl_loginid is
        // kept.
        panel_select.Visible = false;
    }
    #endregion
}
