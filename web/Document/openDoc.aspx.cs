/*
 * Prepares a stored document for viewing and sends the browser to a viewer suited to its file
 * type. Page_Load takes a table name from "from" and a row id from "id", and stops unless the id
 * parses as a long and the name is made only of letters, digits and underscores. It looks up the
 * row's storage way, its file type and that type's open way. It then writes a working copy under
 * ../users/<loginid>, fetched by FTP, read from the fcontents column, or copied from a folder path
 * that getPath builds. openfile confirms the copy exists and, by open way, table and the "map" and
 * "shared" query values, redirects either to the file itself or to an msDoc or notOpen page,
 * passing the path DES-encrypted and URL-encoded.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.IO;
using System.Data.SqlClient;

public class Document_openDoc : System.Web.UI.Page
{
    /// <summary>
    /// Root of the per-user working folders; each login gets its own subfolder, so copies of
    /// different users do not overwrite each other.
    /// </summary>
    protected const string virtualPath = "../users";
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        string loginid = "";
        if (Session["loginid"] == null)
        {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            commons.closeWindow();
            return;
        }
        else
        {
            loginid = Session["loginid"].ToString().Trim();
        }

        // Names the table that every later query reads from; it is spliced into SQL text, so it is
        // checked by isSafeName before use.
        string from = Request["from"].ToString().Trim();
        // The empty catch hides failures of lookups, copies and downloads. A Response.Redirect
        // inside openfile still ends the request, because the ThreadAbortException it raises is
        // re-raised after the catch.
        try
        {
            string id = Request["id"].ToString().Trim();
            long idNumber;
            // Both checks must pass before either value is spliced into SQL: id "12" with from
            // "vtfile" passes, while from "vt file" fails on the space, and failure returns with
            // no message.
            if (!long.TryParse(id, out idNumber) || !isSafeName(from))
                return;
            string selStr = "select saveWay from " + from + "  where id=" + id;
            string saveWay = LDBcon.comClassRetStr(selStr, "saveway").Trim();

            string ftype = LDBcon.comClassRetStr("select ftype from " + from + "  where id=" + id, "ftype").ToLower();
            string openWay = LDBcon.comClassRetStr("select openWay from ftype where ftype='" + ftype.Replace("'", "''") + "'", "openWay").Trim();
            string selftppath = "";
            string localFolder = "";

            // The working file is "sysConfig.txt" unless the type opens directly; then it is
            // "sysConfig." plus the type, so "pdf" gives sysConfig.pdf and a direct URL keeps the
            // real extension. An older copy with the same name is deleted before the new one is
            // written.
            string tempConfigFileName = "sysConfig.txt";
            localFolder = virtualPath + "/" + loginid;
            if (openWay == "0-直接打开")
            {
                tempConfigFileName = "sysConfig." + ftype;
                if (System.IO.File.Exists(Server.MapPath(localFolder + "/" + tempConfigFileName)))
                    System.IO.File.Delete(Server.MapPath(localFolder + "/" + tempConfigFileName));
            }
            else
            {
                if (System.IO.File.Exists(Server.MapPath(localFolder + "/" + tempConfigFileName)))
                    System.IO.File.Delete(Server.MapPath(localFolder + "/" + tempConfigFileName));
            }



            // If the folder cannot be created, a close-window script is written but processing
            // continues.
            try
            {
                if (!System.IO.Directory.Exists(Server.MapPath(localFolder)))
                    System.IO.Directory.CreateDirectory(Server.MapPath(localFolder));
            }
            catch { commons.closeWindow(); }



            // The storage way is compared in lower case; any other value matches no case, so no
            // file is written and no redirect happens.
            switch (saveWay.ToLower())
            {
                case "ftp":
                    // An empty path means getPath found no table branch or no stored value.
                    selftppath = getPath(id, "ftp");
                    if (selftppath == "")
                    {
                        commons.MsgBox("找不到文件ftp路径，操作终止！");
                        return;
                    }

                    string loginName = "";
                    string loginPwd = "";
                    loginName = sysftp.getFtpUserPwd("ftplogin");
                    loginPwd = sysftp.getFtpUserPwd("ftppwd");

                    try
                    {
                        // A download error is only shown as a message; openfile still runs and
                        // reports a missing file when nothing was written.
                        CryptoHelp.downloadToWww(loginName, loginPwd, selftppath, Server.MapPath(localFolder + "/" + tempConfigFileName));
                    }
                    catch (Exception eee) { commons.MsgBox(eee.Message); }

                    openfile(localFolder + "/" + tempConfigFileName, id);
                    break;
                case "database":
                    // The row's fcontents blob is written straight into the working file.
                    Fileupload.SqlBlobToLocal("SELECT   fcontents   FROM  " + from + "   WHERE   id=" + id, Server.MapPath(localFolder + "/" + tempConfigFileName));
                    openfile(localFolder + "/" + tempConfigFileName, id);
                    break;
                case "folder":
                    selftppath = getPath(id, "folder");
                    if (selftppath == "")
                    {
                        commons.MsgBox("找不到文件夹路径，操作终止！");
                        return;
                    }
                    // For folder storage, the "1-" open way passes the stored source path itself
                    // to openfile, while the other open ways copy it over the working file first.
                    if (openWay == "0-直接打开")
                    {
                        System.IO.File.Copy(Server.MapPath(selftppath), Server.MapPath(localFolder + "/" + tempConfigFileName), true);
                        openfile(localFolder + "/" + tempConfigFileName, id);
                    }
                    if (openWay == "2-浏览控件打开")
                    {
                        System.IO.File.Copy(Server.MapPath(selftppath), Server.MapPath(localFolder + "/" + tempConfigFileName), true);
                        openfile(localFolder + "/" + tempConfigFileName, id);
                    }
                    else if (openWay == "1-Office控件打开")
                    {
                        openfile(selftppath, id);
                    }
                    else
                    {
                        System.IO.File.Copy(Server.MapPath(selftppath), Server.MapPath(localFolder + "/" + tempConfigFileName), true);
                        openfile(localFolder + "/" + tempConfigFileName, id);
                    }
                    break;
                default: break;
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Returns true only for a non-empty name of letters, digits and underscores;
    /// char.IsLetterOrDigit also accepts non-Latin letters, so a Chinese table name passes too.
    /// </summary>
    protected static bool isSafeName(string name)
    {
        if (name == null || name == "") return false;
        foreach (char ch in name)
        {
            if (!char.IsLetterOrDigit(ch) && ch != '_') return false;
        }
        return true;
    }

    /// <summary>
    /// 获取文件ftp路径  或者  文件夹路径
    /// </summary>
    protected string getPath(string id, string whichPath)
    {
        // Reads "from" again instead of taking it as a parameter; the shown callers reach this
        // only after Page_Load has validated the value.
        string tbl = Request["from"].ToString().Trim();
        string whichField = "";
        // Maps "ftp" to the ftpPath column and "folder" to fpath; any other value leaves the field
        // name empty.
        if (whichPath == "ftp") whichField = "ftpPath";
        else if (whichPath == "folder") whichField = "fpath";
        string selStr = "";
        string selectedPath = "";
        string selectedParentNodeNumber = "";
        // Builds base path plus stored relative path per table: vtfile and oldversion use the
        // document's treeid (oldversion finds it by joining on fileno), pfile uses its folderno
        // with the fpath column whatever whichPath is, and any other table yields "", which
        // Page_Load treats as not found.
        if (tbl.ToLower() == "vtfile")
        {
            // A failing lookup here is swallowed, and whatever path was built so far is returned.
            try
            {

                selStr = "select " + whichField + "  from " + tbl + "  where id=" + id;
                selectedParentNodeNumber = LDBcon.comClassRetStr("select treeid from vtfile where id= " + id, "treeid");
                selectedPath = LDBcon.comClassRetStr(selStr, whichField);
                selectedPath = sysftp.cutftpTail(commons.getTotalPath(selectedParentNodeNumber, whichPath)) + selectedPath;
            }
            catch { }
        }
        else if (tbl.ToLower() == "pfile")
        {
            selStr = "select fpath  from " + tbl + "  where id=" + id;
            selectedParentNodeNumber = LDBcon.comClassRetStr("select folderno from pfile where id= " + id, "folderno");
            selectedPath = LDBcon.comClassRetStr(selStr, "fpath");
            selectedPath = sysftp.cutftpTail(commons.getTotalPath_pfile(selectedParentNodeNumber, "folder")) + selectedPath;
        }
        else if (tbl.ToLower() == "oldversion")
        {
            selStr = "select vtfile.treeid from vtfile, oldversion where oldversion.id=" + id + " and oldversion.fileno= vtfile.fileno";
            selectedParentNodeNumber = LDBcon.comClassRetStr(selStr, "treeid");
            selStr = "select " + whichField + " from oldversion where id=" + id;
            selectedPath = LDBcon.comClassRetStr(selStr, whichField);
            selectedPath = sysftp.cutftpTail(commons.getTotalPath(selectedParentNodeNumber, whichPath)) + selectedPath;
        }
        return selectedPath.Trim();
    }

    /// <summary>
    /// Streams an FTP download, using credentials from sysftp, into tolocalPath/ffname; the finally
    /// block closes the FTP and file streams even when the copy fails.
    /// </summary>
    protected void downToLocal(string froFtpPath, string tolocalPath, string ffname)
    {
        System.IO.Stream ftpStream = null;
        System.IO.FileStream outputStream = null;

        System.IO.StreamReader sr = null;

        try
        {
            System.Net.FtpWebRequest ftpReq =
                    (System.Net.FtpWebRequest)System.Net.WebRequest.Create(froFtpPath);

            ftpReq.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;

            string loginName = "";
            string loginPwd = "";
            loginName = sysftp.getFtpUserPwd("ftplogin");
            loginPwd = sysftp.getFtpUserPwd("ftppwd");

            ftpReq.Credentials = new System.Net.NetworkCredential(loginName, loginPwd);
            System.Net.FtpWebResponse ftpResp =
                    (System.Net.FtpWebResponse)ftpReq.GetResponse();
            ftpStream = ftpResp.GetResponseStream();
            string cta = tolocalPath + "/" + ffname;
            outputStream = System.IO.File.Create(cta);
            // Copies in 1 KB chunks: if reads return 1024, 1024 and 452 bytes, 2500 bytes are
            // written, and the next read of 0 ends the loop.
            byte[] buffer = new byte[1024];
            while (true)
            {
                int bytesRead = ftpStream.Read(buffer, 0, buffer.Length);

                if (bytesRead == 0)
                    break;
                else
                    outputStream.Write(buffer, 0, bytesRead);
            }
        }
        finally
        {
            if (sr != null)
            {
                sr.Close();
            }
            else
            {
                if (ftpStream != null) ftpStream.Close();
                if (outputStream != null) outputStream.Close();
            }
        }
    }

    /// <summary>
    /// Returns the system temp folder, trying to create it when absent and ignoring a failure to do
    /// so.
    /// </summary>
    protected string createLocalFolder()
    {
        string temppath = System.IO.Path.GetTempPath();
        if (!System.IO.Directory.Exists(temppath))
        {
            try
            {
                System.IO.Directory.CreateDirectory(temppath);
            }
            catch
            {

            }
        }
        return temppath;
    }

    /// <summary>
    /// Needs a live session and a working file that exists at the mapped path. Open way "0-"
    /// redirects to the file URL, "1-" redirects to an msDoc page, and any other value goes through
    /// openByCtrl.
    /// </summary>
    protected void openfile(string fpath, string idd)
    {
        if (Session["loginid"] == null)
        {
            commons.MsgBox("您的会话已经过期！");
            return;
        }
        string loginid = Session["loginid"].ToString().Trim();



        string qufrom = Request["from"].ToString().Trim().ToLower();

        // Filled only for the vtfile table, where it decides below whether editing is offered.
        string saveWay = "";

        string ext = LDBcon.comClassRetStr("select ftype from " + qufrom + "  where id=" + idd, "ftype");
        if (System.IO.File.Exists(Server.MapPath(fpath)))
        {
            string openWay = LDBcon.comClassRetStr("select openWay from ftype where ftype='" + ext.Replace("'", "''") + "'", "openWay").Trim();
            if (openWay == "0-直接打开")
            {
                openDirect(fpath);
            }
            else if (openWay == "1-Office控件打开")
            {
                if (qufrom == "vtfile") saveWay = LDBcon.comClassRetStr("select saveWay from vtfile where id=" + idd, "saveWay");

                // Uses the request's id rather than idd; the two are the same value when called
                // from Page_Load.
                string parentNodeNumberStr = "select treeid from vtFile where id=" + Request["id"].ToString().Trim();
                // Rows from attfile and oldversion always open in openMsDoc without consulting
                // "map".
                if (qufrom == "attfile" || qufrom == "oldversion")
                {
                    // The file path is DES-encrypted with LDBcon.crppwd and URL-encoded so it can
                    // travel as a single query value.
                    Response.Redirect("../msDoc/openMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                }
                else
                {
                    // With a "map" value, sentfile and lentfile forward map and mapid to
                    // openMsDoc; fileapp, related, totree and tosend open read-only; any other
                    // value forwards map and mapid to openMsDoc.
                    if (Request["map"] != null)
                    {
                        if (Request["map"].ToString().Trim() == "sentfile" || Request["map"].ToString().Trim() == "lentfile")
                        {
                            Response.Redirect("../msDoc/openMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&map=" + Request["map"].ToString() + "&mapid=" + Request["mapid"].ToString() + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                        }
                        else if (Request["map"].ToString().Trim() == "fileapp")
                        {
                            Response.Redirect("../msDoc/readOnlyDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                        }
                        else if (Request["map"].ToString().Trim() == "related" || Request["map"].ToString().Trim() == "totree" || Request["map"].ToString().Trim() == "tosend")
                        {
                            Response.Redirect("../msDoc/readOnlyDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                        }
                        else
                        {
                            Response.Redirect("../msDoc/openMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&map=" + Request["map"].ToString() + "&mapid=" + Request["mapid"].ToString() + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                        }
                    }
                    else
                    {
                        // Without "map", a vtfile stored in a folder opens in editMsDoc when the
                        // login has editOffice on the node, unless its filestate is "待修改文件", which
                        // forces read-only. pfile opens for editing only when "shared" is "no",
                        // and everything else opens in openMsDoc.
                        if (qufrom == "vtfile")
                        {
                            if (saveWay.ToLower() == "folder")
                            {
                                if (commons.getPowerFromLoginid(loginid, LDBcon.comClassRetStr(parentNodeNumberStr, "treeid"), "editOffice"))
                                {
                                    if (LDBcon.comClassRetStr("select filestate from vtfile where id=" + idd, "filestate") == "待修改文件")
                                    {
                                        Response.Redirect("../msDoc/readOnlyDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                                    }
                                    else
                                    {
                                        Response.Redirect("../msDoc/editMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                                    }
                                }
                                else
                                {
                                    Response.Redirect("../msDoc/openMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                                }
                            }
                            else
                            {
                                Response.Redirect("../msDoc/openMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                            }
                        }
                        else if (qufrom == "pfile")
                        {
                            if (Request["shared"].ToString().ToLower() == "no")
                            {
                                Response.Redirect("../msDoc/editMsDoc.aspx?shared=no&from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                            }
                            else
                            {
                                Response.Redirect("../msDoc/readOnlyDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                            }

                        }
                        else
                        {
                            Response.Redirect("../msDoc/openMsDoc.aspx?from=" + qufrom + "&fid=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpath, LDBcon.crppwd)));
                        }
                    }
                }

            }
            else
            {
                openByCtrl(fpath, idd);
            }
        }
        else commons.MsgBox("文件不存在或文件路径不正确！");
    }

    /// <summary>
    /// Redirects to the virtual path of the working copy, so the web server serves the file itself,
    /// which is why direct opening keeps the real extension.
    /// </summary>
    protected void openDirect(string fpth)
    {
        Response.Redirect(fpth);
    }
    /// <summary>
    /// Redirects to the notOpen control page: pfile also forwards "shared", oldversion forwards
    /// only from, id and path, and other tables forward map, plus mapid for sentfile and lentfile.
    /// </summary>
    protected void openByCtrl(string fpth, string idd)
    {
        string qufrom = Request["from"].ToString().Trim();
        if (qufrom.ToLower() == "pfile")
        {
            Response.Redirect("../notOpen/openByCtrl.aspx?shared="+Request["shared"].ToString()+"&from=" + qufrom + "&id=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpth, LDBcon.crppwd)));
        }
        else if (qufrom.ToLower() == "oldversion")
        {
           
            Response.Redirect("../notOpen/openByCtrl.aspx?from=" + qufrom + "&id=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpth, LDBcon.crppwd)));
        }
        else
        {
            if (Request["map"] == null)
            {
                Response.Redirect("../notOpen/openByCtrl.aspx?from=" + qufrom + "&id=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpth, LDBcon.crppwd)));
            }
            else
            {
                if (Request["map"].ToString().Trim() == "sentfile" || Request["map"].ToString().Trim() == "lentfile")
                {
                    Response.Redirect("../notOpen/openByCtrl.aspx?from=" + qufrom + "&id=" + idd + "&map=" + Request["map"].ToString() + "&mapid=" + Request["mapid"].ToString() + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpth, LDBcon.crppwd)));
                }
                else
                {
                    Response.Redirect("../notOpen/openByCtrl.aspx?map=" + Request["map"].ToString() + "&from=" + qufrom + "&id=" + idd + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(fpth, LDBcon.crppwd)));
                }
            }
        }

    }

    /// <summary>
    /// Unlike the other redirects, the path here is only URL-encoded, not encrypted.
    /// </summary>
    protected void openByWordCtrl(string fpth, string idd)
    {
        string qufrom = Request["from"].ToString().Trim();

        Response.Redirect("../notOpen/openByWordCtrl.aspx?from=" + qufrom + "&id=" + idd + "&fpath=" + HttpUtility.UrlEncode(fpth));
    }

    /// <summary>
    /// Writes a script into the current response that closes the browser window.
    /// </summary>
    protected void closeIe()
    {
        System.Web.HttpContext.Current.Response.Write("<script>");
        System.Web.HttpContext.Current.Response.Write("window.close();");
        System.Web.HttpContext.Current.Response.Write("</script>");
    }

}
