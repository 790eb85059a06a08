/*
 * Lets the creator of a rejected file (state 审批未通过) edit and resubmit it from a popup window
 * opened by another page. On first load the file number is looked up from the query-string id,
 * loadData fills the form from the file's vtfile row, and the forbidden-user list is rebuilt from
 * noRightFile and ticked in DataList1. Button3_Click1 validates the form and re-checks state and
 * ownership. In one serializable transaction it then replaces the toApproveFile task, updates
 * vtfile for the file's storage mode (ftp, database or folder) and rewrites noRightFile. Only
 * after a commit are superseded stored files deleted, the next people notified and the opener
 * refreshed, while a popup picker (menu3, DataList2) builds the checker or approver login list
 * joined by '>' or ';' that sendMsg later reads.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Web.Configuration;
using System.IO.Ports;
using System.Data.SqlClient;

public partial class myApp_CreateFile2 : System.Web.UI.Page
{
    /// <summary>
    /// Display names of the eight text extended attributes, filled by loadData from user_adds; an
    /// empty value means the attribute is not configured, and its text box and drop-down stay
    /// hidden.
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
    /// Display names of the two date extended attributes, loaded and used the same way as the text
    /// ones.
    /// </summary>
    protected string date1 = "";
    protected string date2 = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login the script sends the opener to the relogin page and closes this popup;
        // loadData also returns early in that case, so no file data reaches the form.
        if (Session["loginid"] == null)
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
        }
        // Setup runs only on the first request; on postbacks the controls keep their values from
        // view state, and Button3_Click1 reads them from there.
        if (!IsPostBack)
        {
            string fileno = "";
            // sqlId turns a missing or non-numeric id into 0, so the id is always placed into the
            // query as a plain number.
            fileno = LDBcon.comClassRetStr("select fileno from toapproveFile where id=" + sqlId(Request.QueryString["id"]), "fileno");
            loadData(fileno);

            //用户列表
            string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
            // DataList1 must be bound before getFileNorightList runs, because that method ticks
            // checkboxes in the list's items; with no items bound yet, nothing would be ticked.
            getlist(sqlstr);

            lbl_fileno.Text = fileno;
            //禁止列表
            txt_userlist.Text = getFileNorightList(fileno);
            // The picker starts in '>' mode, the separator radiob1 stands for.
            radiob1.Checked = true;
        }
        // Pressing Enter anywhere in the form triggers the resubmit button.
        Form.DefaultButton = "Button3";
    }
    /// <summary>
    /// Binds DataList1 to the given query through SqlDataSource1 with LDBcon's connection string.
    /// Each item's CheckBox1 carries a login id in its ToolTip, which getListChecked and the
    /// noRightFile step of Button3_Click1 both rely on.
    /// </summary>
    private void getlist(string sqlstr)
    {
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        DataList1.DataSource = SqlDataSource1;
        DataList1.DataBind();
    }
    /// <summary>
    /// Reads every forbidLoginid stored for the file, resolves each to a user name and prepends it,
    /// so rows for logins L1 then L2 give "N2;N1;" with a trailing ';'. Any exception is swallowed
    /// and whatever names were gathered so far are returned; the connection is closed in finally.
    /// </summary>
    protected string getFileNorightList(string fno)
    {
        //获取禁止名字集
        SqlConnection conn = LDBcon.getcon();
        SqlCommand da = null;
        SqlDataReader dr = null;
        string getstr = "";
        // sqlText doubles single quotes so the file number cannot end the string literal early.
        string strSql = "select forbidLoginid from noRightFile where fileno='" + sqlText(fno) + "'";
        try
        {
            // The reader runs on this connection while each name lookup goes through
            // LDBcon.comClassRetStr.
            conn.Open();
            da = new SqlCommand(strSql, conn);
            dr = da.ExecuteReader();
            while (dr.Read())
            {
                getstr = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlText(dr["forbidLoginid"].ToString().Trim()) + "'", "uname") + ";" + getstr;
                //重画勾选方框
                getListChecked(dr["forbidLoginid"].ToString().Trim());
            }
        }
        catch { }
        finally
        {
            // Closing the connection also ends the open reader, which is never closed on its own.
            conn.Close();
        }
        return getstr;
    }
    /// <summary>
    /// Ticks the CheckBox1 of each DataList1 item whose ToolTip equals logid, so every matching
    /// item is ticked, not just the first. A missing checkbox or failed cast ends the loop silently
    /// through the empty catch.
    /// </summary>
    protected void getListChecked(string logid)
    {
        CheckBox ck = null;
        try
        {
            for (int i = 0; i < DataList1.Items.Count; i++)
            {
                ck = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
                if (ck.ToolTip == logid)
                {
                    ck.Checked = true;
                }
            }
        }
        catch { }
    }
    /// <summary>
    /// Switches the MultiView to the view numbered by the clicked tab's value and swaps the tab
    /// images so that only the chosen tab shows its selected image. Text is cleared so the images
    /// alone label the tabs.
    /// </summary>
    protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
    {
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);
        // Values other than 0, 1 and 2 change the view but leave the tab images as they were.
        if (Convert.ToInt32(e.Item.Value) == 0)
        {
            Menu1.Items[0].ImageUrl = "../images/tab1-selected.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";

        }
        if (Convert.ToInt32(e.Item.Value) == 1)
        {
            Menu1.Items[1].ImageUrl = "../images/tab2-selected.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        if (Convert.ToInt32(e.Item.Value) == 2)
        {
            Menu1.Items[2].ImageUrl = "../images/tab3-selected.gif";
            Menu1.Items[2].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";

        }
    }
    /// <summary>
    /// Resubmits the rejected file. Order matters: form checks come first, then a server-side state
    /// and owner check, then all database writes in one transaction. Only after a commit are
    /// superseded stored files deleted, notifications sent and the opener redirected. Any exception
    /// inside the transaction rolls back the database writes and shows its message in lblState.
    /// </summary>
    protected void Button3_Click1(object sender, EventArgs e)
    {
        string FName = "";//文件名
        string versionn = "";//版本
        // hasfile false means only metadata and routing are resubmitted; the stored file content,
        // path and byte count are left out of every update statement.
        bool hasfile = true;//标志是否修改文件内容
        if (chk_nofile.Checked)
        {
            hasfile = false;
        }

        //文件不存在
        if (!chk_nofile.Checked)
        {
            // A new upload is required unless chk_nofile is ticked.
            if (File1.PostedFile.FileName == "")
            {
                File1.Focus();
                lblState.Text = "请选择文件！";
                return;
            }
            // The uploaded name must equal the name plus extension that loadData put in Text1
            // (fname + "." + ftype), so a file stored as a.doc can only be replaced by another
            // a.doc. The comparison is case-sensitive, so A.doc is refused.
            if (Path.GetFileName(File1.PostedFile.FileName) != Text1.Value.Trim())
            {
                lblState.Text = "提示：上传的文件名与原文件名不符！";
                return;
            }
        }

        // Each target state needs the people it routes to: review needs a checker and, unless the
        // asOnfileAfterCheck element of the XML config reads "true" in any letter case, also an
        // approver; approval needs an approver; sending needs a sender. Other states need no one.
        if (dpdfilestate.Text.Trim() == "待审核文件")
        {
            if (txt_checker.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择审核人！";
                return;
            }
            if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "asOnfileAfterCheck").ToLower() != "true" && txt_approver.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择批准人！";
                return;
            }
        }
        else if (dpdfilestate.Text.Trim() == "待批准文件")
        {
            if (txt_approver.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择批准人！";
                return;
            }
        }
        else if (dpdfilestate.Text.Trim() == "待发送文件")
        {
            if (dpdsend.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择文件发送人！";
                return;
            }
        }

        // Only a real upload is passed to common.FileTail for its file-type check.
        if (File1.PostedFile.FileName != "")
        {
            common.FileTail(File1.PostedFile.FileName);//文类型正确性
        }

        // With no upload FName is the empty string; it is only used inside the hasfile branches
        // below.
        FName = Path.GetFileName(File1.PostedFile.FileName);//文件名
        versionn = TextBox12.Text.Trim();//版本
        string userlogin = "";//操作者
        // The session is checked again because it can expire between page load and this postback;
        // without a login the popup closes and nothing is written.
        if (Session["loginid"] != null)
        {
            userlogin = Session["loginid"].ToString();
        }
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }

        string selectedfno = "";
        // The file number is looked up again from the query string rather than taken from the
        // form, so the row checked below is the one that gets updated.
        selectedfno = LDBcon.comClassRetStr("select fileno from toapproveFile where id=" + sqlId(Request.QueryString["id"]), "fileno");
        // State and creator are read fresh from vtfile because they may have changed since the
        // page was loaded.
        string currentState = LDBcon.comClassRetStr("select fileState from vtfile where fileno='" + sqlText(selectedfno) + "'", "fileState").Trim();
        string creator = LDBcon.comClassRetStr("select loginid from vtfile where fileno='" + sqlText(selectedfno) + "'", "loginid").Trim();
        // Repeats loadData's rule on the server: only the file's creator may resubmit, and only
        // while its state is 审批未通过; in every other case nothing is changed.
        if (!(currentState == "审批未通过" && creator == userlogin))
        {
            lblState.Text = "文件状态错误或没有修改权限";
            return;
        }
        string treeid = "", savetype = "", path = "", FtpPath = "", userRole = "", ftplogin = "", ftppwd = "";
        userRole = LDBcon.comClassRetStr("select roleid from vtuser where loginid='" + sqlText(userlogin) + "'", "roleid");
        string reloadState = "";
        //数据访问
        SqlConnection conn = LDBcon.getcon();
        // The connection is opened before the try, so a failure to open it is not caught by the
        // rollback handler below.
        conn.Open();
        // Serializable isolation holds locks on what the statements below read and write until
        // commit or rollback, so the task, file and forbidden-user changes become visible
        // together.
        SqlTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable);
        bool scuess = false;
        string keyword = "", sector = "", updateapprover = "", checker = "", approver = "", nvarchar11 = "", nvarchar22 = "", nvarchar33 = "", nvarchar44 = "", nvarchar55 = "", nvarchar66 = "", nvarchar77 = "", nvarchar88 = "", date11 = "", date22 = "";
        string fpath = "", strsql = "", delapprover = "", lendapprover = "", treePath = "", oldFtpFile = "", oldLocalFile = "";
        int filesize = 0;
        try
        {
            // Storage mode is trimmed and lower-cased, so the branches below match "ftp",
            // "database" or "folder" in any letter case; any other value skips the vtfile update
            // entirely while the task and noRightFile steps still run.
            savetype = LDBcon.comClassRetStr("select saveWay from vtfile where fileno='" + sqlText(selectedfno) + "'", "saveWay").Trim().ToLower();
            treeid = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + sqlText(selectedfno) + "'", "treeid");
            FtpPath = LDBcon.comClassRetStr("select ftppath from vtfile where fileno='" + sqlText(selectedfno) + "'", "ftppath");

            // The chosen target state is written to vtfile.filestate and also decides the new task
            // and who is notified.
            reloadState = dpdfilestate.SelectedItem.Text;
            // Every pending task for the file is removed first so resubmitting never leaves
            // duplicate entries; a new task is added only for the review or approval states, so a
            // 待发送文件 resubmission ends with no task row.
            strsql = "delete from toApproveFile where fileno='" + sqlText(selectedfno) + "'";
            LDBcon.executeQry(strsql, conn, tran);
            //将新任务写入待审核表（toApproveFile）
            if (reloadState == "待审核文件")
            {
                // common.addToApproveFile gets the same connection and transaction, so the new
                // task is undone with everything else on rollback.
                common.addToApproveFile(selectedfno, txt_checker.Text.Trim(), "待审", conn, tran);
            }
            else if (reloadState == "待批准文件")
            {
                common.addToApproveFile(selectedfno, txt_approver.Text.Trim(), "待批", conn, tran);
            }
            //扩展属性
            //获取扩展属性值
            if (txt_nvarchar11.Text.Trim() != "")
            {
                // For each extended attribute the text box wins over the drop-down; loadData shows
                // only one of the two for a configured attribute, so normally only one holds a
                // value. Attributes left empty are written as empty strings.
                nvarchar11 = txt_nvarchar11.Text.Trim();
            }
            else if (dpd_11.Text.Trim() != "")
            {
                nvarchar11 = dpd_11.Text.Trim();
            }
            if (txt_nvarchar22.Text.Trim() != "")
            {
                nvarchar22 = txt_nvarchar22.Text.Trim();
            }
            else if (dpd_22.Text.Trim() != "")
            {
                nvarchar22 = dpd_22.Text.Trim();
            }
            if (txt_nvarchar33.Text.Trim() != "")
            {
                nvarchar33 = txt_nvarchar33.Text.Trim();
            }
            else if (dpd_33.Text.Trim() != "")
            {
                nvarchar33 = dpd_33.Text.Trim();
            }
            if (txt_nvarchar44.Text.Trim() != "")
            {
                nvarchar44 = txt_nvarchar44.Text.Trim();
            }
            else if (dpd_44.Text.Trim() != "")
            {
                nvarchar44 = dpd_44.Text.Trim();
            }
            if (txt_nvarchar55.Text.Trim() != "")
            {
                nvarchar55 = txt_nvarchar55.Text.Trim();
            }
            else if (dpd_55.Text.Trim() != "")
            {
                nvarchar55 = dpd_55.Text.Trim();
            }
            if (txt_nvarchar66.Text.Trim() != "")
            {
                nvarchar66 = txt_nvarchar66.Text.Trim();
            }
            else if (dpd_66.Text.Trim() != "")
            {
                nvarchar66 = dpd_66.Text.Trim();
            }
            if (txt_nvarchar77.Text.Trim() != "")
            {
                nvarchar77 = txt_nvarchar77.Text.Trim();
            }
            else if (dpd_77.Text.Trim() != "")
            {
                nvarchar77 = dpd_77.Text.Trim();
            }
            if (txt_nvarchar88.Text.Trim() != "")
            {
                nvarchar88 = txt_nvarchar88.Text.Trim();
            }
            else if (dpd_88.Text.Trim() != "")
            {
                nvarchar88 = dpd_88.Text.Trim();
            }
            //扩展数据类型
            if (txtD1.Value.Trim() != "")
                date11 = txtD1.Value.Trim();
            // Dates are kept as typed (loadData fills them as yyyy-MM-dd); an empty date selects
            // an update statement below that leaves that date column untouched.
            if (txtD2.Value.Trim() != "")
                date22 = txtD2.Value.Trim();

            #region   保存方式
            // FTP storage: the file goes under the tree node's path and vtfile.ftppath keeps only
            // "/" plus the stored name, relative to that path.
            if (savetype == "ftp")
            {
                // treePath plus the stored ftpPath rebuilds the old file's full location, e.g.
                // "/docs" + "/a.doc" gives "/docs/a.doc".
                treePath = commons.getTotalPath(treeid, savetype);
                string filepath = LDBcon.comClassRetStr("select ftpPath from vtfile where fileno='" + sqlText(selectedfno) + "'", "ftpPath");
                if (hasfile)
                {
                    //存放到FTP路径
                    ftplogin = sysftp.getFtpUserPwd("ftplogin");
                    ftppwd = sysftp.getFtpUserPwd("ftppwd");
                    // The stored name is built by common.conFFname from the file number, the typed
                    // version and the uploaded name.
                    FName = common.conFFname(selectedfno, versionn, FName);
                    fpath = treePath + "/" + FName;//path
                    //同名时先删除旧的FTP文件，否则提交后再删除
                    if (string.Equals(treePath + filepath, fpath, StringComparison.OrdinalIgnoreCase))
                        sysftp.FtpManager(treePath + filepath, ftplogin, ftppwd, "DeleteFile", lblState, "");
                    else
                        oldFtpFile = treePath + filepath;
                    // Deferring the delete of a differently named old file until after commit
                    // means a rolled-back resubmission still finds the old file on the FTP server.
                    // From here FtpPath holds the relative value written to vtfile.ftppath.
                    FtpPath = "/" + FName;

                    // The posted stream is uploaded before the database update runs and closed
                    // right after.
                    Stream FileStream1 = File1.PostedFile.InputStream;
                    // ContentLength is the upload's size in bytes and goes into the bytes column.
                    filesize = File1.PostedFile.ContentLength;//获取文件大小

                    CryptoHelp.uploadfile(fpath, FileStream1);

                    if (FileStream1 != null)
                    {
                        FileStream1.Close();
                        FileStream1 = null;
                    }

                    // Four statement variants cover the date combinations so that an empty date is
                    // never written; a date column left out of a statement keeps its stored value.
                    if (date11 != "" && date22 != "")
                    {
                        strsql = "update vtfile set keywords='{0}',note='{24}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',date2='{22}' where fileno='{23}'";
                        // formatSql doubles quotes in every string argument, and the argument
                        // order must match the placeholder numbers; here {23} is the file number
                        // and {24} the note, so adding a column means renumbering both the text
                        // and the argument list.
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, date22, selectedfno, txt_note.Text.Trim());
                    }
                    else if (date11 != "" && date22 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',note='{23}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, selectedfno, txt_note.Text.Trim());
                    }
                    else if (date22 != "" && date11 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',note='{23}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date2='{21}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date22, selectedfno, txt_note.Text.Trim());
                    }
                    else
                    {
                        strsql = "update vtfile set keywords='{0}',note='{22}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}' where fileno='{21}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, selectedfno, txt_note.Text.Trim());
                    }
                }
                else
                {
                    // Without a new upload the FTP path and byte count are left out, so only
                    // metadata and routing people change.
                    if (date11 != "" && date22 != "")
                    {
                        strsql = "update vtfile set keywords='{0}',note='{22}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',date1='{19}',date2='{20}' where fileno='{21}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), versionn, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, date22, selectedfno, txt_note.Text.Trim());
                    }
                    else if (date11 != "" && date22 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',note='{21}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',date1='{19}' where fileno='{20}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), versionn, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, selectedfno, txt_note.Text.Trim());
                    }
                    else if (date22 != "" && date11 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',note='{21}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',date2='{19}' where fileno='{20}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), versionn, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date22, selectedfno, txt_note.Text.Trim());
                    }
                    else
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',note='{19}' where fileno='{20}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), versionn, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, txt_note.Text.Trim(), selectedfno);
                    }
                }
                // The chosen statement runs on the transaction, so it commits or rolls back with
                // the task and noRightFile changes.
                LDBcon.executeQry(strsql, conn, tran);
            }
            else if (savetype == "database")
            {
                // Database storage: the bytes go into vtfile.fcontents and fpath is set to the
                // empty string.
                if (hasfile)
                {
                    Stream fs = File1.PostedFile.InputStream;
                    // The size is taken from the upload rather than from the bytes read, and is
                    // written to the bytes column.
                    filesize = File1.PostedFile.ContentLength;//获取文件大小

                    if (date11 != "" && date22 != "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',date2='{22}',note='{23}',fcontents={24} where fileno='{25}'";
                        // "@fcontents" contains no quote, so it passes through formatSql unchanged
                        // and lands unquoted in fcontents={24}, turning that slot into a parameter
                        // reference.
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, "", txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, date22, txt_note.Text.Trim(), "@fcontents", selectedfno);
                    }
                    else if (date11 != "" && date22 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',note='{22}',fcontents={23} where fileno='{24}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, "", txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, txt_note.Text.Trim(), "@fcontents", selectedfno);
                    }
                    else if (date22 != "" && date11 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date2='{21}' ,note='{22}',fcontents={23} where fileno='{24}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, "", txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date22, txt_note.Text.Trim(), "@fcontents", selectedfno);
                    }
                    else
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}' ,note='{21}',fcontents={22} where fileno='{23}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, "", txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, txt_note.Text.Trim(), "@fcontents", selectedfno);
                    }
                    // The whole upload is read into memory by CryptoHelp.getStreamBytes and bound
                    // to @fcontents by Fileupload.insertFileToSqlBl2, which runs the update on the
                    // same transaction.
                    Fileupload.insertFileToSqlBl2(strsql, "@fcontents", CryptoHelp.getStreamBytes(fs), conn, tran);
                    if (fs != null)
                    {
                        fs.Close();
                        fs = null;
                    }
                }
                else
                {
                    // Without an upload the content, fpath and bytes columns are not touched.
                    if (date11 != "" && date22 != "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',date1='{19}',date2='{20}',note='{21}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, date22, txt_note.Text.Trim(), selectedfno);
                    }
                    else if (date11 != "" && date22 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',date1='{19}',note='{20}' where fileno='{21}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, txt_note.Text.Trim(), selectedfno);
                    }
                    else if (date22 != "" && date11 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',date2='{19}',note='{20}' where fileno='{21}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date22, txt_note.Text.Trim(), selectedfno);
                    }
                    else
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{11}',nvarchar2='{12}',nvarchar3='{13}',nvarchar4='{14}',nvarchar5='{15}',nvarchar6='{16}',nvarchar7='{17}',nvarchar8='{18}',note='{19}' where fileno='{20}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, txt_note.Text.Trim(), selectedfno);
                    }
                    LDBcon.executeQry(strsql, conn, tran);
                }
            }
            else if (savetype == "folder")
            {
                // Folder storage: the file lives in a server folder reached with Server.MapPath,
                // and vtfile.fPath keeps "/" plus the stored name.
                string filepath = LDBcon.comClassRetStr("select fPath from vtfile where fileno='" + sqlText(selectedfno) + "'", "fPath");
                // From here FtpPath is the tree node's folder path, not an FTP path.
                FtpPath = commons.getTotalPath(treeid, savetype);

                if (hasfile)
                {
                    // The old file's physical path is computed before FtpPath is overwritten with
                    // the new location.
                    oldLocalFile = Server.MapPath(sysftp.cutftpTail(FtpPath) + filepath);
                    FName = common.conFFname(selectedfno, versionn, FName);
                    // sysftp.cutftpTail and sysftp.addftpTail adjust the end of the folder path
                    // before a file name is joined to it.
                    FtpPath = sysftp.addftpTail(FtpPath) + FName;
                    // SaveAs writes the new file before the database update, replacing any file
                    // already saved under the same name.
                    File1.PostedFile.SaveAs(Server.MapPath(FtpPath));
                    // When the old and new paths name the same file ignoring case, oldLocalFile is
                    // cleared so the cleanup after commit does not delete the file just saved.
                    if (string.Equals(oldLocalFile, Server.MapPath(FtpPath), StringComparison.OrdinalIgnoreCase))
                        oldLocalFile = "";
                    filesize = File1.PostedFile.ContentLength;//获取文件大小
                    // Reduced to the relative "/" + name form stored in fpath, the same shape the
                    // FTP branch stores in ftppath.
                    FtpPath = "/" + FName;

                    if (date11 != "" && date22 != "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',date2='{22}',note='{24}' where fileno='{23}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, date22, selectedfno, txt_note.Text.Trim());
                    }
                    else if (date11 != "" && date22 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',note='{23}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, selectedfno, txt_note.Text.Trim());
                    }
                    else if (date22 != "" && date11 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date2='{21}',note='{23}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date22, selectedfno, txt_note.Text.Trim());
                    }
                    else
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes={12},nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',note='{22}' where fileno='{21}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, FtpPath, txt_checker.Text.Trim(), TextBox12.Text.Trim(), filesize, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, selectedfno, txt_note.Text.Trim());
                    }
                }
                else
                {
                    if (date11 != "" && date22 != "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{12}',nvarchar2='{13}',nvarchar3='{14}',nvarchar4='{15}',nvarchar5='{16}',nvarchar6='{17}',nvarchar7='{18}',nvarchar8='{19}',date1='{20}',date2='{21}',note='{22}' where fileno='{23}'";
                        // Argument 11 (the local sector) has no placeholder in these statements,
                        // so the extended attributes start at {12}; keep this offset when editing
                        // either the text or the argument list.
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), sector, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, date22, txt_note.Text.Trim(), selectedfno);
                    }
                    else if (date11 != "" && date22 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{12}',nvarchar2='{13}',nvarchar3='{14}',nvarchar4='{15}',nvarchar5='{16}',nvarchar6='{17}',nvarchar7='{18}',nvarchar8='{19}',date1='{20}',note='{21}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), sector, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date11, txt_note.Text.Trim(), selectedfno);
                    }
                    else if (date22 != "" && date11 == "")
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{12}',nvarchar2='{13}',nvarchar3='{14}',nvarchar4='{15}',nvarchar5='{16}',nvarchar6='{17}',nvarchar7='{18}',nvarchar8='{19}',date2='{20}',note='{21}' where fileno='{22}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), sector, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, date22, txt_note.Text.Trim(), selectedfno);
                    }
                    else
                    {
                        strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',checker='{9}',version='{10}',nvarchar1='{12}',nvarchar2='{13}',nvarchar3='{14}',nvarchar4='{15}',nvarchar5='{16}',nvarchar6='{17}',nvarchar7='{18}',nvarchar8='{19}',note='{20}' where fileno='{21}'";
                        strsql = formatSql(strsql, txtkeyword.Text.Trim(), reloadState, DropDownList1.SelectedItem.Text, dpdpeople.SelectedValue, dpdsend.SelectedValue, txt_approver.Text.Trim(), dpdDel.SelectedValue, dpdupdate.SelectedValue, dpdlend.SelectedValue, txt_checker.Text.Trim(), TextBox12.Text.Trim(), sector, nvarchar11, nvarchar22, nvarchar33, nvarchar44, nvarchar55, nvarchar66, nvarchar77, nvarchar88, txt_note.Text.Trim(), selectedfno);
                    }
                }
                LDBcon.executeQry(strsql, conn, tran);
            }
            #endregion

            #region   noRightFile
            // A non-empty forbidden list means the DataList1 checkboxes define it: every row for
            // the file is deleted and one row is inserted per ticked item, with its ToolTip as the
            // login. An empty list removes every restriction, whatever boxes are ticked.
            if (txt_userlist.Text.Trim() != "")
            {
                CheckBox ck = null;
                strsql = "delete from noRightFile where fileno='" + sqlText(selectedfno) + "'";
                LDBcon.executeQry(strsql, conn, tran);
                for (int i = 0; i < DataList1.Items.Count; i++)
                {
                    ck = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
                    if (ck.Checked)
                    {
                        // cdate gets DateTime.Now as text in the server's culture format; each
                        // other value goes through sqlText.
                        strsql = "insert into noRightFile (fileno, forbidLoginid, adder, cdate) values ('" + sqlText(selectedfno) + "','" + sqlText(ck.ToolTip) + "','" + sqlText(userlogin) + "','" + DateTime.Now + "')";
                        LDBcon.executeQry(strsql, conn, tran);
                    }
                }
            }
            else
            {
                strsql = "delete from noRightFile where fileno='" + sqlText(selectedfno) + "'";
                LDBcon.executeQry(strsql, conn, tran);
            }
            #endregion

            // The success message is set before Commit; if Commit throws, the catch replaces it
            // with the error text.
            lblState.Text = "文件重新提交成功！";
            scuess = true;
            tran.Commit();
        }
        catch (Exception exp)
        {
            // Rollback covers the database writes made on this transaction.
            tran.Rollback();
            lblState.Text = exp.Message;
            scuess = false;
            return;
        }
        finally
        {
            // The connection is closed on both paths, including the early return from the catch.
            conn.Close();
        }
        // Cleanup, notifications and the redirect run only after a commit.
        if (scuess)
        {
            //删除旧文件
            try
            {
                // Old files are deleted outside the transaction with errors ignored, so a failed
                // delete leaves the old file in storage without undoing the resubmission.
                if (oldFtpFile != "")
                    sysftp.FtpManager(oldFtpFile, ftplogin, ftppwd, "DeleteFile", lblState, "");
                if (oldLocalFile != "")
                    System.IO.File.Delete(oldLocalFile);
            }
            catch { }
            //插入消息
            sendMsgToChecker(userlogin, reloadState);
            // The first script reloads the homeLeft frame of the opener's parent and the second
            // sends the opener to notApproved.aspx.
            Response.Write("<script>");
            Response.Write("window.opener.parent['homeLeft'].location='appleft.aspx?a=0';");
            Response.Write("</script>");
            Response.Write("<script>");
            Response.Write("opener.document.location='notApproved.aspx';");
            Response.Write("</script>");
        }
    }
    /// <summary>
    /// Notifies whoever the new state routes to: checkers or approvers through sendMsg, or for
    /// 待发送文件 the selected sender by system message and, when chk_email is ticked, by email. Other
    /// states notify no one. mytext holds the file number that loadData stored.
    /// </summary>
    protected void sendMsgToChecker(string logid, string mr)
    {
        if (mr == "待审核文件")
        {
            sendMsg(logid, txt_checker.Text.Trim(), "待审核文件");
        }
        else if (mr == "待批准文件")
        {
            sendMsg(logid, txt_approver.Text.Trim(), "待批准文件");
        }
        else if (mr == "待发送文件")
        {
            email.sendSystemMsg(dpdsend.SelectedValue.Trim(), logid, "文件发送通知", "文件：" + mytext.Value + "已经创建成功，请您尽快发送。", DateTime.Now, 1);
            if (chk_email.Checked)
            {
                common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快发送。", dpdsend.SelectedValue.Trim(), "文件发送通知", Server.MapPath(LDBcon.xmlPath));
            }
        }
    }
    /// <summary>
    /// Fills the form from the file's vtfile row. Nothing is filled when the session has no login,
    /// and the form stops part-way when the row's state or creator does not allow editing, leaving
    /// a message in lblState. Every exception is swallowed and the connection closed in finally.
    /// </summary>
    protected void loadData(string fileno)
    {
        // mytext keeps the file number for the notification texts built after a resubmit.
        mytext.Value = fileno;
        bool exit = false;
        string strsql = "select * from vtfile where fileno='" + sqlText(fileno) + "'";
        string state = "";
        string creator = "";
        //取登陆人
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        // The default target state comes from the defaultFileState element of the XML config and
        // replaces the stored state in dpdfilestate.
        string defaultstate = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "defaultFileState").Trim();

        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        try
        {
            SqlCommand da = new SqlCommand(strsql, conn);
            SqlDataReader dr = da.ExecuteReader();
            // Each row read overwrites the form fields, so if the file number matched several rows
            // the last one read would win.
            while (dr.Read())
            {
                state = dr["fileState"].ToString().Trim();
                creator = dr["loginid"].ToString().Trim();
                // Same owner and state rule that Button3_Click1 checks again on submit; returning
                // here skips the rest, and the finally still closes the connection.
                if (!(state == "审批未通过" && creator == loginid))
                {
                    lblState.Text = "文件状态错误或没有修改权限";
                    return;
                }

                // Text1 holds name plus extension, which Button3_Click1 compares with the uploaded
                // file's name.
                Text1.Value = dr["fname"].ToString().Trim() + "." + dr["ftype"].ToString().Trim();
                // The radio buttons only show the storage mode; Button3_Click1 reads saveWay from
                // the database, not from these controls.
                if (dr["saveWay"].ToString().Trim().ToLower() == "database")
                {
                    Radio1.Checked = true;
                }
                else if (dr["saveWay"].ToString().Trim().ToLower() == "ftp")
                {
                    Radio2.Checked = true;
                }
                else if (dr["saveWay"].ToString().Trim().ToLower() == "folder")
                {
                    Radio3.Checked = true;
                }
                // Department choices come from the 部门 entries of dataDetails, with the stored
                // sector passed for selection.
                LDBconTow.dropdownlistBind2(DropDownList1, "namevalue", dr["sector"].ToString().Trim(), "select distinct nameValue from dataDetails where dataname='部门' ", 1);
                LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", dr["people"].ToString().Trim(), "select  uname,loginid,dept from vtuser where state=1 order by dept");
                TextBox12.Text = dr["version"].ToString().Trim();
                txt_checker.Text = dr["checker"].ToString().Trim();
                txt_approver.Text = dr["approver"].ToString().Trim();

                // common.loginToName turns the stored checker and approver login lists into names
                // for display.
                txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim());
                txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim());

                string lid = dr["sender"].ToString().Trim();
                // Sender and the other approver drop-downs offer only users with approverYes=1,
                // each given the stored login for selection.
                LDBconTow.dropdownlistBind(dpdsend, "uname", "loginid", lid, "select  uname,loginid from vtuser where approverYes=1");
                lid = dr["updateapprover"].ToString().Trim();
                LDBconTow.dropdownlistBind(dpdupdate, "uname", "loginid", lid, "select  uname,loginid from vtuser where approverYes=1");
                lid = dr["lendapprover"].ToString().Trim();
                LDBconTow.dropdownlistBind(dpdlend, "uname", "loginid", lid, "select uname,loginid from vtuser where approverYes=1");
                lid = dr["delapprover"].ToString().Trim();
                LDBconTow.dropdownlistBind(dpdDel, "uname", "loginid", lid, "select uname,loginid from vtuser where approverYes=1");
                lid = dr["loginid"].ToString().Trim();
                LDBconTow.dropdownlistBind(DropDownList2, "uname", "loginid", lid, "select uname,loginid from vtuser where approverYes=1");
                // The target state is reset to the configured default instead of showing the
                // stored 审批未通过.
                dpdfilestate.Text = defaultstate;
                txtTreeName.Text = dr["treeName"].ToString().Trim();
                // Keywords are preset to the file name rather than loaded from the row.
                txtkeyword.Text = Text1.Value;
                txt_note.Text = dr["note"].ToString().Trim();

                // Each attribute's display name is read separately from user_adds; an empty name
                // hides that attribute's inputs below.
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

                string strlist = "";
                string nvarchar = "";
                //页面中显示出来的（扩展属性名称）
                if (nvarchar1 == "")
                {
                    dpd_11.Visible = false;
                    txt_nvarchar11.Visible = false;
                }
                else
                {
                    lbl11_showname.Text = nvarchar1;
                    lbl11_showname.Visible = true;

                    // drop_yes=1 makes the attribute a drop-down bound to the data dictionary
                    // named in datadic_name, ordered by orderid, with a blank item added first and
                    // the stored value passed along; otherwise the stored value goes into the text
                    // box.
                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar1' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar11.Visible = false;
                        dpd_11.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar1' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar1"].ToString().Trim();
                        dpd_11.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_11, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_11.Visible = false;
                        txt_nvarchar11.Text = dr["nvarchar1"].ToString().Trim();
                    }
                }
                // The same pattern repeats for attributes 2 to 8, each with its own label, text
                // box and drop-down.
                if (nvarchar2 == "")
                {
                    dpd_22.Visible = false;
                    txt_nvarchar22.Visible = false;
                }
                else
                {
                    lbl22_showname.Text = nvarchar2;
                    lbl22_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar2' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar22.Visible = false;
                        dpd_22.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar2' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar2"].ToString().Trim();
                        dpd_22.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_22, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_22.Visible = false;
                        txt_nvarchar22.Text = dr["nvarchar2"].ToString().Trim();
                    }
                }
                if (nvarchar3 == "")
                {
                    dpd_33.Visible = false;
                    txt_nvarchar33.Visible = false;
                }
                else
                {
                    lbl33_showname.Text = nvarchar3;
                    lbl33_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar3' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar33.Visible = false;
                        dpd_33.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar3' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar3"].ToString().Trim();
                        dpd_33.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_33, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_33.Visible = false;
                        txt_nvarchar33.Text = dr["nvarchar3"].ToString().Trim();
                    }
                }
                if (nvarchar4 == "")
                {
                    dpd_44.Visible = false;
                    txt_nvarchar44.Visible = false;
                }
                else
                {
                    lbl44_showname.Text = nvarchar4;
                    lbl44_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar4' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar44.Visible = false;
                        dpd_44.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar4' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar4"].ToString().Trim();
                        dpd_44.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_44, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_44.Visible = false;
                        txt_nvarchar44.Text = dr["nvarchar4"].ToString().Trim();
                    }
                }
                if (nvarchar5 == "")
                {
                    dpd_55.Visible = false;
                    txt_nvarchar55.Visible = false;
                }
                else
                {
                    lbl55_showname.Text = nvarchar5;
                    lbl55_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar5' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar55.Visible = false;
                        dpd_55.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar5' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar5"].ToString().Trim();
                        dpd_55.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_55, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_55.Visible = false;
                        txt_nvarchar55.Text = dr["nvarchar5"].ToString().Trim();
                    }
                }
                if (nvarchar6 == "")
                {
                    dpd_66.Visible = false;
                    txt_nvarchar66.Visible = false;
                }
                else
                {
                    lbl66_showname.Text = nvarchar6;
                    lbl66_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar6' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar66.Visible = false;
                        dpd_66.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar6' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar6"].ToString().Trim();
                        dpd_66.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_66, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_66.Visible = false;
                        txt_nvarchar66.Text = dr["nvarchar6"].ToString().Trim();
                    }
                }
                if (nvarchar7 == "")
                {
                    dpd_77.Visible = false;
                    txt_nvarchar77.Visible = false;
                }
                else
                {
                    lbl77_showname.Text = nvarchar7;
                    lbl77_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar7' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar77.Visible = false;
                        dpd_77.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar7' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar7"].ToString().Trim();
                        dpd_77.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_77, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_77.Visible = false;
                        txt_nvarchar77.Text = dr["nvarchar7"].ToString().Trim();
                    }
                }
                if (nvarchar8 == "")
                {
                    dpd_88.Visible = false;
                    txt_nvarchar88.Visible = false;
                }
                else
                {
                    lbl88_showname.Text = nvarchar8;
                    lbl88_showname.Visible = true;

                    exit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar8' and drop_yes=1");
                    if (exit)
                    {
                        txt_nvarchar88.Visible = false;
                        dpd_88.Visible = true;
                        strlist = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar8' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        nvarchar = dr["nvarchar8"].ToString().Trim();
                        dpd_88.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_88, "namevalue", "namevalue", nvarchar, strlist);
                    }
                    else
                    {
                        dpd_88.Visible = false;
                        txt_nvarchar88.Text = dr["nvarchar8"].ToString().Trim();
                    }
                }
                // Date attributes have no drop-down variant; when configured, a stored date is
                // shown as yyyy-MM-dd and an empty one leaves the input blank.
                if (date1 == "")
                {
                    date_11.Visible = false;
                }
                else
                {
                    lbldate1_showname.Visible = true;
                    lbldate1_showname.Text = date1;

                    if (dr["date1"].ToString().Trim() != "")
                    {
                        // Convert.ToDateTime turns the stored value into a date so the yyyy-MM-dd
                        // pattern can be applied.
                        txtD1.Value = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(dr["date1"]));
                    }
                }
                if (date2 == "")
                {
                    date_22.Visible = false;
                }
                else
                {
                    lbldate2_showname.Visible = true;
                    lbldate2_showname.Text = date2;

                    if (dr["date2"].ToString().Trim() != "")
                    {
                        txtD2.Value = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(dr["date2"]));
                    }
                }
            }
            dr.Close();
        }
        catch { }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// Closes the popup by writing a script into the response.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {

        Response.Write("<script language:javascript>javascript:window.close();</script>");
    }
    /// <summary>
    /// Keeps txt_userlist, the ';'-joined names of forbidden users, in step with a ticked or
    /// unticked DataList1 box, whose ToolTip is the login id.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ck = (CheckBox)sender;
        string oldpath = txt_userlist.Text.Trim();
        if (ck.Checked)
        {
            oldpath = checkContains(oldpath, ck.ToolTip.Trim(), ';');
        }
        else if (!ck.Checked)
        {
            oldpath = removeOneLoginid(oldpath, ck.ToolTip.Trim(), ';');
        }
        txt_userlist.Text = oldpath;
    }
    /// <summary>
    /// Prepends the user name for login sun to mother unless a name already in mother maps back to
    /// sun, in which case mother comes back unchanged. Example: mother "N1;N2" with sun L3 and no
    /// match gives "N3;N1;N2"; an empty mother gives just "N3" with no separator. Each name in
    /// mother costs one lookup in vtUser.
    /// </summary>
    protected string checkContains(string mother, string sun, char tag)
    {
        string[] list1 = mother.Split(tag);
        string logintemp = "";
        if (mother.Trim() == "")
        {
            return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlText(sun) + "'", "uname");
        }
        else
        {
            foreach (string str in list1)
            {
                logintemp = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlText(str.Trim()) + "'", "loginid");
                if (sun == logintemp)
                {
                    return mother;
                }
            }
        }
        return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlText(sun) + "'", "uname") + ";" + mother;
    }
    /// <summary>
    /// Rebuilds mother without the names whose login equals sun, prepending each kept name, so the
    /// order is reversed and a trailing ';' appears: "N1;N2;N3" minus L2 gives "N3;N1;". Empty
    /// segments are dropped.
    /// </summary>
    protected string removeOneLoginid(string mother, string sun, char tag)
    {
        string[] list1 = mother.Split(tag);
        string motemp = "";
        string logtemp = "";
        foreach (string str in list1)
        {
            if (str.Trim() != "")
            {
                logtemp = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlText(str.Trim()) + "'", "loginid");
                if (logtemp != sun)
                {
                    motemp = str + ";" + motemp;
                }
            }
        }
        return motemp;
    }
    /// <summary>
    /// Sends a system message, and an email when chk_email is ticked, to the logins in loginList.
    /// The separator picks the mode: ';' notifies every listed login and '&gt;' only the first
    /// non-empty one, so "a&gt;b&gt;c" reaches only a. A list with neither is treated as one login,
    /// and ';' wins when both appear.
    /// </summary>
    protected void sendMsg(string logid, string loginList, string fstate)
    {
        // The 20-slot array is replaced by the Split result before it is used.
        string[] liststr = new string[20];
        char tag = '$';
        if (loginList.Contains(";"))
        {
            tag = ';';
        }
        else if (loginList.Contains(">"))
        {
            tag = '>';
        }
        string infmsg = "";
        string infmsg_email = "";
        // Only the review and approval states set a subject and verb; sendMsgToChecker calls this
        // method with no other state.
        if (fstate == "待审核文件")
        {
            infmsg = "文件审核通知";
            infmsg_email = "审核";
        }
        else if (fstate == "待批准文件")
        {
            infmsg = "文件批准通知";
            infmsg_email = "批准";
        }

        if (tag == ';')
        {
            // Empty pieces, such as the one after a trailing ';', are skipped below.
            liststr = loginList.Split(tag);
            foreach (string str in liststr)
            {
                if (str.Trim() != "")
                {
                    email.sendSystemMsg(str.Trim(), logid, infmsg, "文件：" + mytext.Value + "已经创建成功，请您尽快" + infmsg_email + "。", DateTime.Now, 1);
                    if (chk_email.Checked)
                    {
                        common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + infmsg_email + "。", str.Trim(), infmsg, Server.MapPath(LDBcon.xmlPath));
                    }
                }
            }
        }
        else if (tag == '>')
        {
            liststr = loginList.Split(tag);
            foreach (string str in liststr)
            {
                if (str.Trim() != "")
                {
                    if (str.Trim() != "")
                    {
                        email.sendSystemMsg(str.Trim(), logid, infmsg, "文件：" + mytext.Value + "已经创建成功，请您尽快" + infmsg_email + "。", DateTime.Now, 1);
                        if (chk_email.Checked)
                        {
                            common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + infmsg_email + "。", str.Trim(), infmsg, Server.MapPath(LDBcon.xmlPath));
                        }
                        // break stops after the first login of a '>' chain, so later logins in the
                        // chain are not notified here.
                        break;
                    }
                }
            }
        }
        else
        {
            // A single login with no separator is notified only when it is not blank.
            if (loginList.Trim() != "")
            {
                email.sendSystemMsg(loginList.Trim(), logid, infmsg, "文件：" + mytext.Value + "已经创建成功，请您尽快" + infmsg_email + "。", DateTime.Now, 1);
                if (chk_email.Checked)
                {
                    common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + infmsg_email + "。", loginList.Trim(), infmsg, Server.MapPath(LDBcon.xmlPath));
                }
            }
        }
    }
    /// <summary>
    /// Opens the picker popup for checkers; lbl_checker's text 审核人 tells btn_set_Click which field
    /// to fill.
    /// </summary>
    protected void btn_checker_Click(object sender, EventArgs e)
    {
        string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(sqlstr);
        lbl_checker.Text = "审核人";
        //显示菜单
        menu3.Visible = true;
    }
    /// <summary>
    /// Opens the same picker for approvers; the label text 批准人 routes the result to txt_approver.
    /// </summary>
    protected void btn_approver_Click(object sender, EventArgs e)
    {
        string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(sqlstr);
        lbl_checker.Text = "批准人";
        //显示菜单
        menu3.Visible = true;
    }
    /// <summary>
    /// Same binding as getlist but for DataList2, whose chk_selectUser boxes carry login ids in
    /// their ToolTip.
    /// </summary>
    private void getlist2(string sqlstr)
    {
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = sqlstr;
        DataList2.DataSource = SqlDataSource2;
        DataList2.DataBind();
    }
    /// <summary>
    /// Closes the picker and clears its selection without touching the checker or approver fields.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {//关闭弹出列表
        txb_selectedUsers.Text = "";
        txb_checker.Text = "";
        menu3.Visible = false;
    }
    /// <summary>
    /// radiob1 selects '&gt;' mode; switching to it converts ';' separators in both picker boxes,
    /// e.g. "a;b" becomes "a&gt;b". Nothing is converted while txb_checker is empty.
    /// </summary>
    protected void radiob1_CheckedChanged(object sender, EventArgs e)
    {
        //切换分隔符
        radiob2.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            //替换分隔符
            txb_checker.Text = txb_checker.Text.Trim().Replace(';', '>');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace(';', '>');
        }
    }
    /// <summary>
    /// radiob2 selects ';' mode and converts '&gt;' separators back, e.g. "a&gt;b" becomes "a;b",
    /// again only when txb_checker is not empty.
    /// </summary>
    protected void radiob2_CheckedChanged(object sender, EventArgs e)
    {
        radiob1.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace('>', ';');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace('>', ';');
        }
    }
    /// <summary>
    /// Appends or removes the clicked user's login in txb_selectedUsers with the current mode's
    /// separator, then refreshes the names shown in txb_checker. Ticking a then b in '&gt;' mode
    /// gives "a&gt;b"; unticking hands the removal to common.removeLogin. If neither radio is
    /// checked nothing changes.
    /// </summary>
    protected void chk_selectUser_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox c = sender as CheckBox;
        if (radiob1.Checked)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (c.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ">" + c.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), c.ToolTip.Trim(), '>');
                }
            }
            else
            {
                if (c.Checked)
                {
                    txb_selectedUsers.Text = c.ToolTip.Trim();
                }
            }
            // txb_checker shows names only; txb_selectedUsers holds the logins that btn_set_Click
            // copies.
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
        else if (radiob2.Checked)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (c.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ";" + c.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), c.ToolTip.Trim(), ';');
                }
            }
            else
            {
                if (c.Checked)
                {
                    txb_selectedUsers.Text = c.ToolTip.Trim();
                }
            }
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
    }
    /// <summary>
    /// Copies the picked login list into txt_checker or txt_approver depending on lbl_checker,
    /// resolves names with the mode's separator, then clears and hides the picker. The separator
    /// left in the list later decides in sendMsg whether one or all users are notified.
    /// </summary>
    protected void btn_set_Click(object sender, EventArgs e)
    {
        // '>' is also the result when neither radio is checked.
        char tag='>';
        if (radiob1.Checked)
        {
            tag = '>';
        }
        else if (radiob2.Checked)
        {
            tag = ';';
        }
        if (lbl_checker.Text == "审核人")
        {
            txt_checker.Text = txb_selectedUsers.Text;
            txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim(), tag);
        }
        else if (lbl_checker.Text == "批准人")
        {
            txt_approver.Text = txb_selectedUsers.Text;
            txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim(), tag);
        }
        txb_selectedUsers.Text = "";
        txb_checker.Text = "";
        menu3.Visible = false;
    }
    /// <summary>
    /// Clears the picker text and unticks every chk_selectUser in DataList2; the popup stays open.
    /// </summary>
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        txb_checker.Text = "";
        txb_selectedUsers.Text="";
        CheckBox ck = null;
        for (int i = 0; i < DataList2.Items.Count; i++)
        {
            ck = (CheckBox)DataList2.Items[i].FindControl("chk_selectUser");
            if (ck.Checked)
            {
                ck.Checked = false;
            }
        }
    }
    /// <summary>
    /// Restricts the people drop-down to approverYes=1 users of the chosen department, with no user
    /// passed for selection; an empty department leaves the list unchanged.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        string depstr;
        depstr = DropDownList1.Text.Trim();
        if (depstr != "")
        {
            string qrystr = "select * from vtuser where approverYes=1 and dept='" + sqlText(depstr) + "' order by dept";
            LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", "", qrystr);
        }
    }
    /// <summary>
    /// Doubles single quotes so a value stays inside a T-SQL string literal, e.g. a'b becomes a''b;
    /// null becomes the empty string.
    /// </summary>
    private static string sqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    /// <summary>
    /// Returns the parsed integer, or 0 when the value is null, empty, non-numeric or outside the
    /// int range, because int.TryParse sets its out value to 0 on failure.
    /// </summary>
    private static int sqlId(string value)
    {
        int id;
        int.TryParse(value, out id);
        return id;
    }
    /// <summary>
    /// Escapes single quotes in string arguments, then fills the placeholders with string.Format.
    /// Non-strings such as the int byte count are formatted unchanged, and the format text must
    /// already hold the quotes around text slots, as in keywords='{0}'. The args array is changed
    /// in place.
    /// </summary>
    private static string formatSql(string format, params object[] args)
    {
        for (int n = 0; n < args.Length; n++)
        {
            if (args[n] is string)
            {
                args[n] = ((string)args[n]).Replace("'", "''");
            }
        }
        return string.Format(format, args);
    }
}
