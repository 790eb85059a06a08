/*
 * Handles a page that creates one document record: it checks the session and the user's add right
 * for the category in the `treeid` query value, fills the form from that category's row, the user
 * tables and the config file, then stores the uploaded file on Button3. Page_Load runs loadData
 * once per visit, while the click and change handlers work on the controls' postback state.
 * Button3_Click checks the input, then saves the file in the database, a server folder or an FTP
 * path. It builds the vtFile row through writeTable and insertfiles inside one Serializable
 * transaction and afterwards sends notices and writes per-user exclusions. The nvarchar and date
 * fields carry custom field captions that loadData reads and the form shows. A pop-up picker
 * (DataList2, txb_selectedUsers) collects login lists joined by '>' or ';', which btn_set copies
 * into the reviewer or approver box.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Data;

public partial class Document_CreateFile : System.Web.UI.Page
{
    protected string mylist = "";
    /// <summary>
    /// Caption for custom column nvarchar1, set by loadData from user_adds.show_name; an empty
    /// caption means the field is hidden, and protected lets the .aspx markup reach it, as it does
    /// for its siblings below.
    /// </summary>
    protected string nvarchar1 = "";
    protected string nvarchar2 = "";
    protected string nvarchar3 = "";
    protected string nvarchar4 = "";
    protected string nvarchar5 = "";
    protected string nvarchar6 = "";
    protected string nvarchar7 = "";
    protected string nvarchar8 = "";
    /// <summary>
    /// Captions for the two custom date columns, loaded like the nvarchar captions; empty hides the
    /// matching date_11 or date_22 block.
    /// </summary>
    protected string date1 = "";
    protected string date2 = "";

    /// <summary>
    /// Does nothing but show a message when there is no login in the session. Otherwise, on the
    /// first request, it validates the category and the right, fills the form and picks defaults.
    /// On every request it sets the default button and applies the trial file-count check.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            this.lblState.Text = "状态提示: 您的会话已经过期,请重新登录!";
            return;
        }
        else
        {
            // All setup runs only on the first GET, because postbacks restore the controls from
            // view state, and rebinding would drop the user's edits.
            if (!IsPostBack)
            {
                string logid = Session["loginid"].ToString();
                // A category is required; without it the page shows a message box and closes its
                // own browser window through a written script.
                if (Request["treeid"] == null || Request["treeid"].ToString() == "")
                {
                    commons.MsgBox("提示:请首先选择文件类别！");
                    Response.Write("<script>");
                    Response.Write("window.close();");
                    Response.Write("</script>");
                    return;
                }
                try
                {
                    // The "adds" right is checked per user and category. A non-numeric treeid
                    // makes Convert.ToInt32 throw, and the empty catch below hides that, leaving
                    // the form unfilled.
                    if (document.checkFileRight(logid, Convert.ToInt32(Request.QueryString["treeid"]), "adds") == false)
                    {
                        commons.MsgBox("您没有添加文件的权限，操作终止!");
                        Response.Write("<script>");
                        Response.Write("window.close();");
                        Response.Write("</script>");
                        return;
                    }
                    // When the config flag DelLocalAfterLotsAdd is "true", this page only points
                    // the user to batch import and returns before loadData, so the status text set
                    // here is not cleared.
                    if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "DelLocalAfterLotsAdd").ToLower() == "true")
                    {
                        this.lblState.Text = "状态提示: 请使用可删除本地文件创建方式-批量导入!";
                        return;
                    }
                    if (Request["treeid"] == null || Request.QueryString["treeid"] == "")
                    {
                        commons.closeWindow();
                    }
                    try
                    {
                        // Proposes the next file number for the category and passes the
                        // txt_newIntnum box along; Button3_Click later writes that box's text to
                        // vttree.intnum. A failure leaves TextBox9 empty, and Button3_Click then
                        // refuses to save until a number is entered.
                        this.TextBox9.Text = common.getFileno(logid, Request["treeid"].ToString().Trim(), txt_newIntnum);
                    }
                    catch
                    {
                    }
                    // loadData clears lblState, so any status message must be set after this call
                    // to stay visible.
                    loadData();
                    //修改默认保存方式
                    string saveWay = LDBcon.comClassRetStr("select saveWay from vttree where treeid=" + sqlInt(Request.QueryString["treeid"]), "saveWay");
                    if (saveWay != "")
                    {
                        if (saveWay.ToLower() == "database")
                            this.Radio1.Checked = true;
                        else if (saveWay.ToLower() == "ftp")
                            this.Radio2.Checked = true;
                        else if (saveWay.ToLower() == "folder")
                            this.Radio3.Checked = true;
                    }
                    //修改默认文件状态
                    string filestate = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "defaultFileState").ToLower();
                    // The config default state, lowercased, is assigned to the dropdown's Text,
                    // which selects the item with that value if one exists.
                    if (filestate != "")
                        dpdfilestate.Text = filestate;

                    // Active users, ordered by department, fill DataList1; each row's CheckBox1
                    // carries a login id in its ToolTip, which Button3_Click stores in
                    // noRightFile.
                    string strChecker = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
                    getlist(strChecker);
                    // radiob1 is the '>' mode of the user picker, and radiob2 is the ';' mode; see
                    // chk_selectUser_CheckedChanged.
                    radiob1.Checked = true;
                }
                catch
                {
                }
            }
            // Runs on every request so that pressing Enter in the form submits through Button3,
            // the create button.
            Page.Form.DefaultButton = "Button3";
            // In trial mode checkFileNum runs on each request and can disable Button3.
            if (LDBcon.ver_flag == "trial")
            {
                checkFileNum();
            }
        }
    }

    /// <summary>
    /// Binds the given query to DataList1 through SqlDataSource1, setting the connection string
    /// each time because it comes from LDBcon at run time.
    /// </summary>
    private void getlist(string sqlstr)
    {
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        this.DataList1.DataSource = SqlDataSource1;
        DataList1.DataBind();
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null gives the empty string.
    /// </summary>
    protected string sqlStr(string s)
    {
        if (s == null)
            return "";
        return s.Replace("'", "''");
    }

    /// <summary>
    /// Turns a numeric string into its plain integer text, or "NULL" if it is null or not an int.
    /// For example " 42 " gives "42" and "4a" gives "NULL", so a query such as "treeid=NULL" finds
    /// no row.
    /// </summary>
    protected string sqlInt(string s)
    {
        int n;
        if (s != null && int.TryParse(s.Trim(), out n))
            return n.ToString();
        return "NULL";
    }

    /// <summary>
    /// Looks up the caption stored in user_adds for the given vtFile column name.
    /// </summary>
    protected string getNvarchar(string nn)
    {
        return LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='" + sqlStr(nn) + "'", "show_name");
    }

    /// <summary>
    /// Creates the file on postback. It checks the session and the right, the required inputs, the
    /// storage path and a unique file number. It then runs the branch for the chosen save way, and
    /// only after a commit does it send notices and add the no-right rows.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        string logid = "";
        if (Session["loginid"] != null)
            logid = Session["loginid"].ToString();
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        int addTreeId;
        // The right is checked again on postback because the query string may have changed; a
        // treeid that does not parse as an int is refused like a missing right.
        if (!int.TryParse(Request.QueryString["treeid"], out addTreeId) || document.checkFileRight(logid, addTreeId, "adds") == false)
        {
            lblState.Text = "状态提示: 您没有添加文件的权限，操作终止!";
            return;
        }
        string savway = "";
        string intnum = this.txt_newIntnum.Text.Trim();
        string folderPath = "";
        string ftppath = "";
        bool blnCreated = false;
        SqlConnection con;
        SqlCommand cmd = null;
        // An empty FileName means no file was chosen in the upload control.
        if (this.FileUpload1.PostedFile.FileName == "")
        {
            lblState.Text = "状态提示: 请选择待创建文件！";
            return;
        }
        if (this.TextBox9.Text.Trim() == "")
        {
            lblState.Text = "状态提示: 请输入文件编号！";
            this.TextBox9.Focus();
            return;
        }
        // The save way comes from the three radio buttons. FTP and folder also need a non-empty
        // path on the category row, and the path read here only gates the choice, because the
        // branches below rebuild it through commons.getTotalPath.
        if (Radio1.Checked)
            savway = "database";
        else if (Radio2.Checked)
        {
            savway = "ftp";
            ftppath = LDBcon.comClassRetStr("select ftppath from vtTree where treeid=" + sqlInt(Request.QueryString["treeid"]), "ftppath").Trim();
            if (ftppath == "")
            {
                lblState.Text = "该文件类别没有设置ftp路径，文件不能保存在ftp！";
                return;
            }
        }
        else if (Radio3.Checked)
        {
            savway = "folder";
            folderPath = LDBcon.comClassRetStr("select fpath from vtTree where treeid=" + sqlInt(Request.QueryString["treeid"]), "fpath").Trim();
            if (folderPath == "")
            {
                lblState.Text = "该文件类别没有设置文件夹路径，文件不能保存在文件夹中！";
                return;
            }
        }
        // File numbers must be unique across all of vtfile, not only within this category.
        if (LDBcon.checkexit("select fileno from vtfile where fileno='" + sqlStr(TextBox9.Text.Trim()) + "' "))
        {
            lblState.Text = "状态提示: 文件编号已存在,请重新输入文件编号！";
            return;
        }
        // The required people depend on the file state: pending review (待审核文件) needs a reviewer,
        // pending approval (待批准文件) needs an approver, and pending send (待发送文件) needs a sender.
        // Other states need none.
        if (this.dpdfilestate.Text.Trim() == "待审核文件")
        {
            if (this.txt_checker.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择审核人！";
                return;
            }
            // When the config flag asOnfileAfterCheck is "true", a pending-review file may be
            // saved without an approver; otherwise the approver is required too.
            if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "asOnfileAfterCheck").ToLower() == "true")
                ;
            else if (this.txt_approver.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择批准人！";
                return;
            }

        }
        else if (this.dpdfilestate.Text.Trim() == "待批准文件")
        {
            if (this.txt_approver.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择批准人！";
                return;
            }
        }
        else if (this.dpdfilestate.Text.Trim() == "待发送文件")
        {
            if (this.dpdsend.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择文件发送人！";
                return;
            }
        }
        string logRoleID = LDBcon.comClassRetStr("select roleid from vtuser where loginid='" + sqlStr(logid) + "'", "roleid");
        // The browser may send a full client path, so only the file name part is kept; it becomes
        // the stored name, and its extension is the file type.
        string saveFileName = common.getFilenameFromPath(FileUpload1.PostedFile.FileName);
        common.FileTail(saveFileName);
        string strSaveRalative = "";
        // One connection and one transaction cover the vtFile insert, the intnum update and the
        // approval rows, so all three are committed or rolled back together.
        con = LDBcon.getcon();
        try
        {
            con.Open();
        }
        catch
        {
            lblState.Text = "状态提示: 数据库连接错误！";
            return;
        }
        // Serializable isolation holds range locks on the rows the transaction reads and writes
        // until it commits.
        SqlTransaction dataTransaction = con.BeginTransaction(IsolationLevel.Serializable);
        // Database branch: the file bytes go straight into the vtFile row through writeTable, with
        // no path, and ffname is set to the plain uploaded name.
        if (savway == "database")
        {
            try
            {
                writeTable(con, dataTransaction, Convert.ToInt32(Request.QueryString["treeid"]), saveFileName, "", saveFileName, "database", 0);
                if (intnum != "" && this.chk_fileno.Checked == false)
                {
                    // The category's numbering counter is updated only when a proposed number
                    // exists and the user did not type a number by hand through chk_fileno.
                    cmd = new SqlCommand("update vttree set intnum='" + sqlStr(intnum) + "' where treeid=" + sqlInt(Request.QueryString["treeid"]), con, dataTransaction);
                    cmd.ExecuteNonQuery();
                }
                // Pending-review files get an approval row for the reviewer list marked 待审, and
                // pending-approval files get one for the approver list marked 待批; other states add
                // nothing.
                if (this.dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
                {
                    common.addToApproveFile(TextBox9.Text.Trim(), this.txt_checker.Text.Trim(), "待审", con, dataTransaction);
                }
                else if (this.dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
                    common.addToApproveFile(TextBox9.Text.Trim(), this.txt_approver.Text.Trim(), "待批", con, dataTransaction);
                blnCreated = true;
                lblState.Text = "状态提示：文件成功创建!";
                dataTransaction.Commit();
            }
            catch
            {
                // Any failed statement rolls back the insert, the counter update and the approval
                // rows together, and the method returns, so no notice is sent.
                blnCreated = false;
                lblState.Text = "状态提示：文件创建失败!";
                dataTransaction.Rollback();
                return;
            }
            finally
            {
                con.Close();
            }
        }
        else if (savway == "folder")
        {
            // The stored name is built by common.conFFname from the file number, the version
            // (TextBox12) and the uploaded name; the same name is used for the disk path and for
            // vtfile.ffname.
            strSaveRalative = common.conFFname(TextBox9.Text.Trim(), TextBox12.Text.Trim(), saveFileName);
            // Within one category no two records may share a stored name, because they would point
            // to the same file on disk.
            if (LDBcon.checkexit("select * from vtfile where treeid=" + sqlInt(Request.QueryString["treeid"]) + " and ffname='" + sqlStr(strSaveRalative) + "'"))
            {
                lblState.Text = "状态提示：此文件夹下的文件名称已存在!";
                con.Close();
                return;
            }
            // The category's folder path, given a trailing separator by sysftp.addftpTail, plus
            // the stored name, is mapped to a physical path for SaveAs; the row keeps only "/"
            // plus the stored name.
            string serverPath = sysftp.addftpTail(commons.getTotalPath(Request["treeid"].ToString(), "folder")) + strSaveRalative;
            string saveRalative = "/" + strSaveRalative;
            long file_length = 0;
            try
            {
                // The size is taken from the posted file before saving and goes into the bytes
                // column, since insertfiles does not measure the stream for folder or FTP saves.
                file_length = FileUpload1.PostedFile.ContentLength;
                this.FileUpload1.SaveAs(Server.MapPath(serverPath));
                blnCreated = true;
            }
            catch
            {
                lblState.Text = "状态提示：文件上传文件夹操作失败!";
            }
            // The disk save runs before any SQL statement, so a failed save returns here before a
            // row is written. The connection is closed with the transaction still uncommitted.
            if (blnCreated == false)
            {
                con.Close();
                return;
            }
            try
            {
                writeTable(con, dataTransaction, Convert.ToInt32(Request.QueryString["treeid"]), saveFileName, saveRalative, strSaveRalative, "folder", file_length);
                if (intnum != "" && this.chk_fileno.Checked == false)
                {
                    cmd = new SqlCommand("update vttree set intnum='" + sqlStr(intnum) + "' where treeid=" + sqlInt(Request.QueryString["treeid"]), con, dataTransaction);
                    cmd.ExecuteNonQuery();
                }
                if (this.dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
                    common.addToApproveFile(TextBox9.Text.Trim(), this.txt_checker.Text.Trim(), "待审", con, dataTransaction);
                else if (this.dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
                    common.addToApproveFile(TextBox9.Text.Trim(), this.txt_approver.Text.Trim(), "待批", con, dataTransaction);
                blnCreated = true;
                lblState.Text = "状态提示：文件成功创建!";
                dataTransaction.Commit();
            }
            catch
            {
                // This catch does not return; blnCreated is false, which keeps the notice and
                // no-right steps below from running.
                blnCreated = false;
                dataTransaction.Rollback();
                lblState.Text = "状态提示：文件创建失败!";
            }
            finally
            {
                con.Close();
            }
        }
        else if (savway == "ftp")
        {
            strSaveRalative = common.conFFname(TextBox9.Text.Trim(), TextBox12.Text.Trim(), saveFileName);
            if (LDBcon.checkexit("select * from vtfile where treeid=" + sqlInt(Request.QueryString["treeid"]) + " and ffname='" + sqlStr(strSaveRalative) + "'"))
            {
                lblState.Text = "状态提示：此文件夹下的文件名称已存在!";
                con.Close();
                return;
            }
            // The FTP target is the category's FTP path, with the tail cut by sysftp.cutftpTail,
            // plus a backslash and the stored name, for example root "\\docs" and stored name
            // "A1.doc" give "\\docs\\A1.doc" if the cut leaves "\\docs".
            ftppath = sysftp.cutftpTail(commons.getTotalPath(Request["treeid"].ToString(), "ftp")) + "\\" + strSaveRalative;
            string saveRalative = "/" + strSaveRalative;
            long file_length = 0;
            try
            {
                Stream stream = FileUpload1.PostedFile.InputStream;
                // The length is read before the upload, because the stream is closed right after
                // it and cannot be measured later.
                file_length = (long)Convert.ToDouble(stream.Length);
                CryptoHelp.uploadfile(ftppath, stream);

                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                blnCreated = true;
            }
            catch
            {
                lblState.Text = "状态提示：文件创建失败!";
            }
            // As in the folder branch, the upload must succeed before any row is written;
            // otherwise the method ends here.
            if (blnCreated == false)
            {
                con.Close();
                return;
            }

            try
            {
                // After a successful upload the row is written with the FTP path "/" plus the
                // stored name and the measured length, in the same transaction as the counter and
                // approval rows.
                writeTable(con, dataTransaction, Convert.ToInt32(Request.QueryString["treeid"]), saveFileName, saveRalative, strSaveRalative, "ftp", file_length);
                if (intnum != "" && this.chk_fileno.Checked == false)
                {
                    cmd = new SqlCommand("update vttree set intnum='" + sqlStr(intnum) + "' where treeid=" + sqlInt(Request.QueryString["treeid"]), con, dataTransaction);
                    cmd.ExecuteNonQuery();
                }
                if (this.dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
                    common.addToApproveFile(TextBox9.Text.Trim(), this.txt_checker.Text.Trim(), "待审", con, dataTransaction);
                else if (this.dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
                    common.addToApproveFile(TextBox9.Text.Trim(), this.txt_approver.Text.Trim(), "待批", con, dataTransaction);
                blnCreated = true;
                lblState.Text = "状态提示：文件成功创建!";
                dataTransaction.Commit();
            }
            catch
            {
                blnCreated = false;
                dataTransaction.Rollback();
                lblState.Text = "状态提示：文件创建失败!";
                return;
            }
            finally
            {
                con.Close();
            }
        }
        // Notices are sent only after a commit, and their errors are swallowed so that a failed
        // message cannot undo a file that is already saved.
        if (blnCreated)
        {

            try
            {
                sendMsgToChecker(logid);
            }
            catch
            {
            }
        }

        // txt_userlist holds display names and only gates this step; the login ids written come
        // from the ToolTip of each checked CheckBox1 row in DataList1.
        if (blnCreated && this.txt_userlist.Text.Trim() != "")
        {
            CheckBox checkFileCopy = null;
            string userFName = "";
            try
            {
                // Each insert runs on its own through LDBcon.executeQry, outside the committed
                // transaction; an error stops the loop, and the rows already inserted stay.
                for (int i = 0; i < this.DataList1.Items.Count; i++)
                {
                    checkFileCopy = (CheckBox)(this.DataList1.Items[i].FindControl("CheckBox1"));
                    if (checkFileCopy.Checked)
                    {
                        // cdate is written as DateTime.Now converted to text with the server's
                        // current culture, so the database must be able to parse that format.
                        userFName = "insert into noRightFile (fileno, forbidLoginid, adder, cdate) values ('" + sqlStr(TextBox9.Text.Trim()) + "','" + sqlStr(checkFileCopy.ToolTip) + "','" + sqlStr(logid) + "','" + DateTime.Now + "')";
                        LDBcon.executeQry(userFName);
                    }
                }
            }
            catch
            {
            }
        }
        string script = "<script>opener.document.location='./docList.aspx?id=" + Request.QueryString["treeid"] + "';</script>";
    }


    /// <summary>
    /// Notifies the users in loginList that the file is ready for review or approval, by system
    /// message and by e-mail when chk_email is checked. The separator sets how many are told: ';'
    /// lists notify everyone, '&gt;' lists only the first non-empty entry, and any other value
    /// counts as one login.
    /// </summary>
    protected void sendMsg(string logid, string loginList, string fstate)
    {
        string[] ss = new string[20];
        char cTag = '$';
        // ';' is checked first, so a list that contains both separators is handled as a ';' list,
        // for example "a;b>c" splits into "a" and "b>c".
        if (loginList.Contains(";"))
            cTag = ';';
        else if (loginList.Contains(">"))
            cTag = '>';
        string emailSubject = "";
        string action = "";
        // Only the two pending states set a subject and an action word; any other state sends the
        // same text with both left empty.
        if (fstate == "待审核文件")
        {
            emailSubject = "文件审核通知";
            action = "审核";
        }
        else if (fstate == "待批准文件")
        {
            emailSubject = "文件批准通知";
            action = "批准";
        }
        if (cTag == ';')
        {
            ss = loginList.Split(cTag);
            foreach (string uid in ss)
            {
                if (uid.Trim() != "")
                {
                    email.sendSystemMsg(uid.Trim(), logid, emailSubject, "文件：" + this.mytext.Value + "已经创建成功，请您尽快" + action + "。", DateTime.Now, 1);
                    if (this.chk_email.Checked)
                    {
                        string content;
                        content = "文件：" + this.mytext.Value + "已经创建成功，请您尽快" + action + "。";
                        common.dealEmail(content, uid.Trim(), emailSubject, Server.MapPath(LDBcon.xmlPath)); 
                    }
                }
            }
        }
        else if (cTag == '>')
        {
            // For a '>' list such as "a>b>c", only "a" is notified, because the loop breaks after
            // the first non-empty entry.
            ss = loginList.Split(cTag);
            foreach (string uid in ss)
            {
                if (uid.Trim() != "")
                {
                    email.sendSystemMsg(uid.Trim(), logid, emailSubject, "文件：" + this.mytext.Value + "已经创建成功，请您尽快" + action + "。", DateTime.Now, 1);
                    if (this.chk_email.Checked)
                    {
                        string content;
                        content = "文件：" + this.mytext.Value + "已经创建成功，请您尽快" + action + "。";
                        common.dealEmail(content, uid.Trim(), emailSubject, Server.MapPath(LDBcon.xmlPath)); 
                    }
                    break;
                }
            }
        }
        else
        {
            // With no separator the whole trimmed string is one recipient, and an empty list sends
            // nothing.
            if (loginList.Trim() != "")
            {
                email.sendSystemMsg(loginList.Trim(), logid, emailSubject, "文件：" + this.mytext.Value + "已经创建成功，请您尽快" + action + "。", DateTime.Now, 1);
                if (this.chk_email.Checked)
                {
                    string content;
                    content = "文件：" + this.mytext.Value + "已经创建成功，请您尽快" + action + "。";
                    common.dealEmail(content, loginList.Trim(), emailSubject, Server.MapPath(LDBcon.xmlPath)); 
                }
            }
        }
        return;
    }

    /// <summary>
    /// Picks the recipient list from the selected file state: reviewers for pending review,
    /// approvers for pending approval and the chosen sender for pending send. Other states send no
    /// notice.
    /// </summary>
    protected void sendMsgToChecker(string logid)
    {
        if (this.dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
            sendMsg(logid, txt_checker.Text.Trim(), "待审核文件");
        else if (this.dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
            sendMsg(logid, txt_approver.Text.Trim(), "待批准文件");
        else if (this.dpdfilestate.SelectedItem.Text.Trim() == "待发送文件")
        {
            // The sender is one login taken from dpdsend, so no list splitting is needed here.
            email.sendSystemMsg(this.dpdsend.SelectedValue.Trim(), logid, "文件发送通知", "文件：" + mytext.Value + "已经创建成功，请您尽快发送。", DateTime.Now, 1);
            if (this.chk_email.Checked)
                common.dealEmail("文件：" + this.mytext.Value + "已经创建成功，请您尽快发送。", dpdsend.SelectedValue.Trim(), "文件发送通知", Server.MapPath(LDBcon.xmlPath));
        }
    }

    /// <summary>
    /// Forwards to insertfiles with the same arguments. fpath is the stored path ("" for database
    /// saves), FileNameTwo is the name written to ffname, and lgth is the byte count used for FTP
    /// and folder saves.
    /// </summary>
    protected void writeTable(SqlConnection con, SqlTransaction dataTransaction, int treid, string filename, string fpath, string FileNameTwo, string saveway, long lgth)
    {
        insertfiles(con, dataTransaction, treid, filename, fpath, FileNameTwo, saveway, lgth);
    }

    /// <summary>
    /// Builds one INSERT into vtFile from the form. The column list and the value list are built in
    /// two strings that must stay in the same order: each optional column added to the first string
    /// needs exactly one value added to the second. It then runs the statement in the caller's
    /// transaction.
    /// </summary>
    protected void insertfiles(SqlConnection con, SqlTransaction dataTransaction, int treid, string filename,string ftppath, string filename2, string sway, long lgth)
    {
        // Without a session login nothing is inserted, and the method returns normally, so the
        // caller's transaction can still commit without a vtFile row.
        string logid = "";
        if (Session["loginid"] != null)
            logid = Session["loginid"].ToString();
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        string myfiledetail1 = "";
        string myfiledetail2 = "";
        // The value list starts without its opening quote, because the column list later ends with
        // "values ('". For example, login li and number A-1 give li','A-1',' so far.
        myfiledetail2 = sqlStr(logid) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.TextBox9.Text.Trim()) + "','";
        // With no title typed, FName is the file name without its last extension, for example
        // "report.v2.docx" gives "report.v2", and a name with no dot is used whole.
        if (this.mytext.Value.Trim() == "")
            myfiledetail2 = myfiledetail2 + sqlStr(filename.LastIndexOf(".") >= 0 ? filename.Substring(0, filename.LastIndexOf(".")) : filename) + "',";
        else
            myfiledetail2 = myfiledetail2 + sqlStr(this.mytext.Value.Trim()) + "',";
        // treid is an int and is written unquoted; the category name is read from vttree for the
        // same id.
        myfiledetail2 = myfiledetail2 + treid + ",'";
        myfiledetail2 = myfiledetail2 + sqlStr(LDBcon.comClassRetStr("select treename from vttree where treeid=" + treid, "treename")) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.DropDownList1.SelectedItem.Text) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.dpdpeople.SelectedItem.Value) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.txt_checker.Text.Trim()) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.txt_approver.Text.Trim()) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.dpdsend.SelectedItem.Value) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.dpdlend.SelectedItem.Value) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.dpdupdate.SelectedItem.Value) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.dpdDel.SelectedItem.Value) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.dpdfilestate.SelectedItem.Text) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(this.TextBox12.Text.Trim()) + "','";
        // The type column gets the extension returned by common.FileTail for the uploaded name.
        myfiledetail2 = myfiledetail2 + sqlStr(common.FileTail(filename)) + "',";
        Stream streamFileContent = this.FileUpload1.PostedFile.InputStream;
        // bytes uses the length measured by the caller for FTP and folder saves, and the posted
        // stream's length for database saves, written as a number.
        if (sway == "ftp" || sway == "folder")
            myfiledetail2 = myfiledetail2 + lgth + ",'";
        else
            myfiledetail2 = myfiledetail2 + Convert.ToDouble(streamFileContent.Length) + ",'";
        // cdate holds only the date part, with a midnight time, turned into text by the current
        // culture.
        myfiledetail2 = myfiledetail2 + DateTime.Now.Date + "','";
        string kk;
        // With no keywords typed, the file name passed through common.cutFileTail is used instead.
        if (this.txtkeyword.Text.Trim() == "")
            kk = common.cutFileTail(filename);
        else
            kk = this.txtkeyword.Text.Trim();
        myfiledetail2 = myfiledetail2 + sqlStr(kk) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(txt_note.Text.Trim()) + "','";
        myfiledetail2 = myfiledetail2 + sqlStr(filename2) + "',";
        // Fixed columns, in the same order as the values above; the optional custom columns and
        // the save-way columns are added after ffname.
        myfiledetail1 = "insert into vtFile (loginid,fileno, FName,Treeid,treename,Sector,People,checker,approver,sender,lendapprover,updateapprover,delapprover,filestate,version,ftype,bytes,cdate,keywords,note,ffname";

        // For each custom column the text box wins over the dropdown; the column is left out of
        // the INSERT entirely when both are empty. Only one of the two is shown, as set by
        // loadData.
        if (this.txt_nvarchar11.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar1";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar11.Text.Trim()) + "',";
        }
        else if (this.dpd_11.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar1";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_11.Text.Trim()) + "',";
        }

        if (this.txt_nvarchar22.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar2";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar22.Text.Trim()) + "',";
        }
        else if (this.dpd_22.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar2";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_22.Text.Trim()) + "',";
        }

        if (this.txt_nvarchar33.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar3";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar33.Text.Trim()) + "',";
        }
        else if (this.dpd_33.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar3";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_33.Text.Trim()) + "',";
        }

        if (this.txt_nvarchar44.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar4";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar44.Text.Trim()) + "',";
        }
        else if (this.dpd_44.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar4";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_44.Text.Trim()) + "',";
        }


        if (this.txt_nvarchar55.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar5";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar55.Text.Trim()) + "',";
        }
        else if (this.dpd_55.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar5";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_55.Text.Trim()) + "',";
        }


        if (this.txt_nvarchar66.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar6";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar66.Text.Trim()) + "',";
        }
        else if (this.dpd_66.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar6";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_66.Text.Trim()) + "',";
        }


        if (this.txt_nvarchar77.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar7";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar77.Text.Trim()) + "',";
        }
        else if (this.dpd_77.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar7";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_77.Text.Trim()) + "',";
        }

        if (this.txt_nvarchar88.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar8";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txt_nvarchar88.Text.Trim()) + "',";
        }
        else if (this.dpd_88.Text.Trim() != "")
        {
            myfiledetail1 += ",nvarchar8";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(dpd_88.Text.Trim()) + "',";
        }

        // Date fields are added only when filled, and their text goes into the quoted literal as
        // typed.
        if (this.txtD1.Value.Trim() != "")
        {
            myfiledetail1 += ",date1";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txtD1.Value.Trim()) + "',";
        }

        if (this.txtD2.Value.Trim() != "")
        {
            myfiledetail1 += ",date2";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(txtD2.Value.Trim()) + "',";
        }




        SqlCommand cmd;
        // Each value added above ends in a comma, so every branch only has to add its last values
        // and the closing parenthesis.
        if (sway == "database")
        {
            myfiledetail1 += ",saveway, fcontents) values ('";
            myfiledetail2 = myfiledetail2 + "'" + sway + "', @fcontents )";
            // The file content is bound as the @fcontents parameter instead of being put into the
            // SQL text; its bytes are read from the posted stream.
            Fileupload.insertFileToSqlBl(con, dataTransaction, myfiledetail1 + myfiledetail2, "@fcontents", CryptoHelp.getStreamBytes(streamFileContent));
        }
        else if (sway == "ftp")
        {
            // FTP rows store the path in ftppath, while folder rows store the same argument in
            // fpath, so which column is filled depends on the save way.
            myfiledetail1 += ",ftppath,saveway) values ('";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(ftppath) + "','" + sway + "')";
            cmd = new SqlCommand(myfiledetail1 + myfiledetail2, con, dataTransaction);
            cmd.CommandType = CommandType.Text;
            cmd.ExecuteNonQuery();
        }
        else if (sway == "folder")
        {
            myfiledetail1 += ",fpath,saveway) values ('";
            myfiledetail2 = myfiledetail2 + "'" + sqlStr(ftppath) + "','" + sway + "')";
            cmd = new SqlCommand(myfiledetail1 + myfiledetail2, con, dataTransaction);
            cmd.CommandType = CommandType.Text;
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Clears the form for one more file in the same category and proposes a new number.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        reNew(Convert.ToInt32(Request.QueryString["treeid"]));
    }

    /// <summary>
    /// Fills the form for the current user and category. It sets the user's name and department,
    /// the approver lists, the reviewer and approver from the category row, the lock flags, the
    /// save-way radios, the status text and the custom field captions and inputs. Page_Load calls
    /// it once, on the first load.
    /// </summary>
    protected void loadData()
    {

        string logid = "";
        bool bln = false;
        if (Session["loginid"] != null)
            logid = Session["loginid"].ToString();
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        // The department dropdown lists the values of the 部门 data dictionary and starts on the
        // user's own department.
        this.TextBox1.Text = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlStr(logid) + "'", "uname");
        LDBconTow.dropdownlistBind(this.DropDownList1, "nameValue", "nameValue", LDBcon.comClassRetStr("select dept from vtUser where loginid='" + sqlStr(logid) + "'", "dept"), "select distinct nameValue from dataDetails where dataname='部门' ");
        // Every category value below comes from one row of vttree; each comClassRetStr call runs
        // this query again for a single column.
        string sqlTree = "select * from vttree where treeid=" + sqlInt(Request.QueryString["treeid"]);
        string sqlEApeople = "select * from vtuser where approverYes=1 order by dept";
        // Only users flagged approverYes=1 are listed as people, with the current user selected by
        // default.
        LDBconTow.dropdownlistBind(this.dpdpeople, "uname", "loginid", logid, sqlEApeople);
        // The reviewer and approver come from the category as raw login text, and their display
        // names are filled separately through common.loginToName.
        this.txt_checker.Text = LDBcon.comClassRetStr(sqlTree, "checker");
        this.txt_approver.Text = LDBcon.comClassRetStr(sqlTree, "approver");
        this.txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim());
        this.txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim());
        LDBconTow.dropdownlistBind(this.dpdsend, "uname", "loginid", LDBcon.comClassRetStr(sqlTree, "sender"), sqlEApeople);
        // The LockIn* config flags disable the picker buttons or dropdowns, so the category
        // defaults cannot be changed on this page.
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInChecker").ToLower() == "true")
            this.btn_checker.Enabled = false;
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInEApeople").ToLower() == "true")
            this.btn_approver.Enabled = false;
        LDBconTow.dropdownlistBind(this.dpdsend, "uname", "loginid", LDBcon.comClassRetStr(sqlTree, "sender"), sqlEApeople);
        LDBconTow.dropdownlistBind(this.dpdupdate, "uname", "loginid", LDBcon.comClassRetStr(sqlTree, "updateapprover"), sqlEApeople);
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInUpdateEApeople").ToLower() == "true")
            this.dpdupdate.Enabled = false;
        LDBconTow.dropdownlistBind(this.dpdlend, "uname", "loginid", LDBcon.comClassRetStr(sqlTree, "lendapprover"), sqlEApeople);
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInLendEApeople").ToLower() == "true")
            this.dpdlend.Enabled = false;
        LDBconTow.dropdownlistBind(this.dpdDel, "uname", "loginid", LDBcon.comClassRetStr(sqlTree, "delapprover"), sqlEApeople);
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInDelEApeople").ToLower() == "true")
            this.dpdDel.Enabled = false;
        this.txtTreeName.Text = LDBcon.comClassRetStr(sqlTree, "treename");
        // An unknown or empty save way falls back to the database radio.
        string saveWay = LDBcon.comClassRetStr(sqlTree, "saveWay").Trim().ToLower();

        if (saveWay == "database")
        {
            this.Radio1.Checked = true;
            this.Radio2.Checked = false;
            this.Radio3.Checked = false;
        }
        else if (saveWay == "ftp")
        {
            this.Radio1.Checked = false;
            this.Radio2.Checked = true;
            this.Radio3.Checked = false;
        }
        else if (saveWay == "folder")
        {
            this.Radio1.Checked = false;
            this.Radio2.Checked = false;
            this.Radio3.Checked = true;
        }
        else
        {
            this.Radio1.Checked = true;
            this.Radio2.Checked = false;
            this.Radio3.Checked = false;
        }
        // Clears any earlier status text; this is why Page_Load sets its messages after calling
        // loadData.
        this.lblState.Text = "";

        // Each caption comes from the user_adds row with the matching vtfile_name; an empty
        // caption below hides that field.
        nvarchar1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar1'", "show_name");
        nvarchar2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar2'", "show_name");
        nvarchar3 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar3'", "show_name");
        nvarchar4 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar4'", "show_name");
        nvarchar5 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar5'", "show_name");
        nvarchar6 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar6'", "show_name");
        nvarchar7 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar7'", "show_name");
        nvarchar8 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar8'", "show_name");

        date1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date1'", "show_name");
        date2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date2'", "show_name");
        // Custom field pattern, repeated for nvarchar1 to nvarchar8: with no caption both inputs
        // are hidden. With a caption, drop_yes=1 shows a dropdown bound to the linked data
        // dictionary in orderid order, with the column's default_value selected, and otherwise the
        // text box is shown.
        if (nvarchar1 == "")
        {
            dpd_11.Visible = false;
            txt_nvarchar11.Visible = false;
        }
        else
        {
            this.lbl11_showname.Text = nvarchar1;
            lbl11_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar1' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar11.Visible = false;
                this.dpd_11.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar1' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar1'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_11, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
               
                // In the text-box case only the dropdown is hidden; the text box keeps the
                // visibility set in the markup.
                this.dpd_11.Visible = false;
            }
        }

        if (nvarchar2 == "")
        {
            dpd_22.Visible = false;
            txt_nvarchar22.Visible = false;
        }
        else
        {
            this.lbl22_showname.Text = nvarchar2;
            lbl22_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar2' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar22.Visible = false;
                this.dpd_22.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar2' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar2'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_22, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_22.Visible = false;
            }
        }
        if (nvarchar3 == "")
        {
            dpd_33.Visible = false;
            txt_nvarchar33.Visible = false;
        }
        else
        {
            this.lbl33_showname.Text = nvarchar3;
            lbl33_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar3' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar33.Visible = false;
                this.dpd_33.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar3' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar3'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_33, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_33.Visible = false;
            }
        }
        if (nvarchar4 == "")
        {
            dpd_44.Visible = false;
            txt_nvarchar44.Visible = false;
        }
        else
        {
            this.lbl44_showname.Text = nvarchar4;
            lbl44_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar4' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar44.Visible = false;
                this.dpd_44.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar4' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar4'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_44, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_44.Visible = false;
            }
        }
        if (nvarchar5 == "")
        {
            dpd_55.Visible = false;
            txt_nvarchar55.Visible = false;
        }
        else
        {
            this.lbl55_showname.Text = nvarchar5;
            lbl55_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar5' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar55.Visible = false;
                this.dpd_55.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar5' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar5'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_55, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_55.Visible = false;
            }
        }
        if (nvarchar6 == "")
        {
            dpd_66.Visible = false;
            txt_nvarchar66.Visible = false;
        }
        else
        {
            this.lbl66_showname.Text = nvarchar6;
            lbl66_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar6' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar66.Visible = false;
                this.dpd_66.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar6' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar6'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_66, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_66.Visible = false;
            }
        }
        if (nvarchar7 == "")
        {
            dpd_77.Visible = false;
            txt_nvarchar77.Visible = false;
        }
        else
        {
            this.lbl77_showname.Text = nvarchar7;
            lbl77_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar7' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar77.Visible = false;
                this.dpd_77.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar7' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar7'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_77, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_77.Visible = false;
            }
        }

        if (nvarchar8 == "")
        {
            dpd_88.Visible = false;
            txt_nvarchar88.Visible = false;
        }
        else
        {
            this.lbl88_showname.Text = nvarchar8;
            lbl88_showname.Visible = true;
            bln = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar8' and drop_yes=1");
            if (bln == true)
            {
                this.txt_nvarchar88.Visible = false;
                this.dpd_88.Visible = true;
                string sqlstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar8' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                string defaultValue = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar8'", "default_value");
                LDBconTow.dropdownlistBind(this.dpd_88, "namevalue", "namevalue", defaultValue, sqlstr);
            }
            else
            {
                
                this.dpd_88.Visible = false;
            }
        }
        // Date fields have no dropdown form; a caption only shows the label, and no caption hides
        // the whole date_11 or date_22 block.
        if (date1 == "")
        {
            date_11.Visible = false;
        }
        else
        {
            this.lbldate1_showname.Text = date1;
            lbldate1_showname.Visible = true;
        }
        if (date2 == "")
        {
            date_22.Visible = false;
        }
        else
        {
            this.lbldate2_showname.Text = date2;
            lbldate2_showname.Visible = true;
        }


        return;

    }
    /// <summary>
    /// Closes the pop-up and sends the opener window to the list for this category, with treeid
    /// encoded for a JavaScript string so it cannot end the quoted literal.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {
        Response.Write("<script>");
        Response.Write("opener.document.location='docList.aspx?id=" + HttpUtility.JavaScriptStringEncode(Request.QueryString["treeid"].Trim()) + "';");
        Response.Write("window.close();");
        Response.Write("</script>");
    }
    /// <summary>
    /// Resets the form for another file: it proposes a new number, clears the title, keywords,
    /// version and status, and turns manual numbering off. Any error is swallowed, and the earlier
    /// values stay.
    /// </summary>
    protected void reNew(int trid)
    {
        string logid = "";
        if (Session["loginid"] != null)
            logid =Session["loginid"].ToString();
        try
        {
            this.TextBox9.Text = common.getFileno(logid, trid.ToString(),txt_newIntnum);
            this.mytext.Value = "";
            this.txtkeyword.Text = "";
            this.TextBox12.Text = "";
            this.lblState.Text = "";
            this.chk_fileno.Checked = false;
            // TextBox9 is locked again to match the cleared chk_fileno;
            // chk_fileno_OnCheckedChanged unlocks it.
            TextBox9.Enabled = false;
        }
        catch
        {

        }
    }
    /// <summary>
    /// Selecting a person moves the department dropdown to that person's department; if no item
    /// matches, the current selection stays.
    /// </summary>
    protected void dpdpeople_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (this.dpdpeople.SelectedItem.Text.Trim() == "")
            return;
        string dept = LDBcon.comClassRetStr("select dept from vtuser where loginid='" + sqlStr(this.dpdpeople.SelectedValue) + "'", "dept");
        for (int i = 0; i < this.DropDownList1.Items.Count; i++)
        {
            if (this.DropDownList1.Items[i].Text == dept)
            {
                this.DropDownList1.ClearSelection();
                this.DropDownList1.Items[i].Selected = true;
                break;
            }
        }
    }
    /// <summary>
    /// The three save-way radios are kept exclusive on the server as well, so Button3_Click sees
    /// only one of them checked after a change.
    /// </summary>
    protected void Radio3_ServerChange(object sender, EventArgs e)
    {
        if (Radio3.Checked == true)
        { Radio2.Checked = false; Radio1.Checked = false; }
    }
    protected void Radio2_ServerChange(object sender, EventArgs e)
    {
        if (Radio2.Checked == true)
        {
            Radio1.Checked = false;
            Radio3.Checked = false;
        }
    }
    protected void Radio1_ServerChange(object sender, EventArgs e)
    {
        if (Radio1.Checked == true)
        {
            Radio2.Checked = false;
            Radio3.Checked = false;
        }
    }
    /// <summary>
    /// Keeps txt_userlist, the ';'-separated list of display names of users denied access, in step
    /// with one DataList1 checkbox whose ToolTip is a login id. Checking adds the user's name, and
    /// unchecking removes it through common.removeOneLoginid.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ck = (CheckBox)(sender);
        string noRightMembers = this.txt_userlist.Text.Trim();
        if (ck.Checked)
            noRightMembers = checkContains(noRightMembers, ck.ToolTip.Trim(), ';');
        else if (ck.Checked == false)
        {
            noRightMembers = common.removeOneLoginid(noRightMembers, ck.ToolTip.Trim(), ';');
        }
        this.txt_userlist.Text = noRightMembers;
    }

    /// <summary>
    /// Returns the list with the name of login sun added at the front, unless one of its names
    /// already maps back to that login. For example, "Wang" plus a login whose name is Li gives
    /// "Li;Wang". Each entry costs one lookup by name, so two users with the same name are not told
    /// apart.
    /// </summary>
    protected string checkContains(string mother, string sun, char tag)
    {
        if (mother.Trim() == "")
            return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlStr(sun) + "'", "uname");
        string[] s = mother.Split(tag);
        string tmpLid = "";
        foreach (string i in s)
        {
            tmpLid = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlStr(i.Trim()) + "'", "loginid");
            if (sun == tmpLid)
                return mother;
        }
        return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlStr(sun) + "'", "uname") + ";" + mother;
    }

    /// <summary>
    /// Same lookup as checkContains, but it only reports whether the login is already in the list;
    /// an empty list gives false.
    /// </summary>
    protected bool checkContains_bool(string mother, string sun, char tag)
    {
        if (mother.Trim() == "")
            return false;
        string[] s = mother.Split(tag);
        string tmpLid = "";
        foreach (string i in s)
        {
            tmpLid =LDBcon. comClassRetStr("select loginid from vtUser where uname='" + sqlStr(i.Trim()) + "'", "loginid");
            if (sun == tmpLid)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Lists the display names of the users blocked from a file number, built by putting each name
    /// in front of the last with a trailing ';', for example rows a then b give "B;A;". A database
    /// error yields whatever was built before it.
    /// </summary>
    protected string getFileNorightList(string fno)
    {
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader reader = null;
        string strUsers = "";
        string strSql = "select forbidLoginid from noRightFile where fileno='" + sqlStr(fno) + "'";
        try
        {
            con.Open();
            cmd = new SqlCommand(strSql, con);
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                strUsers = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlStr(reader["forbidLoginid"].ToString().Trim()) + "'", "uname") + ";" + strUsers;
            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return strUsers;
    }

    /// <summary>
    /// Turns a ';'-separated login list into names in reverse order with a trailing ';', skipping
    /// blank entries. For example "a;;b" gives "B;A;".
    /// </summary>
    protected string getUnameListFormLoginList(string loginList)
    {
        string[] ss = loginList.Split(';');
        string userNameList = "";
        foreach (string i in ss)
        {
            if (i.Trim() == "" || i.Trim() == ";")
                continue;
            userNameList = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlStr(i) + "'", "uname") + ";" + userNameList;
        }
        return userNameList;
    }
    /// <summary>
    /// Like getFileNorightList, but it returns the raw login ids, also in reverse order with a
    /// trailing ';'.
    /// </summary>
    protected string getLoginList(string fno)
    {
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader reader = null;
        string strUsers = "";
        string strSql = "select forbidloginid from noRightFile where fileno='" + sqlStr(fno) + "'";
        try
        {
            con.Open();
            cmd = new SqlCommand(strSql, con);
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                strUsers =  reader["forbidloginid"].ToString().Trim() + ";" + strUsers;
            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return strUsers;
    }
    
    /// <summary>
    /// Switches the MultiView to the clicked tab, whose menu value is its index, and swaps the
    /// three tab images so only the active one shows its selected picture. Texts are cleared so
    /// only the images appear, and opening the third tab copies the typed title into lbl_fname.
    /// </summary>
    protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
    {
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);
        if (Convert.ToInt32(e.Item.Value) == 0)
        {
            Menu1.Items[0].ImageUrl = "../images/tab1-selected.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        else if (Convert.ToInt32(e.Item.Value) == 1)
        {
            Menu1.Items[1].ImageUrl = "../images/tab2-selected.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        else if (Convert.ToInt32(e.Item.Value) == 2)
        {
            Menu1.Items[2].ImageUrl = "../images/tab3-selected.gif";
            Menu1.Items[2].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
            lbl_fname.Text = mytext.Value;
        }
    }
    /// <summary>
    /// Opens the user picker for the reviewer; lbl_checker records which role it is for, and
    /// btn_set reads that text to decide where the result goes.
    /// </summary>
    protected void btn_checker_Click(object sender, EventArgs e)
    {
        string strSql = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(strSql);
        this.lbl_checker.Text = "审核人";
        this.menu3.Visible = true;
    }
    /// <summary>
    /// Same picker as btn_checker_Click, but it is marked for the approver role.
    /// </summary>
    protected void btn_approver_Click(object sender, EventArgs e)
    {
        string strSql = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(strSql);
        this.lbl_checker.Text = "批准人";
        this.menu3.Visible = true;
    }
    /// <summary>
    /// Binds the active-user list to DataList2 for the picker, in the same way getlist binds
    /// DataList1.
    /// </summary>
    private void getlist2(string sqlstr)
    {
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = sqlstr;
        this.DataList2.DataSource = SqlDataSource2;
        DataList2.DataBind();
    }
   
    
    /// <summary>
    /// Closes the picker without applying anything and clears its working lists.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        this.txb_selectedUsers.Text = "";
        this.txb_checker.Text = "";
        this.menu3.Visible = false;
    }
    /// <summary>
    /// Switches the picker to '&gt;' mode and converts the lists already collected, for example
    /// "a;b" becomes "a&gt;b", so sendMsg will notify only the first entry.
    /// </summary>
    protected void radiob1_CheckedChanged(object sender, EventArgs e)
    {
        this.radiob2.Checked = false;
        if (this.txb_checker.Text.Trim() != "")
        {
            this.txb_checker.Text = this.txb_checker.Text.Trim().Replace(';', '>');
            this.txb_selectedUsers.Text = this.txb_selectedUsers.Text.Trim().Replace(';', '>');
        }
    }
    /// <summary>
    /// Switches the picker to ';' mode and converts '&gt;' back to ';', so every listed user will
    /// be notified.
    /// </summary>
    protected void radiob2_CheckedChanged(object sender, EventArgs e)
    {
        this.radiob1.Checked = false;
        if (this.txb_checker.Text.Trim() != "")
        {
            this.txb_checker.Text = this.txb_checker.Text.Trim().Replace('>', ';');
            this.txb_selectedUsers.Text = this.txb_selectedUsers.Text.Trim().Replace('>', ';');
        }

    }
    /// <summary>
    /// Adds the checkbox's login (its ToolTip) to the end of txb_selectedUsers with the current
    /// mode's separator, or removes it through common.removeLogin when unchecked. The first login
    /// goes in without a separator, and txb_checker then shows the matching names. With neither
    /// mode radio checked nothing changes.
    /// </summary>
    protected void chk_selectUser_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ck = sender as CheckBox;
        if (this.radiob1.Checked)
        {
            if (this.txb_selectedUsers.Text.Trim() != "")
            {
                if (ck.Checked)
                    this.txb_selectedUsers.Text = this.txb_selectedUsers.Text.Trim() + ">" + ck.ToolTip.Trim();
                else
                    this.txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), ck.ToolTip.Trim(), '>');

            }
            else
            {
                if (ck.Checked)
                    this.txb_selectedUsers.Text = ck.ToolTip.Trim();
            }
            this.txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
        else if (this.radiob2.Checked)
        {
            if (this.txb_selectedUsers.Text.Trim() != "")
            {
                if (ck.Checked)
                    this.txb_selectedUsers.Text = this.txb_selectedUsers.Text.Trim() + ";" + ck.ToolTip.Trim();
                else
                    this.txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), ck.ToolTip.Trim(), ';');
            }
            else
            {
                if (ck.Checked)
                    this.txb_selectedUsers.Text = ck.ToolTip.Trim();
            }
            this.txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }

    }
    /// <summary>
    /// Copies the collected logins into the reviewer or approver box named by lbl_checker, with
    /// display names built using the separator of the active mode ('&gt;' if neither radio is
    /// checked). It then clears and hides the picker.
    /// </summary>
    protected void btn_set_Click(object sender, EventArgs e)
    {
        char str = '>';
        if (this.radiob1.Checked)
            str = '>';
        else if (this.radiob2.Checked)
            str = ';';
        if (this.lbl_checker.Text == "审核人")
        {
            this.txt_checker.Text = this.txb_selectedUsers.Text;
            this.txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim(),str);
        }
        else if (this.lbl_checker.Text == "批准人")
        {
            this.txt_approver.Text = this.txb_selectedUsers.Text;
            this.txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim(), str);
        }
        this.txb_selectedUsers.Text = "";
        this.txb_checker.Text = "";
        this.menu3.Visible = false;
    }
    /// <summary>
    /// Clears both picker lists and unchecks every chk_selectUser box in DataList2, so the picker
    /// state starts again from nothing.
    /// </summary>
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        this.txb_checker.Text = "";
        this.txb_selectedUsers.Text = "";
        CheckBox ck = null;
        for (int i = 0; i < this.DataList2.Items.Count; i++)
        {
            ck = (CheckBox)(this.DataList2.Items[i].FindControl("chk_selectUser"));
            if (ck.Checked)
                ck.Checked = false;
        }
        
    }
    /// <summary>
    /// Manual numbering: only while chk_fileno is checked can the user edit TextBox9, and
    /// Button3_Click then leaves the category counter unchanged.
    /// </summary>
    protected void chk_fileno_OnCheckedChanged(object sender, EventArgs e)
    {
        if (this.chk_fileno.Checked)
            this.TextBox9.Enabled = true;
        else
            this.TextBox9.Enabled = false;
    }
    /// <summary>
    /// In trial mode this counts every vtfile row; above the fixed threshold it shows a message and
    /// disables Button3, so no further file can be created from this page.
    /// </summary>
    protected void checkFileNum()
    {
        int bsxtshu = LDBcon.comClassRetInt("select count(*) as count from vtfile ", "count");
        if (bsxtshu > 900)
        {
            this.lblState.Text = "文件数已经超过试用版规定的数目，请首先删除多出文件！";
            this.Button3.Enabled = false;
            return;
        }
    }
    /// <summary>
    /// Selecting a department refills the people dropdown with that department's approverYes users,
    /// with no default selected; an empty department leaves the list as it is.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {

        string dept = this.DropDownList1.Text.Trim();
        if (dept != "")
        {
            string sqlstr = "select * from vtuser where approverYes=1 and dept='" + sqlStr(dept) + "' order by dept";
            LDBconTow.dropdownlistBind(this.dpdpeople, "uname", "loginid", "", sqlstr);
        }
    }
}
