/*
 * Page helpers that write inline script into the current HTTP response and look up users and
 * permissions through LDBcon. They also assemble storage paths by walking parent links, delete
 * records and stored files tied to a file number, and read licence and trial values from a
 * password-protected Access file through the Jet OLE DB provider. SQL is either parameterized or
 * concatenated with values passed through sqlQuote (inside quotes) or sqlNum (bare numbers).
 * checkUserReadRight chains getPowerFromLoginid with per-file loan, send and block tables. Many
 * methods catch exceptions and return a default such as false, "" or 0, so a failed query reads as
 * a negative answer.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Web;

public class commons
{

    public commons()
    {
    }
    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    public static string sqlQuote(string s)
    {
        // Doubles each apostrophe so the value can sit inside a '...' SQL literal: O'Brien becomes
        // O''Brien. The caller still supplies the surrounding quotes, and null becomes an empty
        // string.
        return s == null ? "" : s.Replace("'", "''");
    }
    /// <summary>
    /// Same conversion as the private helper in LDBconTow: an integer literal, otherwise NULL.
    /// </summary>
    private static string sqlNum(string s)
    {
        long n;
        return long.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)
            ? n.ToString(CultureInfo.InvariantCulture) : "NULL";
    }
    /// <summary>
    /// 重新登录
    /// </summary>
    public static void relogin()
    {
        // The script sends the window that opened this one (opener) to ../relogin.aspx, relative
        // to the current page, then closes itself. In a window that no script opened, opener is
        // null and the navigation fails in the browser. Server-side processing continues.
        HttpContext.Current.Response.Write("<script>");
        HttpContext.Current.Response.Write("opener.document.location='../relogin.aspx';");
        HttpContext.Current.Response.Write("window.close();");
        HttpContext.Current.Response.Write("</script>");
    }

    /// <summary>
    /// JavaScript消息提示的函数！！！
    /// </summary>
    /// <param name="Message">提示框内容</param>
    public static void MsgBox(string Message)
    {
        // Message is placed unescaped inside a single-quoted script string. Callers must pass text
        // without apostrophes, backslashes or line breaks, or the alert script will not parse.
        HttpContext.Current.Response.Write("<SCRIPT LANGUAGE='JavaScript'>");
        HttpContext.Current.Response.Write("alert('" + Message + "')");
        HttpContext.Current.Response.Write("</SCRIPT>");
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public static void closeWindow()
    {
        HttpContext.Current.Response.Write("<script>");
        HttpContext.Current.Response.Write("window.close();");
        HttpContext.Current.Response.Write("</script>");
    }

    public static void sessionTimeout(object s)
    {
        // Only writes an alert when s is null; it neither ends the response nor redirects, so the
        // calling page keeps running.
        if (s == null) MsgBox("您的会话已经过期,请重新登录!");
    }

    /// <summary>
    /// Only the exact empty string counts as missing: null and " " both return true.
    /// </summary>
    public static Boolean checkSession(string s)
    {
        if (s == "")
            return false;
        else
            return true;
    }

    public static String openDocpage(object idd)
    {
        // Returns script text, not a URL: an id of " 12 " gives
        // openw('docpage2.aspx?id=12','806','541'). The page must define the client function
        // openw. A null idd throws NullReferenceException.
        return "openw('docpage2.aspx?id=" + idd.ToString().Trim() + "','806','541')";
    }

    public static String _openDocpage(object idd)
    {
        // Same call with the page path prefixed by ../document/.
        return "openw('../document/docpage2.aspx?id=" + idd.ToString().Trim() + "','806','541')";
    }
    /// <summary>
    /// get user info from database according to sessionLoginId
    /// </summary>
    public static string getUserInfo(string sessionLoginId, string toGet)
    {
        // toGet is both the selected column list and the column read back, so it must be a single
        // column name of vtUser.
        string sql = "select " + toGet + " from vtUser where loginid='" + sqlQuote(sessionLoginId) + "'";
        return LDBcon.comClassRetStr(sql, toGet);
    }
    public static string getLoginidFromUname(string uname)
    {
        // Parameterized lookup returning the loginid of the first matching row; no match or any
        // error gives "". Returning inside the loop still runs finally, which closes the
        // connection.
        string sql = "select loginid from vtuser  where UName=@uname";
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = new SqlCommand(sql, con);
        cmd.Parameters.AddWithValue("@uname", uname ?? "");
        try
        {
            con.Open();
            SqlDataReader myreader = cmd.ExecuteReader();
            while (myreader.Read())
            {
                return myreader["loginid"].ToString();
            }
            myreader.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return "";
    }
    /// <summary>
    /// 根据LoginId和TreeId判断用户是否对该TreeId具有某个权限
    /// </summary>
    /// <param name="logid">用户名</param>
    /// <param name="treeid">treeid</param>
    /// <param name="whichRight">reads</param>
    /// <returns>是否具有该权限</returns>
    public static Boolean getPowerFromLoginid(string logid, string treeid, string whichRight)
    {
        // Runs two queries on one open connection: the login's roleid from vtUser, then column
        // whichRight of the vtfile_power row for that tree and role. The first reader is closed
        // before the second command, because a connection without multiple active result sets
        // allows one open reader. If the login has no row, rl stays empty, the second statement
        // cannot run, and the caught exception leaves the result false.
        SqlConnection con = LDBcon.getcon();
        SqlDataReader myreader = null;
        string sql = "";
        string rl = "";
        sql = "select roleid from vtUser where loginid=@loginid";
        SqlCommand cmd = new SqlCommand(sql, con);
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@loginid", logid ?? "");
        Boolean power = false;
        con.Open();
        try
        {
            myreader = cmd.ExecuteReader();
            if (myreader.Read()) rl = myreader["roleid"].ToString().Trim();
            myreader.Close();
            // whichRight is inserted as a column name, so it must be a vtfile_power column such as
            // reads.
            sql = "select " + whichRight + "  from vtfile_power where treeid=" + sqlNum(treeid) + " and  roleid=" + rl;
            cmd = new SqlCommand(sql, con);
            myreader = cmd.ExecuteReader();
            // The value's text must parse as True or False, as a bit column gives. Text such as 1
            // throws, and the method returns false.
            if (myreader.Read()) power = Boolean.Parse(myreader[whichRight].ToString());
            myreader.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return power;
    }

    /// <summary>
    /// 根据角色确定对于某treeid有的权限
    /// </summary>
    /// <param name="rl">角色</param>
    /// <param name="treeid">文件类别ID</param>
    /// <param name="delAdd">delAdd</param>
    /// <returns>角色对于某类文件是否有该权限</returns>
    public static Boolean getPowerFromRole(string rl, int treeid, string delAdd)
    {
        SqlConnection con = LDBcon.getcon();
        // rl is converted with Convert.ToInt32 before the try. A non-numeric role therefore
        // reaches the caller as a FormatException instead of returning false. delAdd names the
        // column read and parsed.
        string sql = "select * from vtfile_power where treeid=" + treeid + "and  roleid=" + Convert.ToInt32(rl);
        SqlCommand cmd = new SqlCommand(sql, con);
        cmd.CommandType = CommandType.Text;
        Boolean power = false;
        try
        {
            con.Open();
            SqlDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                power = Boolean.Parse(myreader[delAdd].ToString());
            }
            myreader.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return power;
    }
    /// <summary>
    /// check user whether has the system right
    /// </summary>
    /// <param name="userLoginid">userLoginid</param>
    /// <param name="whichRight">系统权限</param>
    /// <returns>是否有权限</returns>
    public static Boolean checkSysRight(string userLoginid, string whichRight)
    {
        // Runs two lookups: the user's roleid, then whether that role's vtrole row has column
        // whichRight equal to 1. whichRight must name a vtrole column.
        int userroleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + sqlQuote(userLoginid) + "'", "roleid");
        return LDBcon.checkexit("select roleid from vtrole where roleid=" + userroleid + " and  "
                     + whichRight + "=1");
    }
    /// <summary>
    /// get full folder path
    /// </summary>
    /// <param name="currentFolderid">currentFolderid</param>
    /// <returns>返回全地址</returns>
    public static String getTotalPath_pfile(string currentFolderid, string pathType)
    {
        // Walks fatherfolderid links upward, prepending each folder's fpath, until it reaches a
        // folder with tops=1, whose fpath goes in front. Example: folder 9 ("c\") is under 4
        // ("b\"), which is under top folder 1 ("a\"). The first pass gives "c\" and moves to 4;
        // the second gives "b\c\" and moves to 1, which is top, so the result is "a\b\c\". A top
        // folder passed in returns its own fpath. An empty parent id ends the walk with no top
        // part.
        bool flag = true;
        string tempstr = "";

        if (LDBcon.checkexit("select folderid from pfolder where folderid='" + sqlQuote(currentFolderid) + "' and tops=1"))
        {
            return LDBcon.comClassRetStr("select fpath from pfolder where folderid='" + sqlQuote(currentFolderid) + "'", "fpath");
        }
        String fatherfolder = "";
        string totaltop = "";
        while (flag)
        {
            //获取上一层的文件夹Id
            fatherfolder = LDBcon.comClassRetStr("select fatherfolderid from pfolder where folderid=" + sqlNum(currentFolderid), "fatherfolderid");
            //获取上一层的文件夹路径
            tempstr = LDBcon.comClassRetStr("select fpath from pfolder where folderid=" + sqlNum(currentFolderid), "fpath") + tempstr;
            currentFolderid = fatherfolder;
            if (string.IsNullOrEmpty(currentFolderid)) break;
            if (LDBcon.checkexit("select folderid from pfolder where folderid='" + sqlQuote(currentFolderid) + "' and tops=1"))
            {
                totaltop = LDBcon.comClassRetStr("select fpath from pfolder where folderid='" + sqlQuote(currentFolderid) + "'", "fpath");
                flag = false;
            }
        }
        return totaltop + tempstr;
    }
    /// <summary>
    /// get full folder path
    /// </summary>
    /// <param name="currentTreeid">currentTreeid</param>
    /// <returns>返回全地址</returns>
    public static String getTotalPath(string currentTreeid, string pathType)
    {
        // Builds a node's path from the ftppath column for pathType "ftp" or the fpath column for
        // "folder"; any other type gives "". A node whose own parent name is K0, compared
        // case-insensitively, is the top row, and its path is returned. Otherwise each pass tests
        // whether the parent is the top row or empty, then prepends the current path and moves up.
        // Example: node 30 ("y/") under 20 ("x/") under top row 10 ("r/") gives "r/x/y/".
        bool flag = true;
        string tempstr = "";

        string fatherTreename = LDBcon.comClassRetStr("select fathertreename from vttree where treeid=" + sqlNum(currentTreeid), "fathertreename");
        if (fatherTreename.Trim().ToLower() == "k0")
        {
            if (pathType == "ftp")
            {
                return LDBcon.comClassRetStr("select ftpPath from vttree where fathertreename ='K0'", "ftppath").Trim();
            }
            else if (pathType == "folder")
            {
                return LDBcon.comClassRetStr("select fPath from vttree where fathertreename ='K0'", "fpath").Trim();
            }
            else
            {
                return "";
            }
        }
        string fatherTreeid = LDBcon.comClassRetStr("select fathertreeid from vttree where treeid=" + sqlNum(currentTreeid), "fathertreeid");
        string k0_treeid = LDBcon.comClassRetStr("select treeid from vttree where fatherTreeName='K0'", "treeid");
        if (pathType == "ftp")
        {
            while (flag)
            {
                if (fatherTreeid == k0_treeid || string.IsNullOrEmpty(fatherTreeid)) flag = false;
                tempstr = LDBcon.comClassRetStr("select ftppath from vttree where treeid=" + sqlNum(currentTreeid), "ftppath") + tempstr;
                currentTreeid = fatherTreeid;
                fatherTreeid = LDBcon.comClassRetStr("select fathertreeid from vttree where treeid=" + sqlNum(currentTreeid), "fathertreeid");
            }
            return LDBcon.comClassRetStr("select ftpPath from vttree where fathertreename ='K0'", "ftppath") + tempstr;
        }
        else if (pathType == "folder")
        {
            while (flag)
            {
                if (fatherTreeid == k0_treeid || string.IsNullOrEmpty(fatherTreeid)) flag = false;
                tempstr = LDBcon.comClassRetStr("select fpath from vttree where treeid=" + sqlNum(currentTreeid), "fpath") + tempstr;
                currentTreeid = fatherTreeid;
                fatherTreeid = LDBcon.comClassRetStr("select fathertreeid from vttree where treeid=" + sqlNum(currentTreeid), "fathertreeid");
            }
            return LDBcon.comClassRetStr("select fPath from vttree where fathertreename ='K0'", "fpath") + tempstr;
        }
        else
        {
            return "";
        }

    }

    #region ******delete files********************
    /// <summary>
    /// delete the attfile and oldversion table records
    /// </summary>
    public static void deleteAll_other(string fileno)
    {
        // Deletes rows for one fileno from eight tables, each through its own LDBcon.executeQry
        // call. If one throws, the deletes before it have already run, and the exception reaches
        // the caller. The vtfile row is not touched.
        try
        {
            string sql = "delete from noRightFile where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from sentfile where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from fileapp where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from lentfile where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from oldversion where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from attfile where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from related where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
            sql = "delete from toTree where fileno='" + sqlQuote(fileno) + "'";
            LDBcon.executeQry(sql);
        }
        catch
        {
            throw;
        }
    }
    /// <summary>
    /// 根据oldversion Id, 删除旧版本st相应的文件
    /// </summary>
    /// <param name="oldversion_id"></param>
    public static void deleteFile_oldVersion(int oldversion_id)
    {
        // The trimmed, lower-cased saveway picks which sysftp lookup gives the location, and a
        // non-empty location goes to CryptoHelp.deleteFtpFile. Any other saveway does nothing. The
        // oldVersion row stays, and every error is ignored.
        try
        {
            string fileLocation = "";
            string saveway = LDBcon.comClassRetStr("select saveway from oldVersion where id=" + oldversion_id, "saveway");
            if (saveway.Trim().ToLower() == "ftp")
            {
                fileLocation = sysftp.getFtpPath_fromOldversionId(oldversion_id);
                if (fileLocation != "")
                {
                    CryptoHelp.deleteFtpFile(fileLocation);
                }
            }
            else if (saveway.Trim().ToLower() == "folder")
            {
                fileLocation = sysftp.getFolderFtpPath_fromOldversionId(oldversion_id);
                if (fileLocation != "")
                {
                    CryptoHelp.deleteFtpFile(fileLocation);
                }
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// 删除文件所有的旧版本st相应的文件
    /// </summary>
    /// <param name="fileno"></param>
    public static void deleteFile_oldVersion_all(string fileno)
    {
        // Must run before deleteAll_other, which removes the oldversion rows whose ids are read
        // here. An error while reading ends the loop silently and skips the remaining versions.
        int versionid;
        string sql = "select id from oldversion where fileno=@fileno";
        SqlConnection con = LDBcon.getcon();
        SqlCommand myCommand = new SqlCommand(sql, con);
        myCommand.CommandType = CommandType.Text;
        myCommand.Parameters.AddWithValue("@fileno", fileno ?? "");
        try
        {
            con.Open();
            SqlDataReader myreader = myCommand.ExecuteReader();
            while (myreader.Read())
            {
                versionid = Convert.ToInt32(myreader["id"]);
                deleteFile_oldVersion(versionid);
            }
            myreader.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }
    #endregion **********end delete files
    /// <summary>
    /// Sums file sizes in bytes recursively: a folder with files of 100 and 50 bytes plus a
    /// subfolder holding 25 bytes gives 175. A missing path gives 0; errors such as access denied
    /// propagate.
    /// </summary>
    public static long GetDirectoryLength(string dirPath)
    {
        //判断给定的路径是否存在,如果不存在则退出
        if (!Directory.Exists(dirPath))
        {
            return 0;
        }

        long len = 0;

        //定义一个DirectoryInfo对象
        DirectoryInfo di = new DirectoryInfo(dirPath);

        //通过GetFiles方法,获取di目录下的所有文件的大小
        foreach (FileInfo fi in di.GetFiles())
        {
            len += fi.Length;
        }

        //获取di下所有的文件夹,并存放于dis中
        DirectoryInfo[] dis = di.GetDirectories();
        if (dis.Length > 0)
        {
            for (int i = 0; i < dis.Length; i++)
            {
                len += GetDirectoryLength(dis[i].FullName);
            }
        }
        return len;
    }
    /// <summary>
    /// Returns true only if people from the first vtpdm row is strictly greater than the vtuser row
    /// count: 11 against 10 gives true, and 10 against 10 gives false. Here people is converted
    /// directly, while get_userNum first passes it through DESHelper.DecryptDES. Non-integer text
    /// throws, is caught, and gives false.
    /// </summary>
    public static Boolean checkUserNumber(string accessDb)
    {
        int useNum = 0;
        bool flag = false;
        string mdbpath = accessDb.Trim();
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath +
            ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from vtpdm";
        //查询现有正式用户数
        int currentNum = LDBcon.comClassRetInt("select count(*) as count from vtuser ", "count");
        con.Open();
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                useNum = Convert.ToInt32(myreader["people"].ToString().Trim());
            }
            myreader.Close();
            if (useNum <= currentNum)
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return flag;
    }
    /// <summary>
    /// Trimmed name column of the first vtpdm row; "" if there is no row or a read error.
    /// </summary>
    public static string getCompanyName(string accessDb)
    {
        string mdbpath = accessDb.Trim();
        string companyName = "";
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath +
            ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from vtpdm";
        con.Open();
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                companyName = myreader["name"].ToString().Trim();
            }
            myreader.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return companyName;
    }
    /// <summary>
    /// Same as getCompanyName, for the ver column.
    /// </summary>
    public static string getVer(string accessDb)
    {
        string mdbpath = accessDb.Trim();
        string ver = "";
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath +
            ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from vtpdm";
        con.Open();
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                ver = myreader["ver"].ToString().Trim();
            }
            myreader.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return ver;
    }
    /// <summary>
    /// 删除目录
    /// </summary>
    /// <param name="path"></param>
    public static void DeletePath2(DirectoryInfo path)
    {
        // Each subdirectory is emptied recursively and then deleted, then the files are deleted.
        // The directory passed in remains, and errors such as a read-only file propagate.
        DirectoryInfo[] ds = path.GetDirectories();
        FileInfo[] fs = path.GetFiles();
        foreach (DirectoryInfo d in ds)
        {
            DeletePath2(d);
            d.Delete();
        }
        foreach (FileInfo f in fs)
        {
            f.Delete();
        }
    }
    public static Boolean checkUserReadRight(string loginid, string fileno, string xmlpath)
    {
        // Tries grants in order and returns true at the first. The first is the role's reads flag
        // for the file's tree, unless singleFileRight is "true" and a noRightFile row names this
        // login. Then come an unexpired loan in the state given in the query, an unexpired sent
        // copy, the db_owner role, and being fileAdministrator of the file's tree. A noRightFile
        // row therefore cancels only the role grant.
        string singleRight = vtconfig.GetElement(xmlpath, "singleFileRight").ToString().Trim();
        string noreadid = "";
        Boolean power;
        string lendid;
        string sendid;
        string rolename;
        if (singleRight.ToLower() == "true")
        {
            noreadid = LDBcon.comClassRetStr("select id from noRightFile where forbidLoginid='" + sqlQuote(loginid) + "' and fileno='" + sqlQuote(fileno) + "'", "id");
        }
        power = commons.getPowerFromLoginid(loginid,
            LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + sqlQuote(fileno) + "'", "treeid"), "reads");
        if (power == true && noreadid == "")
        {
            return true;
        }

        // edate must be later than today at midnight, so an edate of today 00:00 no longer counts,
        // while a null edate never expires. The date is inserted in DateTime's default text form,
        // which follows the server culture.
        lendid = LDBcon.comClassRetStr("select id from lentFile where lenderid='" + sqlQuote(loginid) + "' and fileno='"
            + sqlQuote(fileno) + "' and state='同意' and ( edate is null or edate > '" + DateTime.Now.Date + "')", "id");
        if (lendid != "")
        {
            return true;
        }

        sendid = LDBcon.comClassRetStr("select id from sentFile where receiver='" + sqlQuote(loginid) + "' and fileno='"
            + sqlQuote(fileno) + "' and (edate is null or edate > '" + DateTime.Now.Date + "')", "id");
        if (sendid != "")
        {
            return true;
        }

        rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser "
                        + "where vtuser.loginid='" + sqlQuote(loginid) + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        if (rolename.Trim() == "db_owner")
        {
            return true;
        }
        if (LDBcon.comClassRetStr("select id from vttree ,vtfile where vtfile.fileno='" + sqlQuote(fileno) + "' and vtfile.treeid= vttree.treeid and vttree.fileAdministrator='" + sqlQuote(loginid) + "'", "id") != "")
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 检查补丁试用次数
    /// </summary>
    /// <param name="accessPath"></param>
    /// <returns></returns>
    public static int checkTrialNumber(string accessPath)
    {
        // Returns 909 when the file is missing or a step inside the try fails. Otherwise
        // trial_number is passed through DESHelper.DecryptDES with LDBcon.crppwd and returned as
        // read. While that value is below 902, the value plus one is encrypted and written back: a
        // stored 5 writes 6 and returns 5. With no trial row, the method returns 0 and the update
        // matches nothing.
        int useNum = 0;
        string mdbpath = "";

        if (System.IO.File.Exists(accessPath))
        {
            mdbpath = accessPath;

        }
        else
        {
            return 909;
        }
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath + ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from trial where trial_company='elvovan'";
        con.Open();
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                useNum = Convert.ToInt32(DESHelper.DecryptDES(myreader["trial_number"].ToString().Trim(), LDBcon.crppwd));

            }
            myreader.Close();
            if (useNum < 902)
            {
                int i = useNum + 1;
                cmd.CommandText = "update trial set trial_number='" + DESHelper.EncryptDES(i.ToString().Trim(), LDBcon.crppwd) + "' where trial_company='elvovan'";
                cmd.ExecuteNonQuery();
            }
        }
        catch
        {
            useNum = 909;//如果报错，试用版不允许登录
        }
        finally
        {
            con.Close();
        }
        return useNum;
    }
    /// <summary>
    /// 检查补丁试用天数
    /// </summary>
    /// <param name="accessPath"></param>
    /// <returns></returns>
    public static Boolean checkTrialDays(string accessPath)
    {
        // A missing file gives false. If the decrypted trial_firstDay equals 1900-1-1, today's
        // short date is encrypted and stored, and the count stays 0. Otherwise the count is the
        // number of whole days since that date: 30 still gives true, and 31 gives false. No trial
        // row gives true; a failure inside the try gives false.
        int useNum = 0;
        string mdbpath = "";
        Boolean flag = true;
        if (System.IO.File.Exists(accessPath))
        {
            mdbpath = accessPath;

        }
        else
        {
            return false;
        }
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath + ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from trial where trial_company='elvovan'";
        con.Open();
        string firstDay = "";
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                firstDay = DESHelper.DecryptDES(myreader["trial_firstDay"].ToString().Trim(), LDBcon.crppwd);

                myreader.Close();
                if (Convert.ToDateTime(firstDay) == Convert.ToDateTime("1900-1-1"))
                {
                    cmd.CommandText = "update trial set trial_firstDay='" + DESHelper.EncryptDES(DateTime.Now.Date.ToShortDateString(), LDBcon.crppwd) + "' where trial_company='elvovan'";
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    TimeSpan days = DateTime.Now.Date - Convert.ToDateTime(firstDay);
                    useNum = days.Days;
                }
            }
            if (useNum > 30)
            {
                return false;
            }
        }
        catch
        {
            flag = false;//如果报错，试用版不允许登录
        }
        finally
        {
            con.Close();
        }
        return flag;
    }

    public static void check_verflag(string accessPath)
    {
        // Stores its result in the shared static LDBcon.ver_flag instead of returning it. The
        // value is the trimmed, lower-cased ver_flag of the first vtpdm row, or "" when the file
        // is missing, no row exists or reading fails. An Open failure propagates and leaves the
        // field unchanged.
        string result = "";
        string mdbpath = "";
        if (System.IO.File.Exists(accessPath))
        {
            mdbpath = accessPath;

        }
        else
        {
            LDBcon.ver_flag = "";
            return;
        }
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath + ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from vtpdm";
        con.Open();
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                result = myreader["ver_flag"].ToString().Trim().ToLower();

                myreader.Close();
            }
        }
        catch
        {
            result = "";          
        }
        finally
        {
            con.Close();
        }
        LDBcon.ver_flag = result;
    }
    /// <summary>
    /// get user number from accesDb
    /// </summary>
    /// <param name="accessPath"></param>
    /// <returns></returns>
    public static int get_userNum(string accessPath)
    {
        // people from the first vtpdm row is decrypted and converted to int; a missing file, no
        // row or any read error gives 0.
        int useNum = 0;
        string mdbpath = "";

        if (System.IO.File.Exists(accessPath))
        {
            mdbpath = accessPath;

        }
        else
        {
            return 0;
        }
        string strSql = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;" +
            "Data Source=" + mdbpath + ";Jet OLEDB:Database Password=" + LDBcon.accessDataPwd;
        OleDbConnection con = new OleDbConnection(strSql);
        OleDbCommand cmd = con.CreateCommand();
        cmd.CommandText = "select * from vtpdm";
        con.Open();
        try
        {
            OleDbDataReader myreader = cmd.ExecuteReader();
            if (myreader.Read())
            {
                useNum = Convert.ToInt32(DESHelper.DecryptDES(myreader["people"].ToString().Trim(), LDBcon.crppwd));

                myreader.Close();
            }
        }
        catch
        {
            useNum = 0;
        }
        finally
        {
            con.Close();
        }
        return useNum;
    }
}
