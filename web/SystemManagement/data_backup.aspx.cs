/*
 * Lets an administrator configure and run a manual system backup. Page_Load checks the session and
 * role, then bind_data loads the single settings row from b_data into the form. btn_save_Click
 * replaces that row with the form values plus the web application's own ftpFiles and folderFiles
 * paths. btn_backup_Click reads those stored paths back, creates a date-named folder under the
 * backup root, writes a SQL Server database backup into it and copies both file trees with the
 * recursive CopyFolder. Settings must be saved before a backup, since the backup reads only the
 * stored row and never the form.
 */
#region using

using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

#endregion

public partial class SystemManagement_data_backup : System.Web.UI.Page
{
    /// <summary>
    /// On first load only, requires either the othersMgt right or the db_owner role; a one-argument
    /// Response.Redirect ends the response, so nothing after it runs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string loginID = "";

        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        loginID = Session["loginID"].ToString().Trim();

        if (!IsPostBack)
        {
            #region 权限检查
            // The role name is lowercased so the db_owner comparisons below ignore case.
            string strb_rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            if (!document.checkRight(loginID, "vtRole", "othersMgt") && strb_rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }
            #endregion



            // A user who passed the right check but is not db_owner still sees the page, with
            // saving disabled and the settings left unbound.
            if (strb_rolename != "db_owner")
            {
                lbl_state.Text = "只有系统管理员才能备份系统数据！";
                btn_save.Enabled = false;
                return;
            }

            bind_data();

        }
    }
    /// <summary>
    /// Reads only the first row of b_data; with no row, or on any read error, the controls keep
    /// their markup defaults. The stored root folder is then checked for being set and for existing
    /// on the web server.
    /// </summary>
    protected void bind_data()
    {
        SqlConnection myconn = LDBcon.getcon();
        SqlCommand mycmd = null;
        SqlDataReader reader = null;

        string strq = "";
        strq = "select * from b_data";
        try
        {
            myconn.Open();
            mycmd = new SqlCommand(strq, myconn);
            reader = mycmd.ExecuteReader();
            if (reader.Read())
            {
                txt_goalPath.Text = reader["b_path"].ToString().Trim();
                dropd_period.Text = reader["b_period"].ToString().Trim();
                dropd_days.Text = reader["b_days"].ToString().Trim();
                Radio1.Checked = Convert.ToBoolean(reader["b_auto"].ToString());

                reader["ftp_path"].ToString().Trim();
                reader["folder_path"].ToString().Trim();
            }
        }
        catch
        {
        }
        finally
        {
            myconn.Close();
        }
        // Radio2 is set whenever auto backup is off, including when no row was read.
        if (Radio1.Checked == false)
        {
            Radio2.Checked = true;
        }

        if (txt_goalPath.Text.Trim() == "")
        {
            lbl_state.Text = "提示：备份保存根目录还没有设置！";
            return;
        }

        //验证文件夹是否存在

        if (!Directory.Exists(txt_goalPath.Text.Trim()))
            lbl_state.Text = "提示：备份保存根目录不存在，请重新设置 ";
    }

    /// <summary>
    /// Validates that the root folder is non-empty and exists before touching the table, then
    /// replaces the whole settings table by delete then insert, so after a successful save b_data
    /// holds just this one row.
    /// </summary>
    protected void btn_save_Click(object sender, EventArgs e)
    {

        string loginID = "";
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        loginID = Session["loginID"].ToString().Trim();

        if (txt_goalPath.Text.Trim() == "")
        {
            lbl_state.Text = "提示：备份文件根目录不能为空！";
            lbl_state.Focus();

            return;
        }

        if (!(Directory.Exists(txt_goalPath.Text.Trim())))
        {
            lbl_state.Text = "提示：备份文件根目录不存在，请重新设置 ";
            lbl_state.Focus();

            return;
        }
        // btn_backup_Click appends the date folder name directly to this stored value, so it is
        // expected to end with a separator.
        string path = sysftp.addftpTail2(txt_goalPath.Text.Trim());
        SqlConnection myconn = LDBcon.getcon();
        SqlCommand mycmd = null;

        string strq = "";
        // The upload folders come from the web application's own directories, each with a trailing
        // backslash, not from the form; btn_backup_Click copies from these.
        string ftp = Server.MapPath("~/ftpFiles") + "\\";
        string folder = Server.MapPath("~/folderFiles")+"\\";

        int autoBk;
        // Radio1 checked stores 1 (auto backup on), anything else stores 0.
        if (Radio1.Checked == true)
        {
            autoBk = 1;
        }
        else
        {
            autoBk = 0;
        }

        try
        {
            myconn.Open();
            strq = "delete  from b_data ";
            mycmd = new SqlCommand(strq, myconn);
            mycmd.ExecuteNonQuery();

            strq = "insert into b_data (b_path,b_period,b_days,b_auto, adder, ftp_path,folder_path) " + 
                "values (@b_path,@b_period,@b_days,@b_auto,@adder,@ftp_path,@folder_path) ";
                
            mycmd = new SqlCommand(strq, myconn);
            mycmd.Parameters.AddWithValue("@b_path", path);
            mycmd.Parameters.AddWithValue("@b_period", dropd_period.Text);
            mycmd.Parameters.AddWithValue("@b_days", dropd_days.Text);
            mycmd.Parameters.AddWithValue("@b_auto", autoBk);
            mycmd.Parameters.AddWithValue("@adder", loginID);
            mycmd.Parameters.AddWithValue("@ftp_path", ftp);
            mycmd.Parameters.AddWithValue("@folder_path", folder);
            mycmd.ExecuteNonQuery();


            lbl_state.Text = "提示：成功保存设置！";
            // The text box is refreshed with the value actually stored, as returned by
            // sysftp.addftpTail2.
            txt_goalPath.Text = path;


        }
        catch
        {
            lbl_state.Text = "提示：保存设置失败！";

        }
        finally
        {
            myconn.Close();
        }
    }


    /// <summary>
    /// Requires db_owner again on each click, independent of Page_Load's check, so a posted click
    /// cannot skip it.
    /// </summary>
    protected void btn_backup_Click(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginID = Session["loginID"].ToString().Trim();
        string strb_rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        if (strb_rolename != "db_owner")
        {
            lbl_state.Text = "只有系统管理员才能备份系统数据！";
            return;
        }

        string gPath = "";
        string ftp_path = "";
        string folder_path = "";

        SqlConnection myconn = LDBcon.getcon();
        SqlCommand mycmd = myconn.CreateCommand();
        SqlDataReader reader=null;

        mycmd.CommandText = "select * from b_data";
        try
        {
            myconn.Open();
            reader = mycmd.ExecuteReader();
            if (reader.Read())
            {
                gPath = reader["b_path"].ToString().Trim();
                int dayNum = Convert.ToInt32(reader["b_days"]);
                ftp_path = reader["ftp_path"].ToString().Trim();
                folder_path = reader["folder_path"].ToString().Trim();
            }
            reader.Close();
            // Stops with a message if any of the three stored paths is empty; the next check also
            // requires each to exist on disk.
            if (gPath == "" || ftp_path == "" || folder_path == "")
            {
                lbl_state.Text = "提示：数据保存路径设置有误，请重新设置！";
                return;
            }
            if (Directory.Exists(gPath) && Directory.Exists(ftp_path) && Directory.Exists(folder_path))
            {
                // Builds a yyyyMMdd folder name by zero-padding day and month, e.g. day 5 and
                // month 3 become "05" and "03" after the four-digit year.
                string day = DateTime.Now.Day.ToString();
                if (day.Length < 2)
                {
                    day = '0' + day;
                }
                string month = DateTime.Now.Month.ToString();
                if (month.Length < 2)
                {
                    month = '0' + month;
                }
                string year = DateTime.Now.Year.ToString();
                string goalFolder = year + month + day;
               
                // Running the backup twice on the same day deletes the earlier folder and all its
                // contents first, so only the latest run of each day is kept.
                if (Directory.Exists(gPath + goalFolder) == true)
                {
                    Directory.Delete(gPath + goalFolder, true);
                }

                Directory.CreateDirectory(gPath + goalFolder);
                Directory.CreateDirectory(gPath + goalFolder + "\\database");
                Directory.CreateDirectory(gPath + goalFolder + "\\ftpfiles");
                Directory.CreateDirectory(gPath + goalFolder + "\\folderfiles");

                string dPath = gPath + goalFolder + "\\database\\vtonepdm_backup.mdf ";
                // BACKUP DATABASE is executed by SQL Server itself, so the target path is resolved
                // on the database server, not by this web process.
                string strsql = "backup database vtonepdm to disk=@disk";
                mycmd = new SqlCommand(strsql, myconn);
                mycmd.Parameters.AddWithValue("@disk", dPath);
                mycmd.ExecuteNonQuery();

                // Because the stored source paths end with a backslash, CopyFolder's dirName is
                // empty at the top level, so the contents go straight into folderfiles and
                // ftpfiles, with subfolders recreated beneath them.
                CopyFolder(folder_path, gPath + goalFolder + "\\folderfiles");
                CopyFolder(ftp_path, gPath + goalFolder + "\\ftpfiles");

                lbl_state.Text = "提示：手工备份数据成功！";
            }
            else
            {
                lbl_state.Text = "提示：数据保存路径设置有误，请重新设置！";
            }
        }
        catch(Exception ex)
        {
            lbl_state.Text = "提示：手工备份数据失败！";
            lbl_state.Text = ex.Message;
        }
        finally
        {
            myconn.Close();
        }
    }

    /// <summary>
    /// Recursively copies strFromPath into a folder of the same last-segment name under strToPath,
    /// overwriting existing files; a missing source is silently skipped. Example: from C:\a\docs to
    /// D:\b copies C:\a\docs\x.txt to D:\b\docs\x.txt, and subfolder C:\a\docs\sub recurses with
    /// target D:\b\docs, giving D:\b\docs\sub.
    /// </summary>
    private void CopyFolder(string strFromPath, string strToPath)
    {
        if (!Directory.Exists(strFromPath))
        {
            return;
        }


        // Slashes are normalised to backslashes so the LastIndexOf("\\") splits below see a single
        // separator kind.
        strFromPath = strFromPath.Replace("/", @"\");
        strToPath = strToPath.Replace("/", @"\");
        //指定目标路径中，创建源目录名
        string dirName = strFromPath.Substring(strFromPath.LastIndexOf("\\") + 1, strFromPath.Length - strFromPath.LastIndexOf("\\") - 1);

        if (!Directory.Exists(strToPath + "\\" + dirName))
        {
            Directory.CreateDirectory(strToPath + "\\" + dirName);


        }

        //情况一：拷贝当前文件夹的所有文件到指定位置
        string[] fileList = Directory.GetFiles(strFromPath);    //获取文件列表
        for (int i = 0; i < fileList.Length; i++)       //遍历当前文件目录下的所有文件
        {
            // fileName is the text after the last backslash, i.e. the bare file name; File.Copy
            // with true replaces files left by an earlier run.
            string fileName = fileList[i].Substring(fileList[i].LastIndexOf("\\") + 1, fileList[i].Length - fileList[i].LastIndexOf("\\") - 1);
            File.Copy(fileList[i], strToPath + "\\" + dirName + "\\" + fileName, true);
        }

        //情况二：判断有没有子目录，有，则递归拷贝，没有则直接结束
        DirectoryInfo dir = new DirectoryInfo(strFromPath);
        DirectoryInfo[] subDir = dir.GetDirectories();  //获取源文件目录下的所有子目录
        for (int j = 0; j < subDir.Length; j++)         //遍历该目录下的所有子目录
        {
            // The subfolder name from subDir[j].ToString() is appended to the source path, and the
            // recursion targets the folder just created, so nesting depth is preserved.
            string fromPath = strFromPath + "\\" + subDir[j].ToString();    //形成原目录中的子目录，用于递归

            CopyFolder(fromPath, strToPath + "\\" + dirName);
        }
    }

    /// <summary>
    /// Returns the current date in the server culture's short date format.
    /// </summary>
    private string getToday()
    {
        DateTime dateValue;
        dateValue = DateTime.Now;
        return dateValue.Date.ToShortDateString();

    }

    /// <summary>
    /// Builds an unpadded year-month-day string for days_ago days before today; when today's day
    /// number is larger, only the day is reduced, e.g. day 20 with days_ago 5 gives day 15 of the
    /// current month.
    /// </summary>
    private string getToDeleteDay(int days_ago)
    {
        int myday, month, year;
        DateTime dateValue;
        dateValue = DateTime.Now;
        myday = Convert.ToInt32(dateValue.Day);
        dateValue = DateTime.Now;
        month = Convert.ToInt32(dateValue.Month);
        dateValue = DateTime.Now;
        year = Convert.ToInt32(dateValue.Year);
        if (myday < days_ago)
        {
            month -= 1;
            if (month == 0)
            {
                month = 12;
                year -= 1;
            }
            myday = 30 - (days_ago - myday);

        }
        else if (myday == days_ago)
        {
            myday = 30;
            month -= 1;
            if (month == 2)
            {
                myday = 28;
            }

        }
        else if (myday > days_ago)
        {
            myday = myday - days_ago;
        }
        return year.ToString() + '-' + month.ToString() + '-' + myday.ToString();
    }
}
