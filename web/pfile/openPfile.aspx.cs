/*
 * Opens one of the logged-in user's stored files: it confirms the session, checks through pfile
 * and pFolder that the requested fileno sits in a folder owned by the session's login id, and
 * downloads the file over FTP into a per-user folder under ~/users. The FTP login and password are
 * read from vtConfig.xml. openfile then looks up the file type's openWay and either streams the
 * download as an attachment or redirects to a viewer page. Every request from the same user reuses
 * the single temp name sysPConfig.tmp, so each download replaces the last.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
public partial class pfile_openPfile : System.Web.UI.Page
{
    protected const string localFolder = "~/users";//本地文件夹
    protected const string virtualPath = "/users";//虚拟路径
    protected string loginid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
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

        string fileno = Request["fileno"].ToString().Trim();//文件编号
        // A count of zero means the file is missing or its folder belongs to another login, so the
        // window closes before any download.
        if (Convert.ToInt32(DBHelper.GetScalar("select count(*) from pfile, pFolder where pfile.folderno=pFolder.folderid and pfile.fileno=@fileno and pFolder.ownerloginid=@loginid",
            new System.Data.SqlClient.SqlParameter("@fileno", fileno), new System.Data.SqlClient.SqlParameter("@loginid", loginid))) == 0)
        {
            commons.MsgBox("您没有打开此文件的权限!");
            commons.closeWindow();
            return;
        }
        
        string spath = LDBcon.comClassRetStr("select ftpPath from Pfile where fileno='" + fileno.Replace("'", "''") + "'", "ftpPath");//获取文件ftp路径
        string sourcepth = "";
        string fpth = "";
        // Fixed local name for the downloaded copy; it is also the filename the browser receives
        // in openDirect.
        string localfpth = "sysPConfig.tmp";
        fpth = localFolder + "/" + Session["loginid"].ToString();
        try
        {
            if (!System.IO.Directory.Exists(Server.MapPath(fpth)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(fpth));
            }
        }
        catch
        {
            commons.closeWindow();
        }

        
        // getPath swallows query errors and returns an empty string, so this check covers both a
        // database failure and a missing row.
        sourcepth = getPath(fileno).Trim();
        if (sourcepth == "")
        {
            commons.MsgBox("找不到文件ftp路径，操作终止！");
            return;
        }

        string ftplogin = vtconfig.GetElement(Server.MapPath("~/vtConfig.xml"), "pfilelogin");
        string ftppwd = vtconfig.GetElement(Server.MapPath("~/vtConfig.xml"), "pfilepwd");
       
      
        try
        {
            CryptoHelp.downloadToWww(ftplogin, ftppwd, sourcepth, Server.MapPath(fpth + "/" + localfpth));

        }
        catch (Exception ex)
        {
            commons.MsgBox(ex.Message);
            return;
        }
        // Runs only after the download succeeded, so openfile's existence check guards against a
        // missing or unwritten temp file.
        openfile(fpth + "/" + localfpth ,fileno);
       

    }
    //直接打开
    protected void openDirect(string fpth)
    {
        
        try
        {
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + System.IO.Path.GetFileName(Server.MapPath(fpth)));
            Response.TransmitFile(Server.MapPath(fpth));
            Response.End();
        }
        catch (System.Threading.ThreadAbortException)
        {
            throw;
        }
        catch
        {
            commons.MsgBox("文件不存在或文件路径错误");
        }
        // Reached only when the transmit failed, because a successful send ends the response
        // inside the try.
        commons.closeWindow();
    }
    /// <summary>
    /// 获取文件ftp路径
    /// </summary>
    /// <param name="fileno">文件编号</param>
    /// <returns>返回ftp路径</returns>
    protected string getPath(string fileno)
    {
        string sql = "select ftppath from pfile where fileno='" + fileno.Replace("'", "''") + "'";
        string path = "";
        try
        {
            path = LDBcon.comClassRetStr(sql, "ftppath");
        }
        catch { }
        return path;
        

    }
    /// <summary>
    /// 获取文件打开方式
    /// </summary>
    /// <param name="fpath">文件路径</param>
    /// <param name="fno">文件编号</param>
    protected void openfile(string fpath,string fno)
    {
         string sql="";

         if (System.IO.File.Exists(Server.MapPath(fpath)))
         {
             sql = "select ftype.openWay from ftype, pfile where pfile.ftype=ftype.ftype and pfile.fileno='" + fno.Replace("'", "''") + "'";

             string openWay = LDBcon.comClassRetStr(sql, "openWay");
             // Only this exact trimmed value streams the file directly; any other value, including
             // an empty one, goes to the viewer control.
             if (openWay.Trim() == "0-直接打开")
             {
                 openDirect(fpath);
             }
             else
             {
                 openByCtrl(fpath);
             }
         }
         else
         {
             commons.MsgBox("文件可能已经损坏！");
         }
     
    }
    /// <summary>
    /// 控件打开
    /// </summary>
    /// <param name="fpth"></param>
    protected void openByCtrl(string fpth)
    {
        // Passes the file's database id and the app-relative URL of the temp copy, DES-encrypted
        // with LDBcon.crppwd and URL-encoded so it survives the query string.
        Response.Redirect("../notOpen/openByCtrl.aspx?shared=no&from=pfile&id=" + DBHelper.GetScalar("select id from pfile where fileno=@fileno", new System.Data.SqlClient.SqlParameter("@fileno", Request["fileno"].ToString().Trim()))
            + "&fpath=" + HttpUtility.UrlEncode(DESHelper.EncryptDES(ResolveUrl(fpth), LDBcon.crppwd)));

    }
    
}
