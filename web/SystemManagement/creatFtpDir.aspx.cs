/*
 * Manages one FTP folder record, chosen by the id query value, together with its child folders.
 * GridView1 shows the record and GridView2 shows rows whose fatherid is that id; both read the id
 * back from Label2. Page_Load reloads the login id, the current id and the FTP credentials on
 * every request that has a session. It looks those credentials up in ftplogin by the root of the
 * record's ftpPath, and the create and delete handlers depend on them. Creating a folder first
 * issues an FTP MKD and then inserts the ftp row. Deleting removes the row and logs it, then tries
 * an FTP RMD.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.IO;
using System.Data.SqlClient;


public partial class SystemManagement_creatFtpDir : System.Web.UI.Page
{
    /// <summary>
    /// Filled from the session on every load; it is used in the insert's cloginid column and in the
    /// display name lookup for logs.
    /// </summary>
    protected string loginid = "";
    /// <summary>
    /// Id of the ftp row this page works on, parsed from the id request value.
    /// </summary>
    protected int ftpid;
    /// <summary>
    /// The ftpname that ftplogin stores for the root path of the current record.
    /// </summary>
    protected string rootftpname = "";

    /// <summary>
    /// FTP user name and password for the record's root path. They are refilled on every load, so
    /// they are available in click handlers on postback.
    /// </summary>
    protected string ftpUser = "";
    protected string ftpPassWord = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        // Runs on postbacks too, so the fields above are set before any event handler fires.
        if (Session["loginID"] != null)
        {
            loginid = Session["loginid"].ToString();
            ftpid = Convert.ToInt32(Request["id"].ToString());

            // The record's full path is reduced by sysftp.getFtppathRoot to the key used in
            // ftplogin.ftpPath.
            string ftpPath = LDBcon.comClassRetStr("select ftpPath from ftp where id=" + ftpid, "ftpPath");
            //取ftp根路径
            string ftppath = sysftp.getFtppathRoot(ftpPath);

            ftpUser = LDBcon.comClassRetStr("select ftplogin from ftplogin where ftpPath='" + ftppath.Replace("'", "''") + "'", "ftplogin");
            ftpPassWord = LDBcon.comClassRetStr("select ftppwd from ftplogin where ftpPath='" + ftppath.Replace("'", "''") + "'", "ftppwd");
            rootftpname = LDBcon.comClassRetStr("select ftpname from ftplogin where ftppath='" + ftppath.Replace("'", "''") + "'", "ftpname");
        }
        // Runs only on the initial request: a session check, then the rights check, then the
        // display fill and grid binding.
        if (!IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                Response.Redirect("../relogin.aspx");
                return;
            }

            //权限管理
            if (document.checkRight(Session["loginID"].ToString().Trim(), "vtRole", "ftpMgt") == false
                && Session["loginid"].ToString().ToLower() != "admin")
            {
                Response.Redirect("../NoAuthority.aspx");
            }

            // Must run before the grid binds, since gridBind and grid2Bind read the id that
            // showText writes into Label2.
            showText();

            //角色是否可以创建文件夹
            int roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + Session["loginid"].ToString().Replace("'", "''") + "'", "roleid");
            // The create-folder button is enabled here only when the user's role has ftpMgt = 1.
            if (LDBcon.checkexit("select ftpMgt from vtrole where ftpMgt=1 and roleid=" + roleid))
            {
                ImageButton1.Enabled = true;
                ImageButton1.ToolTip = "创建ftp底层文件夹";
            }


            gridBind();
            grid2Bind();
        }
    }

    protected void gridBind()
    {
        // Selects the single row whose id equals the value held in Label2.
        string sqlSelect = "SELECT [id], [ftpName], [ftpPath], [cdate], [cloginid], [fatherid] FROM [ftp] WHERE ([id] =" + Label2.Text.Trim() + ")";
        this.SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        this.SqlDataSource1.SelectCommand = sqlSelect;
        GridView1.DataBind();
    }
    protected void grid2Bind()
    {
        //绑定子目录文件夹
        string sqlSelect = "SELECT [id], [ftpName], [fatherid], [ftpPath], [cdate], [cloginid] FROM [ftp] WHERE ([fatherid] = " + Label2.Text.Trim() + ")";
        this.SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        this.SqlDataSource2.SelectCommand = sqlSelect;
        GridView2.DataBind();
    }
    protected void showText()
    {
        // Clears any leftover status message before showing the record.
        Label3.Text = "";

        // Label2 keeps the current id across postbacks for the grid queries and the create
        // handler.
        Label2.Text = ftpid.ToString();
        Label1.Text = LDBcon.comClassRetStr("select ftpname from ftp where id=" + ftpid, "ftpname");

        ImageButton1.Visible = true;
    }
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // Shows the input panel for the new folder name.
        Panel1.Visible = true;
        fesdg.Visible = true;
        Label3.Text = "";
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        // Cancel clears the typed name and hides the panel again.
        TextBox1.Text = "";
        Panel1.Visible = false;
        fesdg.Visible = false;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // An empty name does nothing. A name made only of spaces passes this test and is trimmed
        // later.
        if (TextBox1.Text != "")
        {
            // The name must be unused across the whole ftp table, not just among this folder's
            // children; GetIdentity returns the count as a string.
            if (LDBcon.GetIdentity("select count(*) from ftp where ftpName='" + TextBox1.Text.Trim().Replace("'", "''") + "'") != "0")
            {
                
                Label3.Text = "创建错误：文件夹已存在！";
                return;
            }

            string ftppath = LDBcon.comClassRetStr("select ftpPath from ftp where id=" + Label2.Text.Trim(), "ftpPath");

            //到ftp底层创建文件夹
            try
            {
                if (ftppath.Substring(ftppath.Length - 1, 1) == "/" || ftppath.Substring(ftppath.Length - 1, 1) == "\\")
                {
                    ftppath = ftppath.Substring(0, ftppath.Length - 1);
                }
                Uri uri = new Uri(ftppath + "/" + TextBox1.Text.Trim());
                FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(uri);
                ftp.Method = WebRequestMethods.Ftp.MakeDirectory;
                ftp.Credentials = new NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());
                // GetResponse sends the make-directory command; a refused request throws and is
                // reported below.
                FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {
                // When the FTP step fails, nothing is written to the database.
                Label3.Text = "创建错误：" + ex.Message;
                return;
            }

            //ftp成功插入数据表
            LDBcon.executeQry(string.Format("insert into ftp (ftpName,fatherid,ftpPath,cdate,cloginid) values ('{0}',{1},'{2}','{3}','{4}')",
                TextBox1.Text.Trim().Replace("'", "''"), Label2.Text.Trim(), (ftppath + "/" + TextBox1.Text.Trim()).Replace("'", "''"), DateTime.Now.ToString(), loginid));

            Label3.Text = "操作提示：文件夹创建成功！";
            TextBox1.Text = "";
            Panel1.Visible = false;
            fesdg.Visible = false;
            // Both grids rebind so the new child shows and row-level delete rules are
            // recalculated.
            grid2Bind();
            gridBind();
        }
    }
   
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        Label3.Text = "";

        // The clicked button's CommandName carries the ftp id of its row.
        ImageButton ib = sender as ImageButton;

        //取ftp路径
        string ftppath = LDBcon.comClassRetStr("select ftpPath from ftp where id =" + ib.CommandName.Trim(), "ftpPath");
        string name = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");

        //删除时间文件夹，如果有文件存在，则不可删除
        if (ftpFileExit(ftppath, ftpUser, ftpPassWord))
        {
            Label3.Text = "该目录下存在子目录或文件，不能删除!";
            return;
        }


        try
        {
            // The database row is deleted and logged before the server directory is touched. If
            // the FTP removal then fails, the row stays deleted and only the message reports it.
            LDBcon.executeQry("delete from ftp where id=" + ib.CommandName);

            string ip = "";
            ip = Request.ServerVariables["REMOTE_ADDR"];

            BelveTia.insertvtLog(name, "删除ftp文件夹记录：ftp文件夹： " + ftppath, "ftp文件夹管理操作", DateTime.Now, ip);
        }
        catch (Exception)
        {
            Label3.Text = "删除文件夹记录失败";
            return;
        }

        //成功后再从ftp底层删除
        try
        {
            // The remove-directory request targets the stored ftpPath, which must be a full FTP
            // URI.
            Uri uri = new Uri(ftppath);
            FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(uri);
            ftp.Method = WebRequestMethods.Ftp.RemoveDirectory;
            ftp.Credentials = new NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());
            FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
            response.Close();

            string ip = "";
            ip = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(name, "删除ftp文件夹：ftp文件夹： " + ftppath, "ftp文件夹管理操作", DateTime.Now, ip);
        }
        catch
        {
            // The failure message is shown, but the grids below still rebind.
            Label3.Text = "删除文件夹失败：可能是ftp路径错误或此文件夹不存在！";
        }


        grid2Bind();
        gridBind();
    }

   
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        // With no rows there is nothing to enable or disable.
        if (GridView1.Rows.Count == 0)
        { return; }

        bool ftpMgt = false;

        //角色是否可以删除文件夹
        int roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + Session["loginid"].ToString().Replace("'", "''") + "'", "roleid");
        if (LDBcon.checkexit("select ftpMgt from vtrole where ftpMgt=1 and roleid=" + roleid))
        {
            ftpMgt = true;
        }


        System.Web.UI.WebControls.Label lblFtpId;
        string ftpPath;
        
        // An exception from any lookup ends the loop silently; later rows keep their buttons as
        // bound.
        try
        {
            
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                lblFtpId = GridView1.Rows[i].FindControl("Label1") as Label;
                ftpPath = LDBcon.comClassRetStr("select ftpPath from ftp where id=" + lblFtpId.Text.Trim(), "ftpPath").Trim();

                if ((LDBcon.GetIdentity("select count(*) from ftp where fatherid=" + lblFtpId.Text.Trim()) != "0" ||
                    LDBcon.GetIdentity("select count(*) from vtfile where ftppath like '%" + ftpPath.Replace("'", "''") + "%'") != "0") ||
                    ftpMgt == false)
                {
                    ImageButton ImageButton2 = GridView1.Rows[i].FindControl("ImageButton2") as ImageButton;
                    ImageButton2.Enabled = false;
                    ImageButton2.ToolTip = "不能删除";
                }
            }
        }
        catch
        {

        }
    }
    protected void GridView2_DataBound(object sender, EventArgs e)
    {
        if (GridView2.Rows.Count == 0)
        { return; }

        //子目录
        System.Web.UI.WebControls.Label lblFtpId;
        string ftpPath;

        try
        {
            
            for (int i = 0; i < GridView2.Rows.Count; i++)
            {
                lblFtpId = GridView2.Rows[i].FindControl("Label1") as Label;
                ftpPath = LDBcon.comClassRetStr("select ftpPath from ftp where id=" + lblFtpId.Text.Trim(), "ftpPath").Trim();

                // Same content test as GridView1_DataBound, but without the role check, so child
                // rows stay deletable for any role when they are empty.
                if ((LDBcon.GetIdentity("select count(*) from ftp where fatherid=" + lblFtpId.Text.Trim()) != "0" ||
                    LDBcon.GetIdentity("select count(*) from vtfile where ftppath like '%" + ftpPath.Replace("'", "''") + "%'") != "0"))
                {
                    ImageButton ImageButton3 = GridView2.Rows[i].FindControl("ImageButton3") as ImageButton;

                    ImageButton3.Enabled = false;
                    ImageButton3.ToolTip = "不能删除";
                }
            }
        }
        catch
        {
            return;            
        }
    }
    protected bool ftpFileExit(string ftppath, string ftpUserID, string ftpPassword)
    {

        FtpWebRequest reqFTP;
        // Starting at true means any failure in the listing is treated as "not empty".
        bool bRet = true;
        StreamReader sr = null;
        WebResponse response = null;
        try
        {
            // The path goes through sysftp.addftpTail before the URI is built, and a name-only
            // directory listing is requested.
            reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(sysftp.addftpTail(ftppath)));
            reqFTP.UseBinary = true;
            reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
            reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;

            response = reqFTP.GetResponse();

            //获取FTP服务器的响应流 
            sr = new StreamReader(response.GetResponseStream());

            // Reading one line is enough; any entry at all counts as existing content.
            string name = sr.ReadLine();
            if (name != null)
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }
        }
        catch
        {
        }
        finally
        {
            // The reader and response are closed on both success and failure paths.
            if(sr!=null)
                sr.Close();
            if (response != null)
                response.Close();
        }
        

        return bRet;
    }

}
