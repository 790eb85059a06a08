/*
 * Loads file and user rows from the database into lists, and runs FTP commands (create directory,
 * remove directory, delete file) along with string helpers for FTP paths. VtService turns a
 * delimited id list into a parameterized IN query, maps each row to an object, and closes the
 * connection in a finally block. The FtpManager overloads in sysftp strip a trailing separator,
 * map a method name to an FTP verb, attach credentials and send the request. Credentials are
 * passed in, read from the ftplogin row with ftpDefault=1, or read from an XML file through
 * vtconfig.GetElement. The path helpers add or remove trailing separators and join a root address,
 * a tree path and a stored relative path into a full FTP address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Net;
using System.Data.SqlClient;



public class VtService
{
    public static List<VtFile> SelectByid(string id)
    {
        SqlConnection connection = LDBcon.getcon();

        SqlCommand command = connection.CreateCommand();


        if (id != "")
        {
            string[] ids = (id ?? "").Split(',');
            string[] names = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                names[i] = "@id" + i;
                command.Parameters.AddWithValue(names[i], ids[i].Trim());
            }
            command.CommandText = string.Format("select * from vtFile where id in ({0})", string.Join(",", names));
        }
        else
        {
            // An empty id still runs a query, but only a row whose id is 0 can match, so the
            // result is normally an empty list.
            command.CommandText = "select * from vtFile where id=0";
        }

        // The connection is opened outside the try, so a failure to open reaches the caller
        // instead of being absorbed by the empty catch.
        connection.Open();

        List<VtFile> list = new List<VtFile>();
        try
        {

            // Any exception while reading or converting a row is swallowed, and the caller
            // receives the rows added before the failure, possibly none.
            SqlDataReader sdr = command.ExecuteReader();
            while (sdr.Read())
            {
                VtFile vtfile = new VtFile();
                // Convert.ToInt32 and Convert.ToDateTime throw on a DBNull value, which ends the
                // loop through the catch. The Convert.ToString fields turn DBNull into an empty
                // string.
                vtfile.Id = Convert.ToInt32(sdr["id"]);
                vtfile.Fileno = Convert.ToString(sdr["fileno"]);
                vtfile.Fname = Convert.ToString(sdr["fname"]);
                vtfile.Sector = Convert.ToString(sdr["sector"]);
                vtfile.People = Convert.ToString(sdr["people"]);
                vtfile.FileState = Convert.ToString(sdr["filestate"]);
                vtfile.Cdate = Convert.ToDateTime(sdr["cdate"]);
                vtfile.Version = Convert.ToString(sdr["version"]);
                list.Add(vtfile);
            }
            sdr.Close();
        }
        catch
        {

        }
        finally
        {
            // Runs on every path, so the connection is closed even when reading failed.
            connection.Close();
        }
        return list;
    }


    /// <summary>
    /// 获取姓名
    /// </summary>
    /// <returns></returns>
    public static List<vtUser> SelectUser(string mid)
    {
        // Returns loginid, uname and dept for each matching vtUser row. The loginids come bound as
        // @loginid0, @loginid1 and so on.
        SqlConnection connection = LDBcon.getcon();


        SqlCommand command = connection.CreateCommand();

        

        // When mid is empty, CommandText is never set. ExecuteReader then throws inside the try,
        // the catch absorbs it, and an empty list is returned.
        if (mid != "")
        {
            // The separator is the three-character sequence quote, comma, quote, and pieces are
            // not trimmed. For example, "a','b" yields "a" and "b", while "a, b" stays one value.
            string[] loginids = (mid ?? "").Split(new string[] { "','" }, StringSplitOptions.None);
            string[] names = new string[loginids.Length];
            for (int i = 0; i < loginids.Length; i++)
            {
                names[i] = "@loginid" + i;
                command.Parameters.AddWithValue(names[i], loginids[i]);
            }
            command.CommandText = string.Format("select * from vtUser where loginid in ( {0})", string.Join(",", names));
        }
       
        connection.Open();

        List<vtUser> list = new List<vtUser>();
        try
        {
            SqlDataReader sdr = command.ExecuteReader();
            while (sdr.Read())
            {
                vtUser vtFileAut = new vtUser();
                vtFileAut.Loginid = Convert.ToString(sdr["loginid"]);
                vtFileAut.Uname = Convert.ToString(sdr["uname"]);
                vtFileAut.Dept = Convert.ToString(sdr["dept"]);
                
                list.Add(vtFileAut);
            }
            sdr.Close();
        }
        catch
        {

        }
        finally
        {
           
            connection.Close();
        }
        return list;
    }
    
}

public class sysftp
{
    public sysftp()
    { }

    #region FtpManager   对文件的一些操作(删除、创建目录)

    /// <summary>
    /// FtpManager
    /// 对文件的一些操作
    /// </summary>
    /// <param name="fatherftp">存放文件的ftp路径</param>
    /// <param name="ftpUser">ftp账户</param>
    /// <param name="ftpPassWord">ftp密码</param>
    /// <param name="method">执行命令</param>
    /// <param name="error">错误信息</param>
    /// <param name="sucess">返回信息</param>
    public static void FtpManager(string fatherftp, string ftpUser,
                                        string ftpPassWord, string method, Label error, string sucess)
    {
        // Removes only one trailing '/' or '\' before building the Uri. An empty fatherftp makes
        // Substring throw.
        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(uri);

        // A method other than the three recognized names leaves the FtpWebRequest default method
        // in place.
        if (method == "MakeDirectory")
            ftp.Method = "MKD";  //创建目录
        if (method == "RemoveDirectory")
            ftp.Method = "RMD";   //删除目录
        if (method == "DeleteFile")
            ftp.Method = "DELE";  //删除文件  当前目录存在文件或目录则出错

        // User name and password are trimmed before use, so surrounding spaces in the stored
        // values do not reach the server.
        ftp.Credentials = new NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());

        // A rejected command, such as removing a non-empty directory, surfaces as a WebException
        // from GetResponse and propagates to the caller. The response is closed only after
        // success.
        FtpWebResponse r = (FtpWebResponse)ftp.GetResponse();
        r.Close();
    }
    #endregion

    #region FtpManager   对文件的一些操作(删除、创建目录)

    /// <summary>
    /// 重载
    /// FtpManager
    /// 对文件的一些操作
    /// </summary>
    /// <param name="fatherftp">存放文件的ftp路径</param>
    /// <param name="ftpUser">ftp账户</param>
    /// <param name="ftpPassWord">ftp密码</param>
    /// <param name="method">执行命令</param>
    public static void FtpManager(string fatherftp, string ftpUser,
                                        string ftpPassWord, string method)
    {
        // Same steps as the overload above but without the Label and message arguments. The pfile
        // helpers below call this overload.
        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(uri);

        if (method == "MakeDirectory")
            ftp.Method = "MKD";  //创建目录
        if (method == "RemoveDirectory")
            ftp.Method = "RMD";   //删除目录
        if (method == "DeleteFile")
            ftp.Method = "DELE";  //删除文件  当前目录存在文件或目录则出错

        ftp.Credentials = new NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());

        FtpWebResponse r = (FtpWebResponse)ftp.GetResponse();
        r.Close();
    }

    #endregion

    #region FtpManager   对文件的一些操作(删除、创建目录)

    /// <summary>
    /// 重载
    /// FtpManager
    /// 对文件的一些操作
    /// </summary>
    /// <param name="fatherftp">存放文件的ftp路径</param>
    /// <param name="method">执行命令</param>
    /// <param name="error">错误信息</param>
    /// <param name="sucess">返回信息</param>
    public static void FtpManager2(string fatherftp,
                                        string method, Label error, string sucess)
    {
        // Reads both credentials from the ftplogin row flagged ftpDefault=1 through getFtpUserPwd
        // before any path handling.
        string ftpUser = getFtpUserPwd("ftplogin");
        string ftpPassWord = getFtpUserPwd("ftppwd");

        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(uri);

        if (method == "MakeDirectory")
            ftp.Method = "MKD";  //创建目录
        if (method == "RemoveDirectory")
            ftp.Method = "RMD";   //删除目录
        if (method == "DeleteFile")
        {
            try
            {
                ftp.Method = "DELE";  //删除文件  当前目录存在文件或目录则出错
            }
            catch
            {

            }
        }

        ftp.Credentials = new NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());


        FtpWebResponse r = (FtpWebResponse)ftp.GetResponse();
        r.Close();
       
    }
    #endregion

    #region FtpManager   对文件的一些操作(删除、创建目录)

    /// <summary>
    /// 重载
    /// FtpManager
    /// 对文件的一些操作
    /// </summary>
    /// <param name="fatherftp">存放文件的ftp路径</param>
    /// <param name="method">执行命令</param>
    public static void FtpManager(string fatherftp,  string method)
    {
        // Same as FtpManager2 but without the Label and message arguments. The account is taken
        // from the default ftplogin row.
        string ftpUser = getFtpUserPwd("ftplogin");
        string ftpPassWord = getFtpUserPwd("ftppwd");

        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(uri);

        if (method == "MakeDirectory")
            ftp.Method = "MKD";  //创建目录
        if (method == "RemoveDirectory")
            ftp.Method = "RMD";   //删除目录
        if (method == "DeleteFile")
            ftp.Method = "DELE";  //删除文件  当前目录存在文件或目录则出错

        ftp.Credentials = new NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());
      

        FtpWebResponse r = (FtpWebResponse)ftp.GetResponse();
        r.Close();

    }
    #endregion

    #region//给文件路径结尾，添加斜杠
    /// <summary>
    /// 给文件路径加尾巴斜杠
    /// </summary>
    /// <param name="ftppath">ftp路径</param>
    /// <returns></returns>
    public static string addftpTail(string ftppath)
    {
        if (ftppath.Substring(ftppath.Length - 1, 1) != "/" && ftppath.Substring(ftppath.Length - 1, 1) != "\\")
        {
            return ftppath = ftppath + "/";
        }
        else
        {
            return ftppath;
        }
    }
    #endregion

    #region//给PEDM文件路径去除结尾，添加反斜杠
    /// <summary>
    /// 给PEDM文件路径去除结尾，添加反斜杠
    /// </summary>
    /// <param name="ftppath">ftp路径</param>
    /// <returns></returns>
    public static string addftpTail2(string ftppath)
    {
        ftppath = ftppath.Replace('/', '\\');
        if (ftppath.EndsWith("\\"))
        {
            return ftppath;
        }
        return ftppath = ftppath + "\\";
    }
    #endregion


    #region//给文件路径结尾，去除斜杠
    /// <summary>
    /// 给文件路径尾巴去除斜杠
    /// </summary>
    /// <param name="ftppath">ftp路径</param>
    /// <returns></returns>
    public static string cutftpTail(string ftppath)
    {
        // Removes just one final separator. For example, "a//" becomes "a/" and "a" is unchanged.
        // An empty string throws.
        if (ftppath.Substring(ftppath.Length - 1, 1) == "/" || ftppath.Substring(ftppath.Length - 1, 1) == "\\")
        {
            return ftppath = ftppath.Substring(0, ftppath.Length - 1);
        }
        else
        {
            return ftppath;
        }
    }
    #endregion

    #region//文件存在的路径
    /// <summary>
    /// 根据文件路径，判断文件存在路径
    /// </summary>
    /// <param name="ftppath">文件路径  数据库中保存 </param>
    /// <param name="ftpUserID">账户</param>
    /// <param name="ftpPassword">密码</param>
    /// <returns>返回文件存在路径</returns>
    public static string ftpFileExist(string ftppath, string ftpUserID, string ftpPassword)
    {
        FtpWebRequest reqFTP;
        FtpWebResponse ftpResponse = null;
        string ftpStatus = "";

        try
        {
            // addftpTail makes the URI end in '/' so NLST lists that directory. A connection or
            // listing failure is caught here instead of thrown.
            reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(addftpTail(ftppath)));
            reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
            reqFTP.Method = "NLST";//列出目录下的内容
            ftpResponse = (FtpWebResponse)reqFTP.GetResponse();
        }
        catch
        {
            ftpStatus = "";
        }
        finally
        {
            // ftpResponse stays null when the request failed, so only a response that was actually
            // obtained is closed.
            if (ftpResponse != null)
            {
                ftpResponse.Close();
            }
        }

        return ftpStatus;
    }
    #endregion

    #region//去除网址后面的名称
    /// <summary>
    /// 得到ftp地址根路径（去掉相对路径）
    /// </summary>
    /// <param name="ftpPath"></param>
    /// <returns></returns>
    public static string getFtppathRoot(string ftpPath)
    {
        string rootFtppath = ftpPath.Trim();                     //去除两端空格
        string Ftppath2 = rootFtppath.Substring(6);//去除最开始的“FTP://”信息，防止后面子串查找使用“/”搜索到“//”位置
        //下面两步是不知道数据库存储路径时通过ftp根文件夹搜索强行替换掉以避免出现程序中目录和FTP根文件创建错误的BUG
        string a = "\\";//标识本地PC路径符号
        string b = "/";//标识FTP根路径符号
        Ftppath2 = Ftppath2.Replace(a, b);//强行替换掉除第一个“/”以外的文件目录使其成为FTP形式形式的地址
        int i = Ftppath2.IndexOf("/");
        if (i != -1)
        {
            rootFtppath = Ftppath2.Substring(0, i);//截取第一个“/”后面的信息作为根FTP地址信息
        }
        else
            rootFtppath = Ftppath2;
        return "ftp://" + rootFtppath;
    }
    #endregion

    #region 从ftplogin表中得到ftp的账户和密码
    /// <summary>
    /// 从ftplogin表中得到ftp的账户和密码
    /// </summary>
    /// <param name="retVal"></param>
    /// <returns></returns>
    public static string getFtpUserPwd(string retVal)
    {
        // retVal serves as both the selected column and the column read back. The callers here
        // pass "ftplogin" and "ftppwd", reading from the row with ftpDefault=1.
        return LDBcon.comClassRetStr("select " + retVal + "  from ftplogin where ftpDefault=1", retVal);
    }
    #endregion

    #region pfile用户创建文件夹bool
    /// <summary>
    /// 用pfile里的账户和密码 创建一个顾件夹
    /// </summary>
    /// <param name="folderPath">文件夹的路径</param>
    /// <param name="xmlPath">xml的路径</param>
    public static bool createPfolderBool(string folderPath, string xmlPath)
    {
        // The configuration reads happen outside the try, so their exceptions propagate. Only
        // exceptions from the FTP call become a false result.
        string ftpLogin = vtconfig.GetElement(xmlPath, "pfilelogin");
        string ftpPwd = vtconfig.GetElement(xmlPath, "pfilepwd");

        try
        {
            FtpManager(folderPath, ftpLogin, ftpPwd, "MakeDirectory");
            return true;
        }
        catch
        {
            return false;
        }
    }
    #endregion

    #region pfile用户创建文件夹
    /// <summary>
    /// 用pfile里的账户和密码 创建一个顾件夹
    /// </summary>
    /// <param name="folderPath">文件夹的路径</param>
    /// <param name="xmlPath">xml的路径</param>
    public static void createPfolder(string folderPath, string xmlPath)
    {
        // Like createPfolderBool, but any FTP error propagates to the caller instead of being
        // reported as false.
        string ftpLogin = vtconfig.GetElement(xmlPath, "pfilelogin");
        string ftpPwd = vtconfig.GetElement(xmlPath, "pfilepwd");

        FtpManager(folderPath, ftpLogin, ftpPwd, "MakeDirectory");
    }
    #endregion

    #region pfile用户删除文件夹
    /// <summary>
    /// 用pfile里的账户和密码 删除一个空的文件夹
    /// </summary>
    /// <param name="folderPath">文件夹的路径</param>
    /// <param name="xmlPath">xml的路径</param>
    public static void deletePfolder(string folderPath, string xmlPath)
    {
        string ftpLogin = vtconfig.GetElement(xmlPath, "pfilelogin");
        string ftpPwd = vtconfig.GetElement(xmlPath, "pfilepwd");

        // Sends RMD with the pfilelogin and pfilepwd account from the XML file at xmlPath.
        FtpManager(folderPath, ftpLogin, ftpPwd, "RemoveDirectory");
    }
    #endregion

    #region pfile用户删除pfile文件
    /// <summary>
    /// 用pfile里的账户和密码 删除一个文件
    /// </summary>
    /// <param name="filePath">文件的路径</param>
    /// <param name="xmlPath">xml的路径</param>
    public static void deletePfile(string filePath, string xmlPath)
    {
        string ftpLogin = vtconfig.GetElement(xmlPath, "pfilelogin");
        string ftpPwd = vtconfig.GetElement(xmlPath, "pfilepwd");

        // Sends DELE with the pfile account. A missing file or rejected delete throws a
        // WebException to the caller.
        FtpManager(filePath, ftpLogin, ftpPwd, "DeleteFile");
    }
    #endregion

    #region 超级管理员账户删除文件
    /// <summary>
    /// 超级管理员账户删除文件
    /// </summary>
    /// <param name="filePath">文件的路径</param>
    /// <param name="ftpuser">ftp账户</param>
    /// <param name="ftppwd">ftp密码</param>
    public static void deleteFile(string filePath, string ftpuser, string ftppwd)
    {
        // Uses the credentials supplied by the caller rather than a stored account.
        FtpManager(filePath, ftpuser, ftppwd, "DeleteFile");
    }
    #endregion

    #region 根据附件的ID 得到文件夹的地址
    /// <summary>
    /// 得到文件夹的地址
    /// </summary>
    /// <returns></returns>
    public static string getFolderFtpPath(int vtfile_id)
    {
        string ftppath = "";
        // The treeid lookup sits outside the try, so its failure propagates. Failures inside the
        // try return "".
        string fpid = LDBcon.comClassRetStr("select treeid from vtfile where id=" + vtfile_id, "treeid");

        try
        {
            ftppath = LDBcon.comClassRetStr("select fpath from vtfile where id=" + vtfile_id, "fpath");// 在数据表中的文件夹的地址

            string rootPath = LDBcon.comClassRetStr("select ftppath from ftplogin where ftpDefault=1", "ftppath").Trim();
            ftppath = sysftp.addftpTail(rootPath) + sysftp.cutftpTail(commons.getTotalPath(fpid, "folder").Substring(3)) + ftppath;
        }
        catch
        {
            return "";
        }
        return ftppath;
    }
    #endregion

    #region 根据文件ID得到旧版本FTP地址
    /// <summary>
    /// 根据文件ID得到FTP地址
    /// </summary>
    /// <param name="vtfile_id"></param>
    /// <returns></returns>
    public static string getFtpPath_fromFileid(int vtfile_id)
    {
        string ftp = "";
        string fpid = LDBcon.comClassRetStr("select treeid from vtfile where id=" + vtfile_id, "treeid");//旧版本文件所属文件夹ID

        try
        {
            ftp = LDBcon.comClassRetStr("select ftppath from vtfile where id=" + vtfile_id, "ftppath"); //旧版本文件在服务器上的相对地址
            // No root address is prepended here. The "ftp" form of the tree path supplies the
            // start, its trailing separator is cut, and the stored relative ftppath is appended
            // directly.
            ftp = sysftp.cutftpTail(commons.getTotalPath(fpid, "ftp")) + ftp; //绝对路径
        }
        catch
        {
            return "";
        }

        return ftp;
    }
    #endregion

    #region 根据旧版Id得到文件路径
    /// <summary>
    /// 根据旧版Id得到文件路径
    /// </summary>
    /// <param name="oldversion_id"></param>
    /// <returns></returns>
    public static string getFtpPath_fromOldversionId(int oldversion_id)
    {
        string path = "";
        string vtfile_fileno = LDBcon.comClassRetStr("select fileno from oldversion where id=" + oldversion_id, "fileno");//文件编号
        // The fileno is bound as a parameter, and null becomes "". The scalar result goes through
        // Convert.ToString, so a missing row gives an empty treeid.
        string treeid = Convert.ToString(DBHelper.GetScalar("select treeid from vtfile where fileno=@fileno", new SqlParameter("@fileno", (object)vtfile_fileno ?? ""))); //文件所属节点编号
        try
        {
            path = LDBcon.comClassRetStr("select ftppath from oldversion where id=" + oldversion_id, "ftppath"); //旧版本文件在服务器上的相对地址
            // Builds the address the same way as getFtpPath_fromFileid, but the relative path
            // comes from the oldversion row. Any exception leaves path as "".
            path = sysftp.cutftpTail(commons.getTotalPath(treeid, "ftp")) + path;
        }
        catch { path = ""; }

        return path;
    }
    #endregion

    #region 根据旧版Id得到新版本文件夹的Ftp
    /// <summary>
    /// 根据旧版Id得到新版本文件夹的Ftp
    /// </summary>
    /// <param name="oldversion_id"></param>
    /// <returns></returns>
    public static string getFolderFtpPath_fromOldversionId(int oldversion_id)
    {
        string path = "";
        string vtfile_fileno = LDBcon.comClassRetStr("select fileno from oldversion where id=" + oldversion_id, "fileno"); //文件编号
        // Finds the folder through the fileno shared by the oldversion and vtfile rows, as in
        // getFtpPath_fromOldversionId.
        string treeid = Convert.ToString(DBHelper.GetScalar("select treeid from vtfile where fileno=@fileno", new SqlParameter("@fileno", (object)vtfile_fileno ?? "")));//文件所属文件夹
        try
        {
            path = LDBcon.comClassRetStr("select fpath from oldversion where id=" + oldversion_id, "fpath"); //旧版本文件在服务器上的相对地址
            string rootPath = LDBcon.comClassRetStr("select ftppath from ftplogin where ftpDefault=1", "ftppath").Trim();
            // Same joining rule as getFolderFtpPath: root with a trailing slash, the folder path
            // minus its first three characters and tail, then the oldversion fpath.
            path = sysftp.addftpTail(rootPath) + sysftp.cutftpTail(commons.getTotalPath(treeid, "folder").Substring(3)) + path;
        }
        catch { path = ""; }

        return path;
    }
    #endregion
    #region 去除FTP地址头信息，得到PEDM文件地址
    /// <summary>
    /// 去除FTP地址头信息，得到PEDM文件地址
    /// </summary>
    /// <param name="ftppath"></param>
    /// <returns></returns>
    public static string cutFtpHead(string ftppath)
    {
        ftppath = ftppath.Trim();
        if (ftppath.Contains("ftp://"))
        {
            ftppath = ftppath.Replace("ftp://", "").Trim();
            ftppath = ftppath.Replace("\\", "/");
            ftppath = ftppath.Substring(ftppath.IndexOf("/"));
            ftppath = ".." + ftppath;
        }
        else if (ftppath.Contains("ftp\\"))
        {
            // This branch is entered on "ftp\" but removes "ftp:\". For example, "ftp:\h\a"
            // becomes "h\a", then "h/a", then "/a", and returns "../a".
            ftppath = ftppath.Replace("ftp:\\", "");
            ftppath = ftppath.Replace("\\", "/");
            ftppath = ftppath.Substring(ftppath.IndexOf("/"));
            ftppath = ".." + ftppath;
        }
        else
        {
            // Input with neither prefix form yields an empty string rather than the original path.
            ftppath = "";
        }
        return ftppath;
    }
    #endregion
}
