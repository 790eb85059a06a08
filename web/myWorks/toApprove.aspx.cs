/*
 * Lists the approval requests waiting for the logged-in leader and applies one decision to a
 * chosen set of them: agree, reject or forward to another approver. Page_Load checks the session
 * and calls grid1Bind to fill GridView1. The checkbox handlers keep a List<string> of request keys
 * in ViewState["mid"] and rebuild GridView2 through grid2Bind. Button1 opens the decision panel,
 * and Button2 passes the chosen decision to dealRead. dealRead walks GridView2's rows, updates
 * vtFile and toapproveFile for each one, sends notifications, then empties the selection and
 * rebinds both grids. Every handler casts ViewState["mid"] without a null check, so the empty list
 * created on first load must be in place before any of them runs.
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

using Maticsoft.DBUtility;
using System.Net.Mail;

public partial class myWorks_toApprove : System.Web.UI.Page
{
    /// <summary>
    /// The session check runs on every request, postbacks included. Only the first load sets the
    /// default checkbox and starts an empty selection.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            // The return stops the rest of the handler once the redirect is issued, so nothing
            // below runs without a login id.
            Response.Redirect("../relogin.aspx");
            return;
        }
        if (!IsPostBack)
        {
            CheckBox09.Checked = true;

            // Creating the empty list here lets every later handler read ViewState["mid"].Count
            // directly.
            List<string> mid = new List<string>();
            ViewState["mid"] = mid;
            grid1Bind();
        }
    }


    /// <summary>
    /// Selects requests whose leaderid is the current login and whose state is '待批', joined to
    /// vtFile on fileno, newest request id first. Binding GridView1 raises GridView1_DataBound,
    /// which restores the checkmarks of rows already in the selection. If the session has expired,
    /// the grid is left as it was.
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] != null)
        {
            string sql = "SELECT toapprovefile.id ,vtfile.id as fid,toapprovefile.fileno as fileno, fname, sector, people, fileState, version, vtFile.cdate,vtfile.loginid FROM vtFile,toapproveFile WHERE ((leaderid=@leaderid and toapproveFile.state='待批')   and (vtfile.fileno=toapproveFile.fileno) ) ORDER BY toapproveFile.id DESC";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sql;
            // Clearing first keeps a single @leaderid parameter when this method runs more than
            // once during the same page's life.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectParameters.Add("leaderid", Session["loginid"].ToString());
            GridView1.DataBind();
        }
    }


    /// <summary>
    /// Fills the picker grid with users who have approverYes=1 and state=1 and shows the picker
    /// panel. Any earlier "choose an approver" prompt in Label3 is hidden.
    /// </summary>
    protected void btn_select_Click(object sender, EventArgs e)
    {
        string sql;

        sql = "select uid,loginid, uname, dept,company from vtUser where approverYes=1 and state=1";
        SqlDataSource_uname.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource_uname.SelectCommand = sql;
        gridv_uname.DataBind();
        Label3.Visible = false;
        panel_select.Visible = true;
    }
    /// <summary>
    /// Closes the picker without changing TextBox5 or lbl_loginid.
    /// </summary>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        panel_select.Visible = false;
    }
    /// <summary>
    /// Copies the picked row's name into TextBox5 and its login id into lbl_loginid. Button2_Click
    /// checks that TextBox5 is not empty before forwarding, and dealRead uses lbl_loginid as the
    /// new leaderid. The panel closes even when SelectedIndex is -1.
    /// </summary>
    protected void gridv_uname_SelectedIndexChanged(object sender, EventArgs e)
    {
        int a = gridv_uname.SelectedIndex;
        if (a != -1)
        {
            Label lbname = new Label();

            lbname = (Label)gridv_uname.Rows[a].FindControl("lbl_name");
            TextBox5.Text = lbname.Text;

            lbname = (Label)gridv_uname.Rows[a].FindControl("_loginid");
            lbl_loginid.Text = lbname.Text;



        }
        panel_select.Visible = false;

    }
    /// <summary>
    /// Runs a one-parameter scalar query on its own connection, which the using blocks dispose.
    /// Convert.ToString turns both a missing row (null) and a DBNull value into "". That is why
    /// callers compare the result with "" to detect "not found". Because it opens a separate
    /// connection, it can be called while dealRead's connection holds a command.
    /// </summary>
    private static string retStr(string sql, string name, object value)
    {
        using (SqlConnection conn = LDBcon.getcon())
        using (SqlCommand cmd = new SqlCommand(sql, conn))
        {
            cmd.Parameters.AddWithValue(name, value);
            conn.Open();
            return System.Convert.ToString(cmd.ExecuteScalar());
        }
    }
    /// <summary>
    /// Looks up the vtfile id for the trimmed file number and hands it to commons._openDocpage. If
    /// no file matches, an empty id is passed.
    /// </summary>
    protected string getUrl(object fno)
    {
        string fid = retStr("select id from vtfile where fileno=@fileno", "@fileno", fno.ToString().Trim());
        return commons._openDocpage(fid);
    }
    /// <summary>
    /// Maps a login id to the user's name, or "" when no user has that login id.
    /// </summary>
    protected string getUname(object lgid)
    {
        string uname = retStr("select uname from vtuser where loginid=@loginid", "@loginid", lgid.ToString());
        return uname;
    }
    /// <summary>
    /// Reads the checker column of the file and converts that login value to a name through
    /// common.loginToName.
    /// </summary>
    protected string getChecker(object fno)
    {
        string ck = retStr("select checker from vtfile where (fileno=@fileno)", "@fileno", fno.ToString().Trim());
        return common.loginToName(ck);
    }
    /// <summary>
    /// Same lookup as getChecker, but for the approver column.
    /// </summary>
    protected string getApprover(object fno)
    {
        string ck = retStr("select approver from vtfile where (fileno=@fileno)", "@fileno", fno.ToString().Trim());
        return common.loginToName(ck);
    }
    /// <summary>
    /// Unlike getUrl, this uses the given id as the vtfile id directly, with no lookup by file
    /// number.
    /// </summary>
    protected string getFileid(object id)
    {
        return commons._openDocpage(id.ToString());
    }
    /// <summary>
    /// Resets the decision radios to the first option, then requires a non-empty selection before
    /// it shows Panel1. Button2 is re-enabled here because dealRead disables it after each run.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        RadioButton2.Checked = false;
        RadioButton1.Checked = true;
        List<string> mid = ViewState["mid"] as List<string>;
        if (mid.Count == 0)
        {
            Label2.Visible = true;
            Label2.Text = "提示：请选择要批准的文件！";
            return;
        }
        else
        {
            Label2.Text = "";
        }
        Button2.Enabled = true;
        Panel1.Visible = true;
    }
    /// <summary>
    /// Cancels the decision panel. It clears the opinion text, empties the selection and clears
    /// GridView2. Rebinding GridView1 also clears every row's checkmark, because
    /// GridView1_DataBound only checks rows whose key is in the now-empty list.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {

        RadioButton2.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        List<string> mid = new List<string>();
        ViewState["mid"] = mid;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// Select-all for the rows of GridView1's current page only; keys chosen on other pages stay in
    /// the list. Each row's checkbox is set in code, and the selection list is updated here in this
    /// same handler.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label2.Visible = false;
        int n = GridView1.Rows.Count;

        CheckBox b = sender as CheckBox;
        for (int i = 0; i < n; i++)
        {
            CheckBox c = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
            c.Checked = b.Checked;
        }



        List<string> mid = ViewState["mid"] as List<string>;
        if (b.Checked) //判断是否选中
        {
            // Rows are only added here, so when the page has rows the list ends up non-empty. That
            // guarantees the string built below has at least one trailing comma to trim.
            if (n != 0)
            {
                for (int i = 0; i < n; i++)
                {
                    Label fileno = GridView1.Rows[i].Cells[1].FindControl("Label1") as Label;

                    //添加选中项
                    if (!mid.Contains(fileno.Text))
                    {
                        mid.Add(fileno.Text);
                    }
                }
                // Joins the keys with a trailing comma and trims the last character. For example,
                // ["12","15"] becomes "12,15," and then "12,15", which grid2Bind splits again.
                string str = "";
                foreach (string s in mid)
                {
                    str += s + ",";
                }

                ViewState["mid"] = mid;
                grid2Bind(str.Substring(0, str.Length - 1));
            }
        }
        else
        {
            if (n != 0)
            {
                for (int i = 0; i < n; i++)
                {
                    Label fileno = GridView1.Rows[i].Cells[1].FindControl("Label1") as Label;

                    //删除取消选中项
                    if (mid.Contains(fileno.Text))
                    {
                        // Only the keys of this page's rows are removed, so selections made on
                        // other pages survive an "unselect all".
                        mid.Remove(fileno.Text);
                    }

                }

                // When the list becomes empty, GridView2 is cleared directly instead of calling
                // grid2Bind with an empty string.
                if (mid.Count != 0)
                {
                    string str = "";
                    foreach (string s in mid)
                    {
                        str += s + ",";
                    }

                    ViewState["mid"] = mid;
                    grid2Bind(str.Substring(0, str.Length - 1));
                }
                else
                {
                    GridView2.DataSource = null;
                    GridView2.DataBind();
                }

            }


        }
    }
    /// <summary>
    /// Handles one row's checkbox. The row's key is carried in the checkbox's ValidationGroup, and
    /// grid2Bind matches it against toapprovefile.id. Checking a key that is already selected
    /// changes nothing and does not rebind.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        Label2.Visible = false;
        List<string> mid = ViewState["mid"] as List<string>;
        CheckBox b = sender as CheckBox;
        if (b.Checked) //判断是否选中
        {
            //添加选中项
            if (!mid.Contains(b.ValidationGroup))
            {
                mid.Add(b.ValidationGroup);
                string str = "";
                foreach (string s in mid)
                {
                    str += s + ",";
                }

                ViewState["mid"] = mid;
                grid2Bind(str.Substring(0, str.Length - 1));
            }
        }
        else
        {
            //删除取消选中项
            if (mid.Contains(b.ValidationGroup))
            {
                // Unchecking always rebuilds GridView2, or clears it once nothing is left, even if
                // the key was not in the list.
                mid.Remove(b.ValidationGroup);
            }
            if (mid.Count != 0)
            {
                string str = "";
                foreach (string s in mid)
                {
                    str += s + ",";
                }

                ViewState["mid"] = mid;
                grid2Bind(str.Substring(0, str.Length - 1));
            }
            else
            {
                GridView2.DataSource = null;
                GridView2.DataBind();
            }
        }
    }
    /// <summary>
    /// Maps the radio buttons to the decision strings that dealRead branches on. Forwarding also
    /// needs an approver picked through gridv_uname. An empty selection only reveals Label2.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        List<string> mid = ViewState["mid"] as List<string>;
        if (mid.Count != 0)
        {
            if (RadioButton1.Checked == true)
            {
                dealRead("同意", "");
            }
            else if (RadioButton2.Checked == true)
            {
                dealRead("不同意", "");
            }
            else if (RadioButton3.Checked == true)
            {
                if (TextBox5.Text == "")
                {
                    Label3.Text = "提示：请选择批准人！";
                    Label3.Visible = true;
                    return;
                }
                else
                {
                    dealRead("转他人", "");
                }

            }

        }
        else
        {
            Label2.Visible = true;
        }
    }
    /// <summary>
    /// Applies the decision to every request listed in GridView2, one request at a time. It then
    /// reports the row count and resets the selection. On success it also rebinds GridView1 and
    /// clears GridView2.
    /// </summary>
    protected void dealRead(string result, string mid)
    {

        string leaderid = "";
        if (Session["loginid"] != null)
        {
            leaderid = Session["loginid"].ToString();
        }
        else
        {
            // With an expired session it alerts and returns before any database work. In that case
            // the selection list and Button2 stay as they were.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }

        // The acting leader's display name, used in the notification texts below.
        string uname = retStr("select uname from vtuser where loginid=@loginid", "@loginid", leaderid);

        string fileno = "";
        string fname = "";
        string treeid = "";
        string loginid = "";
        string checker = "";
        string approver = "";
        string filestate = "";
        string leaderIdn = "";
        string emailword = "";
        string sender = "";

        // Picks the vtFile.fileState that the decision leads to. For "agree", the asSentAfterEA
        // element of the XML file at LDBcon.xmlPath decides. The value "true" (trimmed, any case)
        // gives '已归档文件'. Anything else gives '待发送文件', which is the state that triggers the mail to
        // the sender further down.
        if (result == "同意")
        {
            if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "asSentAfterEA").Trim().ToLower() == "true")
            {
                filestate = "已归档文件";
            }
            else
            {
                filestate = "待发送文件";
            }
        }
        else if (result == "不同意")
        {
            filestate = "审批未通过";
        }
        else if (result == "转他人")
        {
            filestate = "待批准文件";
        }
        // One connection is shared by every command in the loop. Each statement takes effect on
        // its own, so an exception stops the loop with the earlier rows' changes already applied.
        SqlConnection con = LDBcon.getcon();
        SqlCommand comand = null;

        SqlDataReader sqldr = null;
        bool isok = false;
        bool bkbdyid = false;
        bool from_bit;
        string fromid = "";
        // This checkbox's state is only passed on to common.sendApproverMsgEmail as its last
        // argument.
        if (CheckBox10.Checked)
        {
            bkbdyid = true;
        }
        try
        {
            con.Open();
            string sbd;
            // Walks GridView2's rows, not the ViewState list. Each row's lbl_id holds a
            // toapprovefile id. Blank ids are skipped, and a non-numeric id makes Convert.ToInt32
            // throw into the catch below.
            for (int i = 0; i < GridView2.Rows.Count; i++)
            {
                Label idd = (Label)GridView2.Rows[i].FindControl("lbl_id");
                sbd = idd.Text.Trim();
                if (sbd != "")
                {
                    int toapproveId = Convert.ToInt32(sbd);
                    comand = new SqlCommand("select vtfile.fileno,fname ,treeid,people,loginid,sender,checker,approver,from_bit from vtFile,toapprovefile where  toapprovefile.id=@id and vtfile.fileno=toapprovefile.fileno", con);
                    comand.Parameters.AddWithValue("@id", toapproveId);

                    // The reader is closed on both branches before any further command runs on the
                    // same connection. A SqlConnection without multiple active result sets allows
                    // only one open reader at a time. A request with no matching file row is
                    // skipped.
                    sqldr = comand.ExecuteReader();
                    if (sqldr.Read())
                    {
                        fileno = System.Convert.ToString(sqldr["fileno"]).Trim();
                        fname = System.Convert.ToString(sqldr["fname"]).Trim();
                        treeid = System.Convert.ToString(sqldr["treeid"]).Trim();
                        loginid = System.Convert.ToString(sqldr["loginid"]).Trim();
                        checker = System.Convert.ToString(sqldr["checker"]).Trim();
                        approver = System.Convert.ToString(sqldr["approver"]).Trim();
                        sender = System.Convert.ToString(sqldr["sender"]).Trim();
                        // from_bit is set to 1 on requests created by the forward branch below,
                        // which also stores the original request id in from_id.
                        from_bit = System.Convert.ToBoolean(sqldr["from_bit"]);
                        sqldr.Close();
                    }
                    else
                    {
                        sqldr.Close();
                        continue;
                    }
                    if (result == "同意")
                    {
                        // The approver text of the file picks the flow: '>' marks an ordered
                        // chain, ';' marks parallel approvers, and anything else is treated as a
                        // single approver.
                        if (approver.Contains(">"))//串行审批
                        {
                            // In a chain, the current request is marked agreed first, and only
                            // then is the next login id in the chain looked up.
                            comand = new SqlCommand("update toapprovefile set state = '批准同意' , leaderword= @leaderword,udate='" + System.DateTime.Now + "' where id =@id", con);
                            comand.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                            comand.Parameters.AddWithValue("@id", toapproveId);
                            comand.ExecuteNonQuery();
                            string newleaderid = "";
                            // For a forwarded request, the chain position comes from the login id
                            // that common.findTrans_loginid returns for this request id. The
                            // current leader was picked from the user list and need not appear in
                            // the chain.
                            if (from_bit)
                            {
                                fromid = common.findTrans_loginid(sbd);
                                newleaderid = common.findNextLoginid(approver, fromid, '>');

                            }
                            else
                            {
                                newleaderid = common.findNextLoginid(approver, leaderid, '>');
                            }


                            // An empty next login id is treated as the end of the chain. The file
                            // gets its final state, and the sender is mailed only when that state
                            // is '待发送文件'.
                            if (newleaderid == "")//结束审批过程
                            {
                                comand = new SqlCommand("update vtFile set fileState=@filestate where fileno =@fileno", con);
                                comand.Parameters.AddWithValue("@filestate", filestate);
                                comand.Parameters.AddWithValue("@fileno", fileno);
                                comand.ExecuteNonQuery();
                                if (filestate == "待发送文件")
                                {
                                    // 发送审批人邮件
                                    emailword = string.Format("文件：{0} 已经批准通过，请尽快发送。", fname);
                                    common.sendApproverMsgEmail(emailword, "文件审核通知", sender, leaderid, Server.MapPath(LDBcon.xmlPath),bkbdyid);
                                }
                            }
                            else//发给下一个领导审批
                            {
                                // Otherwise a new '待批' request is inserted for the next leader.
                                // That request then appears in the next leader's grid1Bind query,
                                // and the next leader is notified.
                                comand = new SqlCommand("insert into toapproveFile ( fileno, leaderid, state, cdate) values (@fileno,@leaderid,'待批','" + System.DateTime.Now + "')", con);
                                comand.Parameters.AddWithValue("@fileno", fileno);
                                comand.Parameters.AddWithValue("@leaderid", newleaderid);
                                comand.ExecuteNonQuery();
                                emailword = string.Format("文件：{0} 请你批准，望尽快办理。", fname);
                                common.sendApproverMsgEmail(emailword, "文件批准通知", newleaderid, leaderid, Server.MapPath(LDBcon.xmlPath), bkbdyid);
                            }
                            // In every "agree" branch, the file's author (vtfile.loginid) gets a
                            // system message. The fileadministrator of the file's tree gets one
                            // too, unless that value is empty or is the author.
                            emailword = string.Format("文件：{0} 已经:{1}批准通过。领导意见：{2}", fname, uname, TextBox3.Text.Trim());
                            if (loginid != "")//发给编制人
                            {
                                email.sendSystemMsg(loginid, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                            }
                            leaderIdn = retStr("select fileadministrator from vttree where treeid=@treeid", "@treeid", treeid);
                            if (leaderIdn != loginid && leaderIdn != "")//发文件管理员
                            {
                                email.sendSystemMsg(leaderIdn, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                            }
                        }
                        else if (approver.Contains(";"))//并行审批
                        {
                            // The pending count is read before this request is marked agreed, so
                            // it still includes the current request. For example, with three
                            // parallel approvers of whom two have already agreed, the count is 1.
                            // The file state is then set; with a count of 2, only this request row
                            // changes.
                            int count_uncompleted = System.Convert.ToInt32(retStr("select count(id) as countid from toapprovefile where fileno=@fileno and state='待批' ", "@fileno", fileno));
                            if (count_uncompleted <= 1)//最后一个完成批准
                            {
                                comand = new SqlCommand("update vtFile set fileState=@filestate where fileno =@fileno", con);
                                comand.Parameters.AddWithValue("@filestate", filestate);
                                comand.Parameters.AddWithValue("@fileno", fileno);
                                comand.ExecuteNonQuery();
                                if (filestate == "待发送文件")
                                {
                                    // 发送审批人邮件
                                    emailword = string.Format("文件：{0}已经批准通过，请尽快发送.", fname);
                                    common.sendApproverMsgEmail(emailword, "文件批准通知", sender, leaderid, Server.MapPath(LDBcon.xmlPath), bkbdyid);
                                }
                            }

                            // This update has to come after the count above. If it ran first, the
                            // current request would no longer be counted as pending.
                            comand = new SqlCommand("update toapprovefile set state = '批准同意' , leaderword= @leaderword,udate='" + System.DateTime.Now + "' where id =@id", con);
                            comand.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                            comand.Parameters.AddWithValue("@id", toapproveId);
                            comand.ExecuteNonQuery();
                            emailword = string.Format("文件：{0}已经:{1}批准通过。领导意见：{2}", fname, uname, TextBox3.Text.Trim());
                            if (loginid != "") //发给编制人
                            {
                                email.sendSystemMsg(loginid, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                            }
                            leaderIdn = retStr("select fileadministrator from vttree where treeid=@treeid", "@treeid", treeid);
                            if (leaderIdn != loginid && leaderIdn != "")  //发文件管理员
                            {
                                email.sendSystemMsg(leaderIdn, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                            }
                        }
                        else//单个领导批准
                        {
                            // A single approver finishes the file at once: the file state and the
                            // request row are both updated, and then the same notifications are
                            // sent.
                            comand = new SqlCommand("update vtFile set fileState=@filestate where fileno =@fileno", con);
                            comand.Parameters.AddWithValue("@filestate", filestate);
                            comand.Parameters.AddWithValue("@fileno", fileno);
                            comand.ExecuteNonQuery();

                            comand = new SqlCommand("update toapprovefile set state = '批准同意' , leaderword= @leaderword,udate='" + System.DateTime.Now + "' where id =@id", con);
                            comand.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                            comand.Parameters.AddWithValue("@id", toapproveId);
                            comand.ExecuteNonQuery();

                            if (filestate == "待发送文件")
                            {
                                //发送审批人邮件
                                emailword = string.Format("文件：{0}已经批准通过，请尽快发送.", fname);
                                common.sendApproverMsgEmail(emailword, "文件批准通知", sender, leaderid, Server.MapPath(LDBcon.xmlPath), bkbdyid);
                            }
                            emailword = string.Format("文件：{0}已经:{1}批准通过。领导意见：{2}", fname, uname, TextBox3.Text.Trim());
                            if (loginid != "")//发给编制人
                            {
                                email.sendSystemMsg(loginid, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                            }
                            leaderIdn = retStr("select fileadministrator from vttree where treeid=@treeid", "@treeid", treeid);
                            if (leaderIdn != loginid && leaderIdn != "") //发文件管理员
                            {
                                email.sendSystemMsg(leaderIdn, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                            }
                        }

                    }
                    else if (result == "不同意")
                    {
                        // A rejection sets the file to '审批未通过' and marks this request '批准退回'.
                        comand = new SqlCommand("update vtFile set fileState=@filestate where fileno =@fileno", con);
                        comand.Parameters.AddWithValue("@filestate", filestate);
                        comand.Parameters.AddWithValue("@fileno", fileno);
                        comand.ExecuteNonQuery();
                        comand = new SqlCommand("update toapprovefile set state='批准退回' , leaderword=@leaderword,udate='" + System.DateTime.Now + "' where id=@id", con);
                        comand.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                        comand.Parameters.AddWithValue("@id", toapproveId);
                        comand.ExecuteNonQuery();
                        // This runs after the update above, which has already taken the current
                        // request out of the '待批' state. Only the other pending requests for the
                        // same file are set to '中止', ending their parallel or chained approval.
                        comand = new SqlCommand("update toapprovefile set state='中止',udate='" + System.DateTime.Now + "' where fileno=@fileno and ( state='待批')", con); //中止未审批人的流程
                        comand.Parameters.AddWithValue("@fileno", fileno);
                        comand.ExecuteNonQuery();
                        emailword = string.Format("文件：{0}已经:{1}批准,结果未通过。批准意见：{2}", fname, uname, TextBox3.Text.Trim());
                        if (loginid != "") //发给编制人
                        {
                            email.sendSystemMsg(loginid, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                        }
                        leaderIdn = retStr("select fileadministrator from vttree where treeid=@treeid", "@treeid", treeid);
                        if (leaderIdn != loginid && leaderIdn != "") //发文件管理员
                        {
                            email.sendSystemMsg(leaderIdn, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                        }
                    }
                    else if (result == "转他人")
                    {
                        // Forwarding marks this request '批准转他人' and creates a pending request for
                        // the picked user. That new row has from_bit=1 and from_id pointing back
                        // here, and the chain logic above reads it on the next approval.
                        comand = new SqlCommand("update toapprovefile set state='批准转他人' ,leaderword=@leaderword, udate='" + System.DateTime.Now + "' where id=@id", con);
                        comand.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                        comand.Parameters.AddWithValue("@id", toapproveId);
                        comand.ExecuteNonQuery();
                        comand = new SqlCommand("insert into toapproveFile ( fileno, leaderid, state, cdate,from_bit,from_id) values (@fileno,@leaderid,'待批','" + System.DateTime.Now + "',1,@fromid)", con);
                        comand.Parameters.AddWithValue("@fileno", fileno);
                        comand.Parameters.AddWithValue("@leaderid", lbl_loginid.Text.Trim());
                        comand.Parameters.AddWithValue("@fromid", toapproveId);
                        comand.ExecuteNonQuery();
                        emailword = string.Format("文件：{0}已经转给:{1}批准。意见：{2}", fname, TextBox5.Text.Trim(), TextBox3.Text.Trim());
                        if (loginid != "")//发给编制人
                        {
                            email.sendSystemMsg(loginid, leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                        }
                        emailword = string.Format("文件：{0}已经由:{1} 转给您批准。意见：{2}", fname, uname, TextBox3.Text.Trim());
                        // Besides the author, the new approver is notified. The text includes the
                        // acting leader's name and opinion.
                        email.sendSystemMsg(lbl_loginid.Text.Trim(), leaderid, "文件批准通知", emailword, System.DateTime.Now, 0);
                    }

                }
            }
            // The success message reports GridView2's row count, which includes any rows skipped
            // in the loop above.
            if (result == "同意")
            {
                Label3.Text = "提示：" + GridView2.Rows.Count.ToString() + "份文件批准成功！";
                Label3.Visible = true;
            }
            else if (result == "不同意")
            {
                Label3.Text = "提示：" + GridView2.Rows.Count.ToString() + "份文件批准退回！";
                Label3.Visible = true;
            }
            else if (result == "转他人")
            {
                Label3.Text = "提示：" + GridView2.Rows.Count.ToString() + "份文件批准转他人！";
                Label3.Visible = true;
            }
            isok = true;

            // Reloads the frame named homeLeft in the parent window with left.aspx?a=1.
            string js = "<script>window.parent['homeLeft'].location='left.aspx?a=1'</script>";

            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", js, false);


        }
        catch (Exception)
        {
            // Any exception in the loop ends up here. The rows already processed keep their
            // changes, and the grids are not rebound.
            Label3.Text = "提示：审批出错！";
            Label3.Visible = true;
            isok = false;
        }
        finally
        {
            con.Close();
        }
        // Whether or not the run succeeded, Button2 is disabled and the selection list is emptied.
        // Button1 must be used again before the next decision.
        Button2.Enabled = false;
        List<string> mid1 = new List<string>();
        ViewState["mid"] = mid1;

        if (isok)
        {
            this.grid1Bind();
            GridView2.DataSource = null;
            GridView2.DataBind();
        }
    }
    protected void grid2Bind(string mid)
    {
        SqlConnection conn = LDBcon.getcon();
        SqlCommand sqlcmd = conn.CreateCommand();
        string[] ids = mid.Split(',');
        List<string> names = new List<string>();
        for (int i = 0; i < ids.Length; i++)
        {
            string name = "@id" + i;
            names.Add(name);
            sqlcmd.Parameters.AddWithValue(name, ids[i]);
        }
        sqlcmd.CommandText = string.Format("select toapprovefile.id as id, vtfile.fileno as fileno,fname, people, vtfile.cdate as cdate,version, filestate from vtfile, toapprovefile where toapprovefile.id in ({0}) and (vtfile.fileno=toapprovefile.fileno)", string.Join(",", names.ToArray()));
        try
        {
            conn.Open();

            SqlDataReader sqlreader = sqlcmd.ExecuteReader();
            GridView2.DataSource = sqlreader;
            GridView2.DataBind();
            sqlreader.Close();
        }
        catch
        {

        }
        finally
        {
            conn.Close();
        }

    }
    /// <summary>
    /// Does the same reset as ImageButton1_Click: the opinion text, the selection list and
    /// GridView2 are cleared, and GridView1 is rebound without checkmarks.
    /// </summary>
    protected void Button3_Click1(object sender, EventArgs e)
    {
        RadioButton2.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        List<string> mid = new List<string>();
        ViewState["mid"] = mid;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// After each bind, every row's two link buttons get a client-side call to sx. The call passes
    /// the URL-encoded ValidationGroup with 1 or 2. Rows whose key is already in the selection are
    /// then checked again.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        int m = GridView1.Rows.Count;
        for (int i = 0; i < m; i++)
        {
            LinkButton linkb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
            linkb.OnClientClick = "sx(" + HttpUtility.UrlEncode(linkb.ValidationGroup.ToString().Trim()) + ",1)";
             linkb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords2");
             linkb.OnClientClick = "sx(" + HttpUtility.UrlEncode(linkb.ValidationGroup.ToString().Trim()) + ",2)";
        }
        if (ViewState["mid"] != null)
        {
            List<string> mid = ViewState["mid"] as List<string>;
            if (mid.Count != 0 && m != 0)
            {
                // Restores checkmarks across paging and rebinding. For example, if the list holds
                // "15" and the new page contains the row whose Label1 shows 15, that row's
                // CheckBox3 is checked.
                for (int i = 0; i < m; i++)
                {
                    Label fileno = GridView1.Rows[i].Cells[1].FindControl("Label1") as Label;
                    if (mid.Contains(fileno.Text))
                    {
                        CheckBox b = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
                        b.Checked = true;
                    }

                }
            }
        }
    }
    /// <summary>
    /// The data source is set up in code and not from markup, so each page change has to rebind
    /// through grid1Bind.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
}
