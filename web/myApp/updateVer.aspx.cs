/*
 * Runs a popup page that lets the user who applied for a file upload a new version of it.
 * Page_Load checks the session and that the fileapp row named by the id query value belongs to the
 * current login, then gettext fills the form from the matching vtfile row. Button1_Click validates
 * the form and reads the current vtfile row. It stores the upload by that row's saveway (ftp,
 * database or folder), records or deletes the previous version, and updates vtfile, fileapp and
 * the approval queue in one transaction. It then notifies the next checker or approver and
 * refreshes the opener. The other handlers drive the user picker shown in menu3.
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
using System.IO;

public partial class Document_updateVer : System.Web.UI.Page
{
    /// <summary>
    /// A missing session writes script that sends the opener window to relogin.aspx and closes this
    /// window, rather than redirecting this page.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        if (Session["LoginID"] == null )
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        // The ownership check and form filling run only on the first request; postbacks rely on
        // the checks inside Button1_Click.
        if (!IsPostBack)
        {


            string currentloginid = Session["loginid"].ToString().Trim();

            // Without an id in the query string the first load stops here, leaving the form empty.
            if (Request.QueryString["id"] == null)
            {
                return;
            }
            // Only the login recorded as lenderid on the fileapp row may change the file; anyone
            // else gets the message and a script that closes the window. queryId turns a
            // non-numeric id into 0.
            string tempLenderid = LDBcon.comClassRetStr("select lenderid from fileapp where id=" + queryId(), "lenderid").Trim();

            if (tempLenderid != currentloginid)
            {
                Label1.Text = "提示：您没有文件修改权限!";
                Label1.Visible = true;
                Response.Write("<script>");
                Response.Write("window.close();");
                Response.Write("</script>");
                return;
            }

            gettext();
            TxtPeople2.Text = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + sqlQuote(currentloginid) + "'", "uname");
            TextBox3.Focus();
            // radiob1 selected makes '>' the separator used by the user picker.
            radiob1.Checked = true;

        }
        // Set on every request, postbacks included, so pressing Enter submits through Button1.
        this.Form.DefaultButton = "Button1"; 
      
    }
    /// <summary>
    /// Fills the form from the vtfile row whose fileno is taken from the fileapp row, then applies
    /// two config switches. A missing row shows a message, a read error is caught and reported
    /// through Label1, and the connection is closed in finally either way.
    /// </summary>
    protected void gettext()
    {
        string sqlstr = "";
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }

        string tempno = LDBcon.comClassRetStr("select fileno from fileApp where id=" + queryId(), "fileno");
        // Binds uname as text and loginid as value for users whose state is 1, passing the current
        // login along.
        LDBconTow.dropdownlistBind(DropDownList1, "uname", "loginid", loginid, "select  uname,loginid from vtuser where state=1 ");


        SqlConnection thecon = LDBcon.getcon();
        sqlstr = "select ftype,fname,version,saveway,fileno,treeid,checker,approver from vtfile where fileno=@fileno";
        SqlCommand thecom = new SqlCommand(sqlstr, thecon);
        thecom.CommandType = CommandType.Text;
        addParam(thecom, "@fileno", tempno);
        try
        {
            thecon.Open();
            SqlDataReader thedr = thecom.ExecuteReader();
            if (thedr.Read())
            {

                TextBox1.Text = thedr["fileno"].ToString();
                // TextBox2 holds name plus extension, e.g. fname plan and ftype doc give plan.doc;
                // Button1_Click later compares the uploaded file name against it.
                TextBox2.Text = thedr["fname"].ToString() + "." + thedr["ftype"].ToString();
                TxtOldVer.Text = thedr["version"].ToString().Trim();
                txt_checker.Text = thedr["checker"].ToString().Trim();
                txt_approver.Text = thedr["approver"].ToString().Trim();
                // Checker and approver may hold one login or a list joined by '>' or ';';
                // loginToName turns either form into names.
                txt_checker_name.Text = loginToName(txt_checker.Text);
                txt_approver_name.Text = loginToName(txt_approver.Text);
            }
            else
            {
                Label1.Text = "提示：文件不存在!";
                Label1.Visible = true;
            }
            thedr.Close();
        }
        catch
        {
            Label1.Text = "提示：文件记录绑定错误";
            Label1.Visible = true;
        }
        finally
        {
            thecon.Close();
        }

        // With EAafterUpdate true the approval step is forced on and the user cannot switch it
        // off.
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "EAafterUpdate").Trim().ToLower() == "true")
        {
            chk_EAYes.Checked = true;
            chk_EAYes.Enabled = false;
        }
        // With saveOldVer true, chk_saveOld stays at the state it already has and cannot be
        // changed.
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "saveOldVer").Trim().ToLower() == "true")
        {
            chk_saveOld.Enabled = false;
        }
    }
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Closes the popup without saving anything.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");
    }
    /// <summary>
    /// Validates the form, then replaces the file. Checks run in this order, and each failure sets
    /// Label1 and returns before anything is written: session, file name, new version, checker or
    /// approver for the chosen state, uploaded file, ownership, name match, then name and
    /// storage-path rules.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        string loginid = "";
        if (Session["loginid"] != null)
            loginid = Session["loginid"].ToString();
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }

        string s = "";
        // Read once here; it decides below whether a new version number is mandatory.
        s = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "ChangeVerWhenUpdate").Trim().ToLower();

        if (TextBox2.Text.Trim() == "")
        {
            Label1.Text = "提示：文件名称不能为空!";
            Label1.Visible = true;
            TextBox2.Focus();
            return;
        }
        if (s == "true")
        {
            // With ChangeVerWhenUpdate true the new version must be non-empty and differ from
            // TxtOldVer after trimming, e.g. old 1.0 and new 1.0 is rejected.
            if ((TextBox3.Text.Trim() == "") || (TextBox3.Text.Trim() == TxtOldVer.Text.Trim()))
            {
                Label1.Text = "提示：请输入新版本号!";
                Label1.Visible = true;
                TextBox3.Focus();
                return;
            }
        }
        // Requirements follow the chosen initial state: pending-check needs a checker, and also an
        // approver when asOnfileAfterCheck is false; pending-approval needs an approver. Without
        // chk_EAYes nothing is checked here.
        if (chk_EAYes.Checked)
        {
            if (dpdfilestate.Text.Trim() == "待审核文件")
            {
                if (txt_checker.Text.Trim() == "")
                {
                    Label1.Text = "提示：文件审核人不能为空!";
                    Label1.Visible = true;
                    return;
                }
                if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "asOnfileAfterCheck").Trim().ToLower() == "false")
                {
                    if (txt_approver.Text.Trim() == "")
                    {
                        Label1.Text = "提示：文件批准人不能为空!";
                        Label1.Visible = true;
                        return;
                    }
                }

            }
            else if (dpdfilestate.Text.Trim() == "待批准文件")
            {
                if (txt_approver.Text.Trim() == "")
                {
                    Label1.Text = "提示：文件批准人不能为空!";
                    Label1.Visible = true;
                    return;
                }
            }
        }

        int filesize;
        string filename;
        // An empty FileName means no file was chosen in File1.
        if (File1.PostedFile.FileName == "")
        {
            Label1.Text = "提示：最新文件不能为空!";
            Label1.Visible = true;
            File1.Focus();
            return;
        }

        // Ownership is checked again on submit because postbacks skip the check in Page_Load.
        string lenderid = LDBcon.comClassRetStr("select lenderid from fileapp where id=" + queryId(), "lenderid").Trim();
        if (lenderid != loginid.Trim())
        {
            Label1.Text = "提示：您没有文件修改权限!";
            Label1.Visible = true;
            return;
        }

        string fileno = LDBcon.comClassRetStr("select fileno from fileApp where id=" + queryId(), "fileno");
        filesize = File1.PostedFile.ContentLength;
        filename = File1.PostedFile.FileName;
        // Keeps only the text after the last backslash, so C:\docs\plan.doc becomes plan.doc; a
        // name without a backslash is kept whole because LastIndexOf returns -1.
        filename = filename.Substring(filename.LastIndexOf("\\") + 1);
        string fileTail = common.FileTail(filename);
        string fileShortName = common.cutFileTail(filename);
        string oldFileName = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlQuote(fileno) + "'", "fname");
        string newFileName = TextBox2.Text.Trim();

        // Unless chk_sameName is checked, the uploaded name must equal TextBox2 ignoring case and
        // surrounding spaces, e.g. Plan.DOC matches plan.doc.
        if (!chk_sameName.Checked)
        {
            if (filename.ToLower().Trim() != newFileName.ToLower().Trim())
            {
                Label1.Text = "错误：文件名称不相符!";
                Label1.Visible = true;
                return;
            }
        }

        string strsql = "";        
        string filestateDrop = "";
        // Without the approval option the new version goes straight to the filed state and no
        // approval queue entry is added later.
        if (chk_EAYes.Checked)
        {
            filestateDrop = dpdfilestate.Text.Trim();
        }
        else
        {
            filestateDrop = "已归档文件";
        }
        string oldffname = "";
        string oldftppath = "";
        string oldfpath = "";
        string oldsavefile = "";
        string oldpeople = "";
        string newversion = "";
        string savefile = "";
        string remoteFileName = "";
        string oldsaveway = "";
        string oldTreeid = "";
        string oldFileType = "";
        string oldBytes = "";
        string folderDir = "";
        string ftpDir = "";
        string cdate = "";
        string checker = txt_checker.Text.Trim();
        string approver = txt_approver.Text.Trim();

        SqlConnection thecon = LDBcon.getcon();
        SqlCommand thecom = new SqlCommand("select checker,approver, ftype,bytes,fname,ffname,version,people,ftppath,fpath,saveway,fileno,treeid,cdate from vtfile where fileno=@fileno", thecon);
        thecom.CommandType = CommandType.Text;
        addParam(thecom, "@fileno", fileno);
        SqlDataReader thedr;
        // Reads the current row; if several rows share the fileno, the last one read wins. The
        // storage directory comes from treeid only for ftp and folder rows. An empty treeid, or an
        // error swallowed here, leaves the values empty, and the path check below then rejects the
        // request.
        try
        {
            thecon.Open();
           
            thedr = thecom.ExecuteReader();
            while (thedr.Read())
            {
                oldffname = thedr["ffname"].ToString().Trim();

                string oldversion = thedr["version"].ToString().Trim();
                oldpeople = thedr["people"].ToString().Trim();                
                oldBytes = thedr["bytes"].ToString().Trim();
                oldsaveway = thedr["saveWay"].ToString().Trim().ToLower();
                oldFileType = thedr["ftype"].ToString().Trim().ToLower();
                oldTreeid = thedr["treeid"].ToString().Trim();
                cdate=thedr["cdate"].ToString().Trim();
               

                if (oldsaveway == "ftp")
                {
                    oldftppath = thedr["ftppath"].ToString();

                    if (oldTreeid != "")
                        ftpDir = commons.getTotalPath(thedr["treeid"].ToString(), "ftp");
                }
                else if (oldsaveway == "folder")
                {
                    oldfpath = thedr["fpath"].ToString();
                    if (oldTreeid != "")
                        folderDir = commons.getTotalPath(thedr["treeid"].ToString(), "folder");
                }                
            }
            thedr.Close();
            thedr = null;
        }
        catch
        {

        }
        finally
        {
            thecon.Close();
            thecon = null;
        }

        // Grouped as (not database and bad version or name) or (folder and script extension). For
        // ftp and folder storage, characters invalid in file names and a backslash in the version
        // are refused, since both go into the stored name; folder storage also refuses script
        // extensions, e.g. report.aspx.
        if (oldsaveway != "database" && (TextBox3.Text.Trim().IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || TextBox3.Text.IndexOf('\\') >= 0 || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) || (oldsaveway == "folder" && isScriptTail(filename)))
        {
            Label1.Text = "错误：版本号或文件名称不合法!";
            Label1.Visible = true;
            return;
        }
        // Continues only for ftp with a resolved directory, database, or folder with a resolved
        // directory; this also ensures one of the three update prefixes below is always chosen.
        if (!((oldsaveway == "ftp" && ftpDir != "") || oldsaveway == "database" || (oldsaveway == "folder" && folderDir != "")))
        {
            Label1.Text = "提示：文件存储路径错误!";
            Label1.Visible = true;
            return;
        }

        SqlConnection con = LDBcon.getcon();
        SqlTransaction tran = null;
        bool isUpdateSuccess = false;
       
        try
        {
            con.Open();
            // All database writes below share this serializable transaction, so the vtfile update,
            // fileapp state change and approval queue change commit or roll back together.
            tran = con.BeginTransaction(IsolationLevel.Serializable);            
            newversion = TextBox3.Text.Trim();
            // Stored name built by conFFname from file number, new version and the uploaded short
            // name with its extension.
            savefile = common.conFFname(fileno, newversion, fileShortName + "." + fileTail);
            if (oldsaveway == "ftp")
            {
                // Uploads the stream to the tree's FTP directory under the stored name.
                CryptoHelp.uploadfile(sysftp.addftpTail(ftpDir) + savefile, File1.PostedFile.InputStream);
            }
            else if (oldsaveway == "database")
            {
                // For database storage the old bytes must be copied into oldversion before
                // fcontents is overwritten, so it happens here; the archive block below does
                // nothing for database.
                if (!chk_saveOld.Checked)
                {
                    thecom = new SqlCommand("select fcontents from vtfile where fileno=@fileno", con, tran);
                    thecom.CommandType = CommandType.Text;
                    addParam(thecom, "@fileno", fileno);
                    thedr = thecom.ExecuteReader();
                    byte[] saveContent = null;
                    if (thedr.Read())
                    {
                        // GetBytes with a null buffer returns the field length, which sizes the
                        // array before the second call copies the bytes.
                        saveContent = new byte[thedr.GetBytes(0, 0, null, 0, int.MaxValue)];
                        thedr.GetBytes(0, 0, saveContent, 0, saveContent.Length);
                    }
                    thedr.Close();

                    strsql = "insert into oldversion (bytes, ftype,fileno,fname,ffname,version,cdate,udate,people,people2,memo,saveWay,fcontents) values (";
                    strsql = strsql + "@bytes,@ftype,@fileno,@fname,@ffname,@version,@cdate,@udate,@people,@people2,@memo,'database',";
                    strsql = strsql + "@fcontents)";
                    thecom = new SqlCommand(strsql, con, tran);
                    thecom.CommandType = CommandType.Text;
                    addParam(thecom, "@bytes", oldBytes);
                    addParam(thecom, "@ftype", oldFileType);
                    addParam(thecom, "@fileno", fileno);
                    addParam(thecom, "@fname", oldFileName);
                    addParam(thecom, "@ffname", oldffname);
                    addParam(thecom, "@version", TxtOldVer.Text.Trim());
                    addParam(thecom, "@cdate", cdate);
                    addParam(thecom, "@udate", DateTime.Now.Date.ToString());
                    addParam(thecom, "@people", oldpeople);
                    addParam(thecom, "@people2", loginid);
                    addParam(thecom, "@memo", TxtMemo.Text.Trim());
                    SqlParameter parameter = new SqlParameter("@fcontents ", SqlDbType.Image, saveContent.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, saveContent);
                    thecom.Parameters.Add(parameter);
                    thecom.ExecuteNonQuery();
                }


                Stream input1 = File1.PostedFile.InputStream;
                // Overwrites fcontents with the uploaded bytes inside the same transaction.
                Fileupload.insertFileToSqlBl("update vtFile set fcontents=@content where fileno='" + sqlQuote(fileno.Trim()) + "'", "@content", CryptoHelp.getStreamBytes(input1), con, tran);
            }
            else if (oldsaveway == "folder")
            {
                // Folder storage saves the upload under the mapped tree directory with the stored
                // name.
                File1.PostedFile.SaveAs(Server.MapPath(sysftp.addftpTail(folderDir) + savefile));
            }

            //如果保留老版本
            if (!chk_saveOld.Checked)
            {
                if (oldsaveway == "ftp")
                {
                    oldsavefile = oldftppath;
                    strsql = "insert into oldversion (fileno,fname,ffname,version,ftppath,cdate,udate,people,people2,memo,saveWay,ftype,bytes) values (";
                    strsql = strsql + "@fileno,@fname,@ffname,@version,@path,@cdate,@udate,@people,@people2,@memo,'ftp',@ftype,@bytes)";
                    thecom = new SqlCommand(strsql, con, tran);
                    thecom.CommandType = CommandType.Text;
                    addParam(thecom, "@fileno", fileno);
                    addParam(thecom, "@fname", oldFileName);
                    addParam(thecom, "@ffname", oldffname);
                    addParam(thecom, "@version", TxtOldVer.Text.Trim());
                    addParam(thecom, "@path", oldsavefile);
                    addParam(thecom, "@cdate", cdate);
                    addParam(thecom, "@udate", DateTime.Now.Date.ToString());
                    addParam(thecom, "@people", oldpeople);
                    addParam(thecom, "@people2", loginid);
                    addParam(thecom, "@memo", TxtMemo.Text.Trim());
                    addParam(thecom, "@ftype", oldFileType);
                    addParam(thecom, "@bytes", oldBytes);
                    thecom.ExecuteNonQuery();

                }
                else if (oldsaveway == "database")
                {
                }
                else if (oldsaveway == "folder")
                {
                    oldsavefile = oldfpath;
                    strsql = "insert into oldversion (bytes,fileno,fname,ffname,version,fpath,cdate,udate,people,people2,memo,saveWay,ftype) values (";
                    strsql = strsql + "@bytes,@fileno,@fname,@ffname,@version,@path,@cdate,@udate,@people,@people2,@memo,'folder',@ftype)";
                    thecom = new SqlCommand(strsql, con, tran);
                    thecom.CommandType = CommandType.Text;
                    addParam(thecom, "@bytes", oldBytes);
                    addParam(thecom, "@fileno", fileno);
                    addParam(thecom, "@fname", oldFileName);
                    addParam(thecom, "@ffname", oldffname);
                    addParam(thecom, "@version", TxtOldVer.Text.Trim());
                    addParam(thecom, "@path", oldsavefile);
                    addParam(thecom, "@cdate", cdate);
                    addParam(thecom, "@udate", DateTime.Now.Date.ToString());
                    addParam(thecom, "@people", oldpeople);
                    addParam(thecom, "@people2", loginid);
                    addParam(thecom, "@memo", TxtMemo.Text.Trim());
                    addParam(thecom, "@ftype", oldFileType);
                    thecom.ExecuteNonQuery();
                }

            }

            // oldsavefile is reused here to hold the new relative path, with a leading slash.
            oldsavefile = "/" + savefile;

            // Database storage has no path column, so its update starts at ffname; the remaining
            // columns are shared by all three cases.
            if (oldsaveway.ToLower() == "ftp" && ftpDir != "")
            {
                strsql = "update vtFile set ftppath=@path,ffname=";
            }
            else if (oldsaveway.ToLower() == "database")
            {
                strsql = "update vtFile set ffname=";
            }
            else if (oldsaveway.ToLower() == "folder" && folderDir != "")
            {
                strsql = "update vtFile set fpath=@path,ffname=";
            }

            strsql = strsql + "@ffname,fname=";
            strsql = strsql + "@fname,version=";
            strsql = strsql + "@version,filestate=";
            strsql = strsql + "@filestate,checker=";
            strsql = strsql + "@checker,approver=";
            strsql = strsql + "@approver,cdate=";
            strsql = strsql + "@cdate,bytes=";
            strsql = strsql + "@bytes,ftype=";
            strsql = strsql + "@ftype";
            strsql = strsql + " where fileno=@fileno";
            thecom = new SqlCommand(strsql, con, tran);
            thecom.CommandType = CommandType.Text;
            addParam(thecom, "@path", oldsavefile);
            addParam(thecom, "@ffname", savefile);
            addParam(thecom, "@fname", fileShortName);
            addParam(thecom, "@version", newversion);
            addParam(thecom, "@filestate", filestateDrop);
            addParam(thecom, "@checker", checker);
            addParam(thecom, "@approver", approver);
            // cdate is reset to now for the new version, while the old cdate went into oldversion.
            addParam(thecom, "@cdate", DateTime.Now.ToString());
            addParam(thecom, "@bytes", filesize.ToString());
            addParam(thecom, "@ftype", fileTail);
            addParam(thecom, "@fileno", fileno);
            thecom.ExecuteNonQuery();           

            //update fileApp状态
            thecom = new SqlCommand("update fileapp set state='完成' where id=" + queryId(), con,tran);

            thecom.ExecuteNonQuery();
            // Clears existing queue entries for this file so the entries added below replace them.
            LDBcon.executeQry("delete from toApproveFile where fileno='" + sqlQuote(fileno) + "'", con, tran);
          

            // Queues the file for the checker or approver matching the chosen state; the filed
            // state adds nothing.
            if (filestateDrop == "待审核文件")
            {
                common.addToApproveFile(fileno, checker, "待审",con, tran);

            }
            else if (filestateDrop == "待批准文件")
            {
                common.addToApproveFile(fileno, approver, "待批",con, tran);
            }          
            
            Label1.Text = "提示：文件改版成功!";
            Label1.Visible = true;
            isUpdateSuccess = true;
            
            // Old files are deleted only after commit and inside empty catches, so a failed delete
            // leaves the committed update intact.
            tran.Commit();

            if (chk_saveOld.Checked)
            {
                if (oldsaveway == "ftp")
                {
                    try
                    {

                        // The old FTP location is the tree's FTP directory plus the stored
                        // ftppath.
                        remoteFileName = commons.getTotalPath(oldTreeid, "ftp") +oldftppath;
                        CryptoHelp.deleteFtpFile(remoteFileName);
                    }
                    catch
                    {

                    }
                }
                else if (oldsaveway == "folder")
                {
                    try
                    {
                        System.IO.File.Delete(Server.MapPath(commons.getTotalPath(oldTreeid, "folder") + oldfpath));
                    }
                    catch
                    {
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure up to and including commit rolls back the database work, shows the
            // exception message and skips notification and logging.
            tran.Rollback();
            Label1.Text = ex.Message;
            Label1.Visible = true;
            return;
        }
        finally
        {
            con.Close();           
        }
       
        
        string strLoginid,strIp;
        if (isUpdateSuccess)        {

            // Notification, logging and the opener refresh run only after a successful commit,
            // once the connection is closed.
            sendMsgToChecker(filestateDrop, fileno);

            strLoginid = commons.getUserInfo(loginid, "Uname");
            strIp = "";
            strIp = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(strLoginid, "更新文件: " + TextBox1.Text, "文件修改操作", DateTime.Now, strIp);
            Response.Write("<script>");
            // Reloads the homeLeft frame of the opener's parent, then sends the opener to
            // toUpdate.aspx.
            Response.Write("window.opener.parent['homeLeft'].location='appleft.aspx?a=0';");
            Response.Write("</script>");
            Response.Write("<script>");
            Response.Write("opener.document.location='toUpdate.aspx';");
            Response.Write("</script>");
        }
       
    }

    /// <summary>
    /// Sends a system message to the person the new state waits on: the checker for 待审核文件, the
    /// approver for 待批准文件, the sender for 待发送文件. Any other state, such as the filed state, sends
    /// nothing. Recipients are read back from vtfile, and errors are swallowed so messaging cannot
    /// undo the update.
    /// </summary>
    protected void sendMsgToChecker(string fs, string fno)
    {

        if (Session["loginid"] == null)
        {
            return;
        }
        string currentloginid = Session["loginid"].ToString();
        string tempNo = "";

        string fname = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlQuote(fno) + "'", "fname");

        try
        {
            if (fs == "待审核文件")
            {
                tempNo = LDBcon.comClassRetStr("select checker from vtfile where fileno='" + sqlQuote(fno) + "'", "checker");
                email.sendSystemMsg(tempNo, currentloginid, "文件改版审核通知", "文件：" + fname + "已经改版，请您尽快审核。", DateTime.Now, 1);
            }
            else if (fs == "待批准文件")
            {
                tempNo = LDBcon.comClassRetStr("select approver from vtfile where fileno='" + sqlQuote(fno) + "'", "approver");
                email.sendSystemMsg(tempNo, currentloginid, "文件改版批准通知", "文件：" + fname + "已经改版，请您尽快批准。", DateTime.Now, 1);
            }
            else if (fs == "待发送文件")
            {
                tempNo = LDBcon.comClassRetStr("select sender from vtfile where fileno='" + sqlQuote(fno) + "'", "sender");
                email.sendSystemMsg(tempNo, currentloginid, "文件改版发送通知", "文件：" + fname + "已经改版，请您尽快发送。", DateTime.Now, 1);
            }
        }
        catch
        {

        }
    }
    protected void insertIntoOldVersion(string sqlstr, string saveWay)
    {
    }
    /// <summary>
    /// Both picker buttons load the same user list ordered by dept; lbl_checker records which field
    /// btn_set_Click will fill.
    /// </summary>
    protected void btn_checker_Click(object sender, EventArgs e)
    {
        string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(sqlstr);
        lbl_checker.Text = "审核人";
        menu3.Visible = true;
    }
    protected void btn_approver_Click(object sender, EventArgs e)
    {
        string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(sqlstr);
        lbl_checker.Text = "批准人";
        menu3.Visible = true;
    }
    /// <summary>
    /// 获得成员列表
    /// </summary>
    /// <param name="sqlstr">sql命令</param>
    private void getlist2(string sqlstr)
    {
        // The connection string is set before the select command and binding.
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = sqlstr;
        DataList2.DataSource = SqlDataSource2;
        DataList2.DataBind();
    }
    /// <summary>
    /// Copies the picked login list into checker or approver according to lbl_checker and converts
    /// it to names with the current separator, '&gt;' if neither radio button is checked. Then it
    /// clears the picker and hides menu3.
    /// </summary>
    protected void btn_set_Click(object sender, EventArgs e)
    {
        char sForm = '>';
        if (radiob1.Checked)
        {
            sForm = '>';
        }
        else if (radiob2.Checked)
        {
            sForm = ';';
        }
        
        if (lbl_checker.Text == "审核人")
        {
            txt_checker.Text = this.txb_selectedUsers.Text;
            txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim(), sForm);
        }
        else if(lbl_checker.Text == "批准人")
        {
            txt_approver.Text = this.txb_selectedUsers.Text;
            txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim(), sForm);
        }
   
        txb_selectedUsers.Text="";
        txb_checker.Text = "";
        menu3.Visible = false;
    }
    /// <summary>
    /// Clears the picked list and unchecks every chk_selectUser; each DataList2 item is expected to
    /// contain that checkbox.
    /// </summary>
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        this.txb_checker.Text = "";
        txb_selectedUsers.Text = "";
        CheckBox checkBoxSelect = null;
        for (int i = 0; i < DataList2.Items.Count; i++)
        {
            checkBoxSelect = (CheckBox)DataList2.Items[i].FindControl("chk_selectUser");
            if (checkBoxSelect.Checked)
            {
                checkBoxSelect.Checked = false;
            }
        }


    }

    /// <summary>
    /// Switches the separator to '&gt;' by rewriting both the name list and the login list, e.g.
    /// a;b becomes a&gt;b; nothing changes while the name list is empty.
    /// </summary>
    protected void radiob1_CheckedChanged(object sender, EventArgs e)
    {
        radiob2.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace(';', '>');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace(';', '>');
            
        }
    }
    /// <summary>
    /// Reverse of radiob1_CheckedChanged: rewrites '&gt;' to ';' in both lists.
    /// </summary>
    protected void radiob2_CheckedChanged(object sender, EventArgs e)
    {
        radiob1.Checked = false;
        if (txb_checker.Text.Trim() !="")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace('>', ';');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace('>', ';');
        }
    }

    /// <summary>
    /// Each checkbox's ToolTip carries the login it adds or removes. Checking appends with the
    /// current separator, e.g. list a plus b gives a&gt;b under radiob1 or a;b under radiob2.
    /// Unchecking removes it through common.removeLogin, and txb_checker is then refreshed with
    /// names.
    /// </summary>
    protected void chk_selectUser_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chk = sender as CheckBox;
        if (radiob1.Checked)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (chk.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ">" + chk.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), chk.ToolTip.Trim(),'>');
                }
            }
            else if (chk.Checked)
            {
                txb_selectedUsers.Text = chk.ToolTip.Trim();
            }
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
        else if (radiob2.Checked)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (chk.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ";" + chk.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), chk.ToolTip.Trim(),';');
                }
            }
            else if (chk.Checked)
            {
                txb_selectedUsers.Text = chk.ToolTip.Trim();
            }
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
    }

    /// <summary>
    /// Closes the picker and discards the current selection.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        txb_selectedUsers.Text="";
        txb_checker.Text="";
        menu3.Visible=false;
    }
    /// <summary>
    /// '&gt;' is tested before ';', so a string holding both is split on '&gt;'; a string with
    /// neither is treated as a single login and looked up in vtuser.
    /// </summary>
    protected string loginToName(string loginStr)
    {
        if (loginStr.Contains(">"))
        {
            return common.loginToName(loginStr, '>'); 
        }
        else  if (loginStr.Contains(";"))
        {
            return common.loginToName(loginStr, ';'); 
        }
        else
        {
            return LDBcon.comClassRetStr("select uname from vtuser where loginid='"+sqlQuote(loginStr)+"'", "uname");
        }
    }

    /// <summary>
    /// Returns the id query value as a number string, or 0 when it does not parse as a long, e.g. '
    /// 15 ' gives 15 and 15abc gives 0. The id value must be present, since Trim is called on it.
    /// </summary>
    private string queryId()
    {
        long id;
        string raw = Request.QueryString["id"].Trim();
        return long.TryParse(raw, out id) ? id.ToString() : "0";
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, e.g. it's becomes it''s; null
    /// becomes an empty string.
    /// </summary>
    private static string sqlQuote(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Trailing dots and spaces are removed before the extension is taken, so 'page.aspx. ' still
    /// counts as aspx; ToLower makes the match case-insensitive.
    /// </summary>
    private static bool isScriptTail(string name)
    {
        string t = Path.GetExtension((name ?? "").TrimEnd('.', ' ')).TrimStart('.').ToLower();
        return t == "aspx" || t == "asp" || t == "ashx" || t == "asmx" || t == "cshtml" || t == "vbhtml" || t == "svc" || t == "axd" || t == "asa" || t == "shtml";
    }

    /// <summary>
    /// Null values are sent as empty strings; AddWithValue infers the SQL type from the value, so
    /// values passed as strings are sent as strings.
    /// </summary>
    private static void addParam(SqlCommand command, string name, object value)
    {
        command.Parameters.AddWithValue(name, value ?? "");
    }
}
