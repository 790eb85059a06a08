/*
 * Builds folder and FTP paths by walking parent links in the pfolder and vttree tables. It also
 * proposes and advances zero-padded serial document numbers kept per tree node in vtTree, checking
 * vtFile so that a number already in use is skipped. Naming-rule tokens are expanded to dates or
 * user data, and approval rows are written inside a caller's transaction. All shared state lives
 * in the database: getFrule, getNextFileno and CheckNext only read the stored counter, and
 * updateFrule is the only method here that writes it. The file also declares a COM interface with
 * a fixed IID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace briledor
{
    /// <summary>
    /// Holds no instance state; every member is static and works either on strings alone or through
    /// dbClass.LDBcon and the connections it hands out.
    /// </summary>
    public class document
    {
        /// <summary>
        /// Nothing to initialise, since the class keeps no fields.
        /// </summary>
        public document()
        {
        }

        //转义SQL字符串中的单引号
        private static string sqlText(string value)
        {
            // A null value stays null instead of becoming an empty string.
            if (value == null)
                return null;
            // Doubling each quote lets the value sit inside a '...' SQL literal, so it's becomes
            // it''s.
            return value.Replace("'", "''");
        }

        //返回目录的完整相对路径
        public static string getTotalPath_pfile(string currentFolderid, string pathType)
        {
            // A folder marked tops=1 returns its own fpath alone. Any other folder starts from its
            // own fpath and gains each ancestor's fpath in front.
            bool mybool = true;
            string returnPath = "";
            //先判断当前目录是否为顶级节点
            if (briledor.dbClass.LDBcon.checkexit("select folderid from pfolder where folderid='" + sqlText(currentFolderid) + "' and tops=1"))
            {
                return briledor.dbClass.LDBcon.comClassRetStr("select fpath from pfolder where folderid='" + sqlText(currentFolderid) + "'", "fpath");
            }
            else
            {
                String tempfatherid = "";
                returnPath = briledor.dbClass.LDBcon.comClassRetStr("select fpath from pfolder where folderid='" + sqlText(currentFolderid) + "'", "fpath");
                // Seeding the set with the starting folder means a parent chain that loops back to
                // it ends the walk.
                HashSet<string> visited = new HashSet<string> { currentFolderid };
                while (mybool)
                {
                    // This walks up fatherfolderid until a row with tops=1 is reached. Each
                    // parent's fpath is put in front as stored, and no separator is added between
                    // parts. A chain that never reaches tops=1 stops at a missing or repeated parent.
                    if (briledor.dbClass.LDBcon.checkexit("select folderid from pfolder where folderid='" + sqlText(currentFolderid) + "' and tops=1"))
                    {
                        mybool = false;
                    }
                    else
                    {
                        tempfatherid = briledor.dbClass.LDBcon.comClassRetStr("select fatherfolderid from pfolder where folderid='" + sqlText(currentFolderid) + "'", "fatherfolderid");
                        if (!visited.Add(tempfatherid) || !briledor.dbClass.LDBcon.checkexit("select folderid from pfolder where folderid='" + sqlText(tempfatherid) + "'"))
                        {
                            mybool = false;
                        }
                        else
                        {
                            currentFolderid = tempfatherid;
                            // Example: folder C (fpath "c/") has parent B ("b/"), whose parent A
                            // is the top with "a/". The walk gives "b/c/" and then "a/b/c/".
                            returnPath = briledor.dbClass.LDBcon.comClassRetStr("select fpath from pfolder where folderid='" + sqlText(currentFolderid) + "'", "fpath") + returnPath;
                        }
                    }
                }

                return returnPath;
            }
        }

        //返回目录或ftp完整路径
        public static string getTotalPath(string currentTreeid, string pathType)
        {
            // Builds the path of a vttree node from ftppath or fpath, chosen by pathType ("ftp" or
            // "folder"). Any other pathType returns an empty string.
            bool mybool = true;
            string returnPath = "";
            string tempname = briledor.dbClass.LDBcon.comClassRetStr("select fathertreename from vttree where treeid='" + sqlText(currentTreeid) + "'", "fathertreename");
            // The check is trimmed and case-insensitive. When it matches, the result is the
            // trimmed path of the row whose fathertreename is 'K0', not a path built from
            // currentTreeid.
            if (tempname.Trim().ToLower() == "k0")
            {
                if (pathType == "ftp")
                    return briledor.dbClass.LDBcon.comClassRetStr("select ftpPath from vttree where fathertreename ='K0'", "ftppath").Trim();
                else if (pathType == "folder")
                {
                    return briledor.dbClass.LDBcon.comClassRetStr("select fPath from vttree where fathertreename ='K0'", "fpath").Trim();
                }
                else return "";
            }
            else
            {
                string tempfatherid = briledor.dbClass.LDBcon.comClassRetStr("select fathertreeid from vttree where treeid='" + sqlText(currentTreeid) + "'", "fathertreeid");
                // topfatherid is the node that sits directly under K0; its path becomes the prefix
                // of every result.
                string topfatherid = briledor.dbClass.LDBcon.comClassRetStr("select treeid from vttree where fatherTreeName='K0'", "treeid");
                if (pathType == "ftp")
                {
                    while (mybool)
                    {

                        // The stop flag is set before the append below, so the node whose parent
                        // is the top still gets its part added. An empty parent id also ends the
                        // walk.
                        if (tempfatherid == topfatherid || tempfatherid == "")
                        {
                            mybool = false;
                        }
                        // Example: T3 ("c") has parent T2 ("b"), whose parent is the top T1
                        // ("root/"). The first pass gives "c/" and the second "b/c/". The result
                        // is "root/b/c/", which keeps a trailing slash.
                        returnPath = briledor.dbClass.LDBcon.comClassRetStr("select ftppath from vttree where treeid='" + sqlText(currentTreeid) + "'", "ftppath") + "/" + returnPath;
                        currentTreeid = tempfatherid;
                        tempfatherid = briledor.dbClass.LDBcon.comClassRetStr("select fathertreeid from vttree where treeid='" + sqlText(currentTreeid) + "'", "fathertreeid");
                    }
                    // In this branch the top prefix is added untrimmed, unlike the K0 case above.
                    return briledor.dbClass.LDBcon.comClassRetStr("select ftpPath from vttree where fathertreename ='K0'", "ftppath") + returnPath;
                }
                else if (pathType == "folder")
                {
                    // Follows the same walk as the ftp branch, but reads fpath instead of ftppath.
                    while (mybool)
                    {
                        if (tempfatherid == topfatherid || tempfatherid == "")
                        {
                            mybool = false;
                        }
                        returnPath = briledor.dbClass.LDBcon.comClassRetStr("select fpath from vttree where treeid='" + sqlText(currentTreeid) + "'", "fpath") + "/" + returnPath;
                        currentTreeid = tempfatherid;
                        tempfatherid = briledor.dbClass.LDBcon.comClassRetStr("select fathertreeid from vttree where treeid='" + sqlText(currentTreeid) + "'", "fathertreeid");
                    }

                    return briledor.dbClass.LDBcon.comClassRetStr("select fPath from vttree where fathertreename ='K0'", "fpath") + returnPath;
                }
                else return "";
            }
        }



        //返回文件编号
        public static string getFrule(int treid)
        {
            // Proposes the next document number for a tree node from its fc prefix and intnum
            // counter. It does not advance the stored counter.
            string newFrule = "";
            SqlConnection mysqlcon = briledor.dbClass.LDBcon.getcon();
            // The connection is opened before the try, so a failure to open reaches the caller.
            // Later failures are swallowed, and the method returns whatever newFrule held, usually
            // "".
            mysqlcon.Open();

            string sqlstr = "select fc,fs,intnum from vtTree where treeId=" + treid;
            try
            {
                SqlCommand mysqlcom = new SqlCommand(sqlstr, mysqlcon);
                SqlDataReader mysqldr = mysqlcom.ExecuteReader();
                while (mysqldr.Read())
                {
                    // A blank intnum is skipped. If several rows were returned, the last one with
                    // a counter decides the result.
                    if (mysqldr["intnum"].ToString().Trim() != "")
                    {
                        newFrule = _getNextFileno(mysqldr["fc"].ToString().Trim(), mysqldr["intnum"].ToString().Trim());
                    }
                }
                mysqldr.Close();
            }
            catch
            {
            }
            finally
            {
                mysqlcon.Close();
            }
            return newFrule;
        }

        //读取下一个文档编号
        public static string _getNextFileno(string fc, string intnum)
        {
            // Tries fc+intnum first, then counts upward, keeping the counter's width, until a
            // number not found in vtFile turns up.
            string newFrule = fc + intnum;
            string returnstr = "";
            int length = intnum.Length;
            int newintnum;
            string sql = "";
            bool zzbool = true;
            string zeros = "";
            try
            {
                sql = "select fileno from vtFile where fileno='" + sqlText(newFrule) + "'";
                // The stored counter value itself is the first candidate, so an unused number is
                // returned as is.
                if (!briledor.dbClass.LDBcon.checkexit(sql))
                    return newFrule;
                    
                newintnum = Convert.ToInt32(intnum);
                while (zzbool)
                {
                    zeros = "";
                    newintnum++;
                    returnstr = Convert.ToString(newintnum).Trim();
                    // Zeros restore the original width: with intnum "0041", 42 becomes "0042".
                    // Nothing is cut when the value outgrows the width, so "9999" moves to
                    // "10000".
                    if (returnstr.Length < length)
                    {
                        for (int i = 0; i < length - returnstr.Length; i++)
                        {
                            zeros = zeros + "0";
                        }
                        returnstr = zeros + returnstr;
                    }

                    newFrule = fc + returnstr;
                    sql = "select fileno from vtFile where fileno='" + sqlText(newFrule) + "'";
                    if (!briledor.dbClass.LDBcon.checkexit(sql))
                        return newFrule;
                }
            }
            catch
            {
            }
            finally
            {

            }
            // Reached only through the catch, for example when intnum is not numeric. It returns
            // the last candidate built, which may already be in use.
            return newFrule;
        }


        //返回更新编号后的编码
        public static string getNextFileno(string fc, string currentFileno)
        {
            //通过当前编号查询下一个编号
            if (fc != "" && currentFileno != "")
            {
                // The prefix is removed by length alone, without comparing its characters. With fc
                // "HT" and "HT0041", the number 41 becomes 42. A non-numeric rest throws to the
                // caller.
                int newintnum = Convert.ToInt32(currentFileno.Substring(fc.Length)) + 1;
                string tempintnum = newintnum.ToString();
                int fileno_length = currentFileno.Length - fc.Length;
                int tempintnum_length = tempintnum.Length;
                for (int i = 0; i < fileno_length - tempintnum_length; i++)
                {
                    tempintnum = "0" + tempintnum;
                }

                // The padded "0042" goes through the same vtFile check, so a taken HT0042 moves on
                // to HT0043 and beyond.
                return _getNextFileno(fc, tempintnum);
            }
            else
                return "";

        }

        //update next frule
        public static void updateFrule(int treeid)
        {
            // Advances the stored intnum of a tree node by one and writes it back, keeping its
            // zero-padded width.
            SqlConnection mysqlcon = briledor.dbClass.LDBcon.getcon();
            mysqlcon.Open();
            string sqlstr = "select intnum from vtTree where treeId=" + treeid;
            try
            {
                SqlCommand mysqlcom = new SqlCommand(sqlstr, mysqlcon);
                SqlDataReader mysqldr = mysqlcom.ExecuteReader();
                // The result of Read is not checked. With no matching row, the next line throws,
                // the catch absorbs it, and nothing is updated.
                mysqldr.Read();
                int intnum_length = mysqldr["intnum"].ToString().Trim().Length;
                int intnum = Convert.ToInt32(mysqldr["intnum"].ToString().Trim());
                intnum++;
                string intnum_str = Convert.ToString(intnum);
                // Example: "0099" becomes "0100"; "999" becomes "1000", since padding only ever
                // adds zeros.
                if (intnum_str.Length < intnum_length)
                {
                    string s = null;
                    for (int i = 0; i < intnum_length - intnum_str.Length; i++)
                    {
                        s = s + "0";
                    }
                    intnum_str = s + intnum_str;
                }

                // The reader has to be closed before another command runs on the same connection;
                // otherwise SqlClient refuses the update unless multiple active result sets are
                // enabled.
                mysqldr.Close();
                // The counter is stored as a quoted string, which keeps its leading zeros.
                sqlstr = "update vtTree set intnum='" + intnum_str + "'where treeId=" + treeid;
                mysqlcom = new SqlCommand(sqlstr, mysqlcon);
                mysqlcom.ExecuteNonQuery();
                mysqldr.Close();
            }
            catch
            {
            }
            finally
            {
                mysqlcon.Close();
            }

        }

        //更新编号规则中的流水号
        public static string updateFrulexs(string xsnum)
        {
            // Works like updateFrule on a value passed in, without any database access. Example: "
            // 007" trims to "007" and gives "008". A non-numeric value throws FormatException to
            // the caller.
            int intnum_length = xsnum.Trim().Length;
            int intnum = Convert.ToInt32(xsnum.Trim());
            intnum++;
            string intnum_str = Convert.ToString(intnum);
            if (intnum_str.Length < intnum_length)
            {
                string s = null;
                for (int i = 0; i < intnum_length - intnum_str.Length; i++)
                {
                    s = s + "0";
                }
                intnum_str = s + intnum_str;
            }
            return intnum_str;

        }

        //查询编号是否存在
        public static string CheckNext(string newFrule, int treid)
        {
            // Tests newFrule against vtFile. If it is taken, the method returns fc plus the stored
            // counter plus one.
            string newintnum = null;
            SqlConnection mysqlcon = briledor.dbClass.LDBcon.getcon();
            mysqlcon.Open();

            string sqlstr = "select fc,intnum from vtTree where treeId=" + treid;
            SqlCommand mysqlcom = new SqlCommand(sqlstr, mysqlcon);
            SqlDataReader mysqldr = mysqlcom.ExecuteReader();

            mysqldr.Read();
            int intnum = Convert.ToInt32(mysqldr["intnum"].ToString().Trim());
            int intnum_length = mysqldr["intnum"].ToString().Trim().Length;
            string frulec = mysqldr["fc"].ToString().Trim();
            mysqldr.Close();

            sqlstr = "select fileno from vtFile where fileno=@fileno";
            mysqlcom = new SqlCommand(sqlstr, mysqlcon);
            // The value is sent as a parameter, so no quoting is needed, and a null newFrule is
            // searched as an empty string.
            mysqlcom.Parameters.AddWithValue("@fileno", newFrule ?? "");
            mysqldr = mysqlcom.ExecuteReader();
            while (mysqldr.Read())
            {
                // Example: fc "HT", intnum "0007" and a taken "HT0007" give "HT0008". The
                // replacement is not looked up again.
                if (mysqldr["fileno"].ToString().Trim() == newFrule)
                {
                    intnum++;
                    newintnum = Convert.ToString(intnum);
                    if (newintnum.Length < intnum_length)
                    {
                        string s = null;
                        for (int i = 0; i < intnum_length - newintnum.Length; i++)
                        {
                            s = s + "0";
                        }
                        newintnum = s + newintnum;
                    }
                    newFrule = frulec + newintnum;
                }
                else
                {
                    // A returned row whose trimmed fileno still differs from newFrule gives fc
                    // plus the unchanged counter.
                    newintnum = Convert.ToString(intnum);
                    if (newintnum.Length < intnum_length)
                    {
                        string s = null;
                        for (int i = 0; i < intnum_length - newintnum.Length; i++)
                        {
                            s = s + "0";
                        }
                        newintnum = s + newintnum;
                    }
                    newFrule = frulec + newintnum;
                }
            }

            mysqldr.Close();
            mysqlcon.Close();
            // With no matching row, newFrule comes back exactly as passed in.
            return newFrule;
        }


        //根据不同的参数，拼出不同类型的字符
        public static string getFileno_rule(string vl, string loginid, string treeid)
        {
            // Turns one naming-rule token into text: a date part, a user attribute read by
            // loginid, the next counter of treeid, or the token itself.
            string returnStr = "";
            // Matching is trimmed and case-insensitive, so " Year " selects the year case.
            string para = vl.ToLower().Trim();
            string temp = "";
            switch (para)
            {
                case "year":
                    // Month and day are not padded, so March gives "3".
                    returnStr = Convert.ToString(System.DateTime.Now.Year);
                    break;
                case "month":
                    returnStr = Convert.ToString(System.DateTime.Now.Month);
                    break;
                case "day":
                    returnStr = Convert.ToString(System.DateTime.Now.Day);
                    break;
                case "nows":
                    // Gives fourteen digits, from year down to seconds, with no separators.
                    returnStr = String.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
                    break;
                case "now":
                    // Hours, minutes and seconds are separated by spaces, not colons.
                    returnStr = String.Format("{0:yyyy-MM-dd HH mm ss}", DateTime.Now);
                    break;
                case "today":
                    returnStr = String.Format("{0:yyyy-MM-dd}", DateTime.Now.Date);
                    break;
                case "todays":
                    returnStr = String.Format("{0:yyyyMMdd}", DateTime.Now.Date);
                    break;
                case "userrole":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + sqlText(loginid) + "'", "rolename");
                    break;
                case "userdept":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select dept from vtuser where loginid='" + sqlText(loginid) + "'", "dept");
                    break;
                case "userdeptno":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select dept from vtuser where loginid='" + sqlText(loginid) + "'", "dept");
                    // The user's department name is replaced by the nameValue of the dataDetails
                    // mapping row whose mapnamevalue equals it. If no such row exists, the result
                    // depends on what comClassRetStr returns.
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select nameValue from dataDetails where dataname='部门代码' and mapnamevalue='" + sqlText(returnStr) + "'", "nameValue");
                    break;
                case "companyname":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select company from vtuser where loginid='" + sqlText(loginid) + "'", "company");
                    break;
                case "companyno":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select company from vtuser where loginid='" + sqlText(loginid) + "'", "company");
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select nameValue from dataDetails where dataname='公司代码' and mapnamevalue='" + sqlText(returnStr) + "'", "nameValue");
                    break;
                case "username":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select uname from vtuser where loginid='" + sqlText(loginid) + "'", "uname");
                    break;
                case "userworkno":
                    returnStr = briledor.dbClass.LDBcon.comClassRetStr("select workno from vtuser where loginid='" + sqlText(loginid) + "'", "workno");
                    break;
                default:
                    // Any token that contains "getid", not only an exact match, takes this path.
                    if (para.Contains("getid"))
                    { 
                        try
                        {
                            
                            temp = briledor.dbClass.LDBcon.comClassRetStr("select intnum from vttree where treeid='" + sqlText(treeid) + "'", "intnum");
                            // Returns the counter plus one without storing it, so repeated calls
                            // give the same value until updateFrule runs.
                            returnStr = _getNextIntnum(temp);
                        }
                        catch 
                        {
                            returnStr = "";
                        }
                    }
                    else
                        returnStr = vl; 
                    break;
            }
            return returnStr;
        }


        //获取下一个流水号
        public static string _getNextIntnum(string intnum)
        {
            // Increments a numeric string and keeps its width. Example: "0099" gives "0100".
            string returnstr = "";
            string newintnum = "";
            int length = intnum.Length;
            int newintnum2;
            string zeros = "";
            try
            {
                newintnum2 = Convert.ToInt32(intnum);
                zeros = "";
                newintnum2++;
                newintnum = Convert.ToString(newintnum2).Trim();
                if (newintnum.Length < length)
                {
                    for (int i = 0; i < length - newintnum.Length; i++)
                    {
                        zeros = zeros + "0";
                    }
                    newintnum = zeros + newintnum;
                }
                returnstr = newintnum;
            }
            catch
            {
            }
            finally
            {

            }
            // An empty string means the input could not be parsed, for example "" or letters.
            return returnstr;
        }

        /// <summary>
        /// 插入到审批表中
        /// </summary>
        /// <param name="fileno">文件编号</param>
        /// <param name="loginList">审批人列表</param>
        /// <param name="fstate">审批状态</param>
        /// <param name="conn">数据库连接</param>
        /// <param name="sqltran">数据库事务</param>
        public static void addToApproveFile(string fileno, string loginList, string fstate, SqlConnection conn, SqlTransaction sqltran)
        {
            // Writes toapproveFile rows on the caller's connection and transaction, so committing
            // or rolling back is left to the caller. Insert errors propagate.
            string[] mylist2 = new string[20];
            char zfc = '$';
            // A semicolon takes priority over '>', so "a;b>c" yields the approvers "a" and "b>c".
            if (loginList.Contains(";"))
                zfc = ';';
            else if (loginList.Contains(">"))
                zfc = '>';

            mylist2 = loginList.Split(zfc);
            string sqlstr0 = "";
            SqlCommand mysqlcom = null;
            if (zfc == ';')
            {
                // Inserts one row for each non-blank entry. Example: "a;b;;c" gives three rows.
                foreach (string myloginid in mylist2)
                {
                    //把每个加入到toapproveFile
                    if (myloginid.Trim() != "")
                    {
                        sqlstr0 = "insert into toapproveFile ( fileno, leaderid, state, cdate) values (@fileno,@leaderid,@state,@cdate)";
                        mysqlcom = new SqlCommand(sqlstr0, conn, sqltran);
                        mysqlcom.Parameters.AddWithValue("@fileno", fileno ?? "");
                        mysqlcom.Parameters.AddWithValue("@leaderid", myloginid.Trim());
                        mysqlcom.Parameters.AddWithValue("@state", fstate ?? "");
                        // The date is stored as text in the current culture's format.
                        mysqlcom.Parameters.AddWithValue("@cdate", System.DateTime.Now.ToString());
                        mysqlcom.ExecuteNonQuery();
                    }
                }
            }
            else if (zfc == '>')
            {
                foreach (string myloginid in mylist2)
                {
                    //把每个加入到toapproveFile
                    if (myloginid.Trim() != "")
                    {
                        sqlstr0 = "insert into toapproveFile ( fileno, leaderid, state, cdate) values (@fileno,@leaderid,@state,@cdate)";
                        mysqlcom = new SqlCommand(sqlstr0, conn, sqltran);
                        mysqlcom.Parameters.AddWithValue("@fileno", fileno ?? "");
                        mysqlcom.Parameters.AddWithValue("@leaderid", myloginid.Trim());
                        mysqlcom.Parameters.AddWithValue("@state", fstate ?? "");
                        mysqlcom.Parameters.AddWithValue("@cdate", System.DateTime.Now.ToString());
                        mysqlcom.ExecuteNonQuery();
                        // Stops after the first non-blank entry, so "a>b>c" inserts only "a".
                        break;
                    }
                }
            }
            else
            {
                // Without ';' or '>', the whole trimmed list becomes a single leaderid, even if it
                // contains '$'.
                if (loginList.Trim() != "")
                {
                    sqlstr0 = "insert into toapproveFile ( fileno, leaderid, state, cdate) values (@fileno,@leaderid,@state,@cdate)";
                    mysqlcom = new SqlCommand(sqlstr0, conn, sqltran);
                    mysqlcom.Parameters.AddWithValue("@fileno", fileno ?? "");
                    mysqlcom.Parameters.AddWithValue("@leaderid", loginList.Trim());
                    mysqlcom.Parameters.AddWithValue("@state", fstate ?? "");
                    mysqlcom.Parameters.AddWithValue("@cdate", System.DateTime.Now.ToString());
                    mysqlcom.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Declares a COM interface based on IUnknown and identified by the fixed IID in the Guid
    /// attribute.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig makes the method return the raw HRESULT as an int instead of throwing. The
        /// two option masks are marshalled as unsigned 32-bit values passed by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)] ref int pdwSupportedOptions, [MarshalAs(UnmanagedType.U4)] ref int pdwEnabledOptions);

        /// <summary>
        /// Also returns the HRESULT directly. The mask and the enabled options go in as unsigned
        /// 32-bit values.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)] int dwOptionSetMask, [MarshalAs(UnmanagedType.U4)] int dwEnabledOptions);
    }
}
