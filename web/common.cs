/*
 * Static helpers for a web document-approval application. They escape values for SQL literals,
 * read single values, translate login and user-name lists, write approval and message rows, and
 * build file numbers from rules. Most database work concatenates SQL text and passes it to LDBcon
 * methods; string values go through safeSql first, while table and column names are inserted
 * unchanged. File numbers come from getFileno, which hands a '$'-separated rule to getFrule.
 * getFrule resolves each part with getFileno_rule and bumps the zero-padded counter with
 * getNextIntnum until vtfile has no row with that fileno. In login lists, a ';' list has every
 * entry handled, while a '>' list has only its first entry acted on.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


/// <summary>
/// Holds only static members and no fields, so no state is shared between calls.
/// </summary>
public class common
{
	public common()
	{
	}

    /// <summary>
    /// 转义SQL字符串常量中的单引号.
    /// </summary>
    public static string safeSql(object value)
    {
        // Doubles every single quote so the value can sit inside '...' in SQL text, e.g. it's
        // becomes it''s. Convert.ToString turns null into an empty string.
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// 将DataGrid数据导入excel供下载.
    /// </summary>
    public static void toExcel(string sql, string reportName)
    {
        // The reader is bound straight to the grid, so the SQL must return the columns to be
        // exported.
        SqlConnection conn = LDBcon.getcon();
        SqlCommand cd = new SqlCommand(sql, conn);
        // Open runs before the try, so a failed connection propagates to the caller instead of
        // reaching the empty catch.
        conn.Open();
        try
        {
            
                SqlDataReader sdr = cd.ExecuteReader();
                DataGrid d1 = new DataGrid(); 
                // The DataGrid reads the open SqlDataReader during DataBind, so binding has to
                // finish before the reader is closed.
                d1.DataSource=sdr;
                d1.DataBind();
                // Hands the bound grid and report name to LDBcon.ExportExcel, which writes the
                // download.
                LDBcon.ExportExcel(d1,reportName);

            sdr.Close();
        }
        catch 
        {
                
        }
        finally
        {
            // The connection is closed whether export succeeded or not; any error from reading,
            // binding or exporting is dropped by the empty catch.
            conn.Close();
        }
      
    }
    /// <summary>
    /// Shortens display text to 30 characters plus "...". A 35-character value becomes 33
    /// characters, exactly 30 is returned unchanged, and null becomes "".
    /// </summary>
    public static string GetFirstSomeChars(object o)
    {
        string s = Convert.ToString(o);
        if (s.Length > 30)
            s = Convert.ToString(o).Substring(0, 30) + "...";
        return s;
    }
    /// <summary>
    /// 将路径数据存入数据库.
    /// </summary>
    public static void saveToDatabase(string tbl, string col,string fpath)
    {
    }
    /// <summary>
    /// 存储至ftp.
    /// </summary>
    public static void saveToFtp(string ftpPath, string fpath)
    { 
    }

    ///
    /// 存储到指定的网络路径下.
    ///
    public static void saveToFolder(string folderPath, string fpath) { }

    /// <summary>
    /// 从文件管理数据库中读取文件id所属二进制文件,此属性具体在公司里做为电子仓库使用,存储所有系统批准的纸质文件及其扫描件二进制流.
    /// </summary>
    public static void openDatabaseFile(string tbl, string fileno, string col) { }
    /// <summary>
    /// 发送系统信息.
    /// </summary>
    public static void sendMsg(string sender,string receiver,string topic,string contents)
    {
        string sql;
        // receiverid comes before senderid in the column list, so receiver is written first even
        // though sender is the first parameter. cdate is DateTime.Now converted to text with the
        // server's current culture format.
        sql = "insert into msg (receiverid, senderid,topic,contents,cdate) values ('" + safeSql(receiver) + "','" + safeSql(sender) + "','" + safeSql(topic) + "','" + safeSql(contents) + "','" + DateTime.Now + "')";
        // The escaped insert is run by LDBcon.executeQry.
        LDBcon.executeQry(sql);
    }
    /// <summary>
    /// 发送email信息.
    /// </summary>
    public static void sendEmail(string sender, string receiver, string topic, string contents)
    {
    }
    /// <summary>
    /// 剪断文件后辍名.
    /// </summary>
    public static string cutFileTail(string filename)
    {
        // Cuts at the first '.', so "a.b.txt" gives "a". A name without '.' makes IndexOf return
        // -1, and Substring then throws ArgumentOutOfRangeException.
        return filename.Substring(0,filename.IndexOf('.'));
    }
    /// <summary>
    /// 取文件后辍名.
    /// </summary>
    public static string FileTail(string filename)
    {
        // Takes everything after the first '.', so "a.b.txt" gives "b.txt". A name without '.' is
        // returned whole, because -1 + 1 is 0.
        return filename.Substring(filename.IndexOf('.') + 1);
    }
    /// <summary>
    /// 根据条件取Sql结果.
    /// </summary>
    public static string get(string para, string paraValue, string toGet, string inTable)
    {
        string strSql;
        // An empty para drops the WHERE clause, so the value comes from whichever row the server
        // returns first.
        if (para == "")
        {
            strSql = "select " + toGet + " from " + inTable;
        }
        else
        {
            // Only paraValue is escaped; para, toGet and inTable go into the SQL text as written,
            // so they must be valid column and table names.
            strSql = "select " + toGet + " from " + inTable + " where " + para + "  ='" + safeSql(paraValue) + "'";
        }
        SqlConnection cnn = LDBcon.getcon();

        SqlCommand cmd = new SqlCommand(strSql, cnn);
        string sReturn = "";
        try
        {
            cnn.Open();
            SqlDataReader sdr = cmd.ExecuteReader();

            // Only the first row is read. With no rows sReturn stays "", the same result as on
            // error.
            if (sdr.Read())
            {
                // The column is looked up by the text of toGet, so toGet must be a single column
                // name or alias that the reader exposes.
                sReturn = sdr[toGet].ToString();
            }
            sdr.Close();
        }

        catch (Exception e)
        {
            // Errors are shown through commons.MsgBox rather than thrown, and the caller then
            // receives "".
            commons.MsgBox("错误:" + e.Message);
        }
        finally
        {
            cnn.Close();
        }
        return sReturn;

    }
    /// <summary>
    /// 检查字符串最后一个字符是否抑"/".
    /// </summary>
    public static bool checkLastChar(string str, string checkedStr)
    {
        // True only when the last '/' is the final character. For "a/b/", x is 3, which equals
        // Length - 1, so the result is true. For "a/b", x is 1, so the result is false, and for ""
        // x is -1.
        int x = str.LastIndexOf("/");
        if (x >= 0 && x == str.Length - 1) return true;
        return false;
    }
    /// <summary>
    /// Joins with '-': ("F01","2","a.doc") gives "F01-2-a.doc", while an empty ver gives
    /// "F01-a.doc". ver must be exactly "" to be skipped, so a blank of spaces is kept.
    /// </summary>
    public static string conFFname(string fileno, string ver, string fname)
    {
        if (ver == "")
        {
            return fileno + "-" + fname;
        }
        else
        {
            return fileno + "-" + ver + "-" + fname;
        }
    }
    /// <summary>
    /// 从entity file上取出物理文件名.
    /// </summary>
    public static string getFilenameFromPath(string filepath)
     {
         // Turning '/' into '\' lets both separators count. "x/y\\z.txt" gives "z.txt", and a path
         // with no separator is returned whole.
         filepath = filepath.Replace("/", "\\");
         return filepath.Substring(filepath.LastIndexOf("\\")+1);
     }
    /// <summary>
    /// 返回vl的值,内容可以是一个变量,也可以是一个特定的系统函数
    /// </summary>
    public static string getFileno_rule(string vl, string loginid, string treeid)
    {
        string fileno = "";
        // The part is lower-cased and trimmed only for matching keywords; unmatched parts are
        // returned in their original form.
        string curStr = vl.ToLower().Trim();
        string curFileno="";
        switch (curStr)
        {
            case "year":
                // Year, month and day are not zero-padded, so March yields "3" and not "03".
                fileno = Convert.ToString(DateTime.Now.Year);
                break;
            case "month":
                fileno = Convert.ToString(DateTime.Now.Month);
                break;
            case "day":
                fileno = Convert.ToString(DateTime.Now.Day);
                break;
            case "nows":
                // "nows" gives a 14-digit stamp with no separators. "now" keeps dashes in the date
                // and spaces between hour, minute and second.
                fileno = String.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
                break;
            case "now":
                fileno = String.Format("{0:yyyy-MM-dd HH mm ss}", DateTime.Now);
                break;
            case "today":
                fileno = String.Format("{0:yyyy-MM-dd}", DateTime.Now.Date);
                break;
            case "todays":
                fileno = String.Format("{0:yyyyMMdd}", DateTime.Now.Date);
                break;
            case "userrole":
                // The user-based keywords read one column of the vtuser row whose loginid matches,
                // through LDBcon.comClassRetStr with that column name.
                fileno = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + safeSql(loginid) + "'", "rolename");
                break;
            case "userdept":
                fileno = LDBcon.comClassRetStr("select dept from vtuser where loginid='" + safeSql(loginid) + "'", "dept");
                break;
            case "userdeptno":
                fileno = LDBcon.comClassRetStr("select dept from vtuser where loginid='" + safeSql(loginid) + "'", "dept");
                // Two lookups run in sequence: the department name from vtuser, then the nameValue
                // of the dataDetails row whose mapnamevalue equals that name. "companyno" follows
                // the same pattern for the company.
                fileno=LDBcon.comClassRetStr("select nameValue from dataDetails where dataname='部门代码' and mapnamevalue='" + safeSql(fileno) + "'", "nameValue");
                break;
            case "companyname":
                fileno = LDBcon.comClassRetStr("select company from vtuser where loginid='" + safeSql(loginid) + "'", "company");
                break;
            case "companyno":
                fileno = LDBcon.comClassRetStr("select company from vtuser where loginid='" + safeSql(loginid) + "'", "company");
                fileno = LDBcon.comClassRetStr("select nameValue from dataDetails where dataname='公司代码' and mapnamevalue='" + safeSql(fileno) + "'", "nameValue");
                break;
            case "username":
                fileno = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + safeSql(loginid) + "'", "uname");
                break;
            case "userworkno":
                fileno = LDBcon.comClassRetStr("select workno from vtuser where loginid='" + safeSql(loginid) + "'", "workno");
                break;
            default:
                // Any part containing "getid" matches, e.g. "getID(4)". The number in parentheses
                // is ignored here, and the result is the counter after vttree.intnum for this
                // treeid.
                if (curStr.Contains("getid"))
                {
                    try
                    {
                       // The stored intnum is only read here, not written back. Two calls against
                       // the same tree state therefore yield the same next number.
                       curFileno= LDBcon.comClassRetStr("select intnum from vttree where treeid='" + safeSql(treeid) + "'", "intnum");
                        fileno = _getNextIntnum(curFileno);
                    }
                    catch
                    {
                        // Any failure in the lookup or increment leaves this part empty rather
                        // than throwing.
                        fileno = "";
                    }
                }
                else
                {
                    // Unrecognised parts are literal text, such as a prefix or a '-', and are
                    // returned untrimmed with their original case.
                    fileno = vl;
                }
                break;
        }
        return fileno;

    }
    /// <summary>
    /// Increments a numeric string while keeping its width: "0099" becomes 100 and is padded back
    /// to "0100". "999" becomes "1000", longer than the input and not cut. Empty or non-numeric
    /// input is caught and "" is returned.
    /// </summary>
    public static string _getNextIntnum(string intnum)
    {
        string nextfileno = "";
        string tmpfileno = "";
        int len = intnum.Length ;
        int x;
        string s= "";
        try
        {
            x = Convert.ToInt32(intnum);
            s = "";
            x = x + 1;
            tmpfileno = Convert.ToString(x).Trim();
            if (tmpfileno.Length < len)
            {
                for (int i = 0; i < len - tmpfileno.Length; i++)
                {
                    s = s + "0";
                }
                tmpfileno = s + tmpfileno;
            }
            nextfileno = tmpfileno;
        }
        catch
        { }
        return nextfileno;
    }
    /// <summary>
    /// 将登录名转换为用户名,并返回用户名;ch=>">" or ";"
    /// </summary>
    public static string loginToName(string inputStr,char ch)
    {
        // Splits on ch, skips blank entries, replaces each trimmed loginid with its vtuser uname,
        // and rejoins with the same ch. With ';', "a; b;" gives uname(a) + ";" + uname(b). The
        // 20-slot array is replaced by the Split result, so there is no limit on the number of
        // entries.
        string[] strList = new string[20];
        strList =inputStr.Split(ch);
        string anotherList = "";
        
        foreach (string s in strList)
        {
            // The first kept entry starts the result without a leading separator, and each later
            // one is prefixed with ch.
            if(s.Trim()!="")
                if (anotherList == "")
                {
                    anotherList = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + safeSql(s.Trim()) + "'", "uname");
                }
                else
                {
                    anotherList = anotherList + ch +LDBcon.comClassRetStr("select uname from vtuser where loginid='" + safeSql(s.Trim()) + "'", "uname");
                }
        }
        return anotherList;
    }
    /// <summary>
    /// 将用户名转换为登录名,并返回登录名,ch=> ">" or ";"
    /// </summary>
    public static string nameToLogin(string inputStr,char ch)
    {
        string[] strList = new string[20];
        strList =inputStr.Split(ch);
        string anotherList = "";
        
        foreach (string s in strList)
        {
            if(s.Trim()!="")
                if (anotherList == "")
                {
                    anotherList = LDBcon.comClassRetStr("select loginid from vtuser where uname='" + safeSql(s.Trim()) + "'", "loginid");
                }
                else
                {
                    anotherList = anotherList + ch +LDBcon.comClassRetStr("select loginid from vtuser where uname='" + safeSql(s.Trim()) + "'", "loginid");
                }
        }
        return anotherList;
    }
    /// <summary>
    /// 将以";" or ">"连结的登录串转换为用户名并返回用户名串. inputStr中必须只能最多出现">" and ";".
    /// </summary>
    public static string loginToName(string inputStr)
    {
        // Any '>' makes '>' the separator, otherwise ';' is used. A string holding both is split
        // only on '>', which leaves the ';' inside the entries.
        if (inputStr.Contains('>'.ToString()))
        {
            return loginToName(inputStr, '>');
        }
        return loginToName(inputStr, ';');
    }
    /// <summary>
    /// 从列表中移除指定的登录名.
    /// </summary>
    public static string removeLogin(string inputStr, string loginid, char ch)
    {
        // Drops every entry whose trimmed text equals loginid exactly, so duplicates all go.
        // Removing "b" from "a;b;c" gives "a;c".
        string[] strList = new string[20];
        strList = inputStr.Split(ch);
        string anotherList = "";
        foreach (string s in strList)
        {
            // Blank entries are not filtered here. Inside the list they survive as empty slots
            // ("a;;c" stays "a;;c"), but leading blanks vanish because the result is still empty
            // when they are met.
            if (s.Trim() != loginid)
                if (anotherList == "")
                {
                    anotherList = s.Trim();
                }
                else
                {
                    anotherList = anotherList + ch + s.Trim();
                }
        }
        return anotherList;
    }
    /// <summary>
    /// 依据分号与大于号细分每个申请者的登录名，形成toapproveFile
    /// </summary>
    public static void addToApproveFile(string fileno, string loginList, string fstate, SqlConnection conn, SqlTransaction trans)
    {
        string[] strList = new string[20];
        //分析使用何种分隔符来分隔applogin
        char ch = '$';
        // ';' takes priority over '>'. '$' marks the case where neither is present, so both
        // branches below are skipped and the whole list is treated as one login.
        if (loginList.Contains(";")) ch = ';';
        else if (loginList.Contains(">")) ch = '>';
        strList = loginList.Split(ch);
        SqlCommand cd = null;
        //首先做；处理
        if (ch == ';')
        {
            // Each non-empty ';' entry gets its own toapproveFile row with the same fileno, state
            // and timestamp.
            foreach (string s in strList)
            {
                if (s.Trim() != "")
                {
                    string sql = "insert into toapproveFile ( fileno, leaderid, state, cdate) values ('" + safeSql(fileno) + "','" + safeSql(s.Trim()) + "','" + safeSql(fstate) + "','" + DateTime.Now + "')";
                    // Every insert is enlisted in the caller's transaction on an already open
                    // connection; committing or rolling back is left to the caller.
                    cd = new SqlCommand(sql, conn, trans);
                    cd.ExecuteNonQuery();
                }
            }
            return;
        }
        if (ch == '>')
        {//取>的第一项找并保存到数据库中
            // For a '>' list only the first non-empty entry is inserted; the break stops after one
            // row.
            foreach (string s in strList)
            {//第一项不为空
                if (s.Trim() != "")
                {
                    string sql = "insert into toapproveFile ( fileno, leaderid, state, cdate) values ('" + safeSql(fileno) + "','" + safeSql(s.Trim()) + "','" + safeSql(fstate) + "','" + DateTime.Now + "')";
                    cd = new SqlCommand(sql, conn, trans);
                    cd.ExecuteNonQuery();
                    break;
                }
            }
            return;
        }
        //只有一条登录记录
        if (loginList.Trim() != "")
        {
            // Reached only when the list has neither separator; a blank list inserts nothing.
            string sql = "insert into toapproveFile ( fileno, leaderid, state, cdate) values ('" + safeSql(fileno) + "','" + safeSql(loginList.Trim()) + "','" + safeSql(fstate) + "','" + DateTime.Now + "')";
            cd = new SqlCommand(sql, conn, trans);
            cd.ExecuteNonQuery();
        }
        return;

    }
    /// <summary>
    /// 依据分号与大于号细分每个申请者的登录名，形成toapproveFile
    /// </summary>
    public static void addToApproveFile(string fileno, string loginList, string fstate, SqlConnection conn)
    {
        // Same routing as the transactional overload, but each insert runs on its own on the
        // caller's open connection.
        string[] strList = new string[20];
        //分析使用何种分隔符来分隔applogin
        char ch = '$';
        if (loginList.Contains(";")) ch = ';';
        else if (loginList.Contains(">")) ch = '>';
        strList = loginList.Split(ch);
        SqlCommand cd = null;
        //首先做；处理
        if (ch == ';')
        {
            foreach (string s in strList)
            {
                if (s.Trim() != "")
                {
                    string sql = "insert into toapproveFile ( fileno, leaderid, state, cdate) values ('" + safeSql(fileno) + "','" + safeSql(s.Trim()) + "','" + safeSql(fstate) + "','" + DateTime.Now + "')";
                    // Without a transaction, rows already inserted stay in place if a later insert
                    // throws.
                    cd = new SqlCommand(sql, conn);
                    cd.ExecuteNonQuery();
                }
            }
            return;
        }
        if (ch == '>')
        {
            foreach (string s in strList)
            {//第一个不为空，进行处理
                if (s.Trim() != "")
                {
                    string sql = "insert into toapproveFile ( fileno, leaderid, state, cdate) values ('" + safeSql(fileno) + "','" + safeSql(s.Trim()) + "','" + safeSql(fstate) + "','" + DateTime.Now + "')";
                    cd = new SqlCommand(sql, conn);
                    cd.ExecuteNonQuery();
                    break;
                }
            }
            return;
        }
        //只有一条登录记录
        if (loginList.Trim() != "")
        {
            string sql = "insert into toapproveFile ( fileno, leaderid, state, cdate) values ('" + safeSql(fileno) + "','" + safeSql(loginList.Trim()) + "','" + safeSql(fstate) + "','" + DateTime.Now + "')";
            cd = new SqlCommand(sql, conn);
            cd.ExecuteNonQuery();
        }
        return;

    }
    /// <summary>
    /// 查找已有的登录审批名列表中是否包含loginid的下个条目，
    /// 如果包含，返回下一条目，
    /// 否则，返回空值。
    /// </summary>
    public static string findNextLoginid(string loginList, string loginid, char ch)
    {
        string[] strList = new string[20];
        int pFlag = 0;
        string pLoginid = "";
        strList = loginList.Split(ch);
        // Returns the entry right after the first match of loginid. For "a>b>c" with "b" the
        // result is "c". When the match is last, is absent, or is followed by a blank entry, the
        // result is "".
        foreach (string s in strList)
        {
            // pFlag is set on the match and consumed on the next entry, and the break ends the
            // search there.
            if (pFlag == 1)
            {
                if (s.Trim() != "")
                {
                    pLoginid = s.Trim();
                }
                pFlag = 0;
                break;
            }
            if (s.Trim() == loginid)
            {
                pFlag = 1;
            }
        }
        return pLoginid;
    }
    /// <summary>
    /// 给文件的申请者发送系统通知.result:批准/驳回,title:新文件申请通知/...,approver:经理,loginid:文件申请者,mappath:Server.MapPath(".");
    /// </summary>
    public static void sendApproverMsgEmail(string result, string title, string approver, string loginid, string mappath,bool emailFlag)
    {
        // A blank approver string sends nothing at all.
        string pApprover="";
        approver = approver.Trim();
        if (approver != "")
        {
            string[] pApproverlist = new string[20];
            // '>' is tested before ';'. Only element [0] is notified, and it is not skipped when
            // blank, so a list starting with '>' targets "".
            if (approver.Contains(">"))
            {
                pApproverlist = approver.Split('>');
                pApprover = pApproverlist[0].Trim();
                //发送系统提醒消息
                email.sendSystemMsg(pApprover, loginid, title, result, DateTime.Now,1);
                //发送email提醒
                if (emailFlag)
                    email.dealEmail(result, pApprover, title, mappath);
            }
            else
            {
                // For ';' every non-empty entry receives the system message and, when emailFlag is
                // set, an email.
                if (approver.Contains(";"))
                {
                    pApproverlist = approver.Split(';');
                    foreach (string s in pApproverlist)
                    {
                        if (s.Trim() != "")
                        {
                            //发送系统提醒消息
                            email.sendSystemMsg(s.Trim(), loginid, title, result, DateTime.Now,1);
                            //发送email提醒
                            if (emailFlag)
                                email.dealEmail(result, s.Trim(), title, mappath);
                        }
                    }
                    // The return keeps the single-approver branch below from also firing for ';'
                    // lists.
                    return;
                }
                //发送系统提醒消息
                email.sendSystemMsg(approver, loginid, title, result, DateTime.Now,1);
                //发送email提醒
                if (emailFlag)
                    email.dealEmail(result, approver, title, mappath);
            }
        }
    }
    /// <summary>
    /// 去掉没有经理的人员,比如某员工没有部门经理,则他提交文件时候,根据转交规则转交给了副董事长,如果直接向下传递
    /// 则该员工会收到消息,这样的事情必须解决,这导致了完全脱离审批规则的消息传递,程序必须管理此问题,返回剩余经理的情况,也就是
    /// 返回去掉自己的串.
    /// </summary>
    public static string removeOneLoginid(string mother, string sun, char tag)
    {
        // mother holds user names, not logins. Each name is mapped to its loginid through vtUser
        // and compared with sun.
        string[] ls = mother.Split(tag);
        string arrange_ls = "";
        string index_loginid="";
        foreach (string l in ls)
        {
            if (l.Trim() != "")
            {
                index_loginid = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + safeSql(l.Trim()) + "'", "loginid");
                if (index_loginid != sun)
                {
                    // Kept names are prepended with ';' whatever tag was, so order is reversed and
                    // a trailing ';' is left. "A>B>C" with B's login removed gives "C;A;". Names
                    // are kept untrimmed.
                    arrange_ls = l+";" + arrange_ls;
                }
            }
        }
        return arrange_ls;
    }
    /// <summary>
    /// 查找最原始的提交人.
    /// </summary>
    public static string findTrans_loginid(string tbl_id)
    {
        // Walks back through toapprovefile rows: it reads from_id, from_bit and leaderid for the
        // current id, then moves to from_id.
        bool isTransprocess = true;
        string fromId = "";
        string my_loginid = "";
        string pid = tbl_id;
        while (isTransprocess)
        {
            fromId = LDBcon.comClassRetStr("select from_id from toapprovefile where id='" + safeSql(pid) + "'", "from_id");
            // Convert.ToBoolean treats any non-zero from_bit as true. The loop ends on the first
            // row whose from_bit is 0, and that row's leaderid is returned. Starting at id 7
            // (from_bit 1, from_id 4), the walk reads row 4, and if its from_bit is 0 it returns
            // row 4's leaderid.
            isTransprocess = Convert.ToBoolean(LDBcon.comClassRetInt("select from_bit from toapprovefile where id='" + safeSql(pid) + "'", "from_bit"));
            my_loginid= LDBcon.comClassRetStr("select leaderid from toapprovefile where id='" + safeSql(pid) + "'", "leaderid");
            // pid is moved only after all three reads, so the returned leaderid belongs to the row
            // whose from_bit stopped the walk.
            pid = fromId;
        }
        return my_loginid;
    }
    public static void dealEmail(string result, string loginid, string type, string mappath)
    {
        // Sender address, password and SMTP host come from vtconfig under mappath.
        string techEmail = vtconfig.GetElement(mappath, "techEmail");
        string techPass = vtconfig.GetElement(mappath, "techPass");
        string smtp = vtconfig.GetElement(mappath, "smtp");
        // If any setting is empty the method returns without sending. Only techEmail is trimmed
        // before the check.
        if (techEmail.Trim() == "" || techPass == "" || smtp == "")
        {
            return;
        }
        // The recipient is looked up in emailAddr by loginid, and no email is sent when that
        // lookup yields "".
        string myEmail = LDBcon.comClassRetStr("select email from emailAddr where loginid='" + safeSql(loginid) + "'", "email");
        if (myEmail != "")
        {
            string title = "维通图文档管理系统邮件提醒";
            email.sendEmail(techEmail, title, techEmail, techPass, myEmail, type, result, smtp);
        }
    }
    //替换列表中的登录名.
    public static string replaceLoginid(string total_loginid, string my_loginid, string to_loginid)
    {
        // Only lists containing ';' or, failing that, '>' are changed. A single login with no
        // separator is returned unchanged even when it equals my_loginid.
        total_loginid = total_loginid.Trim();
        if (total_loginid != "")
        {
            if (total_loginid.Contains(";"))
            {
                // The form with a trailing separator is tried first and the leading form only if
                // that is absent. "a;b;c" with b→x gives "a;x;c", and "a;b" gives "a;x".
                if (total_loginid.Contains(my_loginid + ";"))
                {
                    total_loginid = total_loginid.Replace(my_loginid.Trim() + ";", to_loginid.Trim() + ";");
                }
                else
                    if (total_loginid.Contains(";" + my_loginid))
                    {
                        total_loginid = total_loginid.Replace(";" + my_loginid.Trim(), ";" + to_loginid.Trim());
                    }
            }
            else
                if (total_loginid.Contains(">"))
                {
                    if (total_loginid.Contains(my_loginid + ">"))
                    {
                        total_loginid = total_loginid.Replace(my_loginid.Trim() + ">", to_loginid.Trim() + ">");
                    }
                    else
                        if (total_loginid.Contains(">" + my_loginid))
                        {
                            total_loginid = total_loginid.Replace(">" + my_loginid.Trim(), ">" + to_loginid.Trim());
                        }
                }
        }
        return total_loginid.Trim();
    }
    /// <summary>
    /// Keeps at most 60 characters, adding "..." when longer. Substring(0, l) returns the whole
    /// string, and null becomes "".
    /// </summary>
    public static string GetPart_Contents60(object o)
    {
        string s = Convert.ToString(o);
        int l = s.Length;
        if (l > 60)
        {
            return s.Substring(0, 60) + "...";
        }
        return s.Substring(0, l);
    }
    /// <summary>
    /// 按照frule的格式规则返回文件编号,如果通过格式规则其内容通过文件库存中的内容判定暂定文件编号已经存在,将会起用截尾后用已经记录的rInstance中的计数具进一位策略获取新的编号,
    /// txb是否与文件编号结合用于录入编号到数据库中.
    /// </summary>
    public static string getFrule(string frule, string loginid, string treeid,TextBox txb)
    {
        // Splits the rule on '$'. For example, "DOC$-$getid(3)" has the parts "DOC", "-" and
        // "getid(3)".
        string[] flist = new string[10];
        flist = frule.Split('$');
        string curID = "";
        string anotherID = "";
        string tmpFileno = "";
        string orginalFileno;
        foreach (string s in flist)
        {
            if (s.Trim() != "")
            {
                //自动递增.
                anotherID = getFileno_rule(s, loginid, treeid);
                // The resolved parts are concatenated in rule order. With vttree.intnum "007", the
                // first candidate is "DOC-008".
                curID = curID + anotherID;
                //当需要加密，保密的情况时，可以将自动递增号分离出来放入编号的最后，这样只要获取一次intnum即可.
                if (s.ToLower().Contains("getid"))
                {
                    // The counter part is remembered separately so that retries can increment it
                    // without reading vttree again.
                    tmpFileno = anotherID;
                }
            }
        }
     
        orginalFileno = curID;
        while (true)
        {
            // A candidate already present as a vtfile fileno triggers a rebuild, and the loop
            // continues until one is not found.
            if (LDBcon.comClassRetStr("select id from vtfile where fileno='" + safeSql(curID) + "'", "id") != "")
            {
                curID = "";
                foreach (string s in flist)
                {
                    if (s.Trim() != "")
                    {
                        if (s.ToLower().Contains("getid"))
                        {
                            // Each retry bumps the counter once, e.g. "008" to "009", giving
                            // "DOC-009". Other parts are evaluated again, so time-based parts can
                            // change between attempts.
                            tmpFileno = getNextIntnum(tmpFileno);
                            curID = curID + tmpFileno;
                        }
                        else
                        {
                            anotherID = getFileno_rule(s, loginid, treeid);
                            curID = curID + anotherID;
                        }

                    }
                }
                // When the rebuild equals the first candidate, as with a rule lacking a getid
                // part, the loop stops and returns that number even though vtfile already has it.
                if (orginalFileno.Trim() == curID.Trim())
                {
                    txb.Text = tmpFileno;
                    return curID;
                }
                continue;
            }
            // The text box receives just the counter part, or "" when the rule has no getid part.
            txb.Text = tmpFileno;
            return curID;
        }
    }
    /// <summary>
    /// A width-keeping increment like _getNextIntnum: "0099" gives "0100" and "99" gives "100".
    /// There is no catch, so empty or non-numeric input throws FormatException to the caller.
    /// </summary>
    public static string getNextIntnum(string currentIntnum)
    {
        int l = currentIntnum.Length;
        int i = Convert.ToInt32(currentIntnum);
        // j is the digit count after incrementing, and l - j zeros are prepended. When j exceeds l
        // the loop does not run.
        int j=(i + 1).ToString().Length;
        string prix = "";
        for (int k = 0; k < l - j; k++)
        {
            prix = prix + "0";
        }
        return prix + Convert.ToString(i + 1);
    }
    /// <summary>
    /// 根据文件放置的目录名称获取文件编号,程序将检索该目录的fc&&intnum,并按照两者的规则生成文件编号,
    /// intnum规则为getId(n),n为自然数,指明了编号的补充数量情况,getid为大小写不敏感.
    /// txb用于显示文件编号使用,也会用到intnum值.
    /// </summary>
    public static string getFileno(string logid, string treid, TextBox txb)
    {
        // fc holds the numbering rule and intnum the current counter for the tree. intnum is used
        // here only in the both-empty test; getFileno_rule reads it again.
        string fc = LDBcon.comClassRetStr("select fc from vttree where treeid='" + safeSql(treid) + "'", "fc");
        string intnum = LDBcon.comClassRetStr("select intnum from vttree where treeid='" + safeSql(treid) + "'", "intnum");
        // A tree with neither a rule nor a counter yields "".
        if (fc == "" && intnum == "") return "";
        //首先处理检查是否含有分隔符,如果不存在,就直接返回.
        if (!fc.Contains("$")) return fc;
        // Only rules containing '$' are expanded; a fc without '$' is returned as a fixed number
        // and the text box is left untouched.
        return getFrule(fc, logid, treid,txb);
    }
    public static string getIntnum_fromFrule(string frule)
    {
        // If several parts contain "getid", the last one wins.
        string intnum="";
        string[] flist = new string[10];
        flist = frule.Split('$');
        foreach (string s in flist)
        {
            if (s.ToLower().Contains("getid"))
            {
                // Parts are matched case-insensitively but passed on in their original form.
                intnum = getIntnum(s);
            }
        }
        return intnum;
    }
    /// <summary>
    /// 将getid转换为初始数值.
    /// </summary>
    public static string getIntnum(string getid)
    {
        // Only the text between the first '(' and the first ')' is used. Missing parentheses, an
        // empty value or a non-number give "".
        if (!getid.Contains("(") || !getid.Contains(")")) return "";
        int num = 0;
        string retData="";
        string tmpNum = "";
        try
        {
            //提前int数据.
            tmpNum = getid.Substring(getid.IndexOf('(') + 1, getid.IndexOf(')') - getid.IndexOf('(') - 1).Trim();
            if (tmpNum == "") return "";
            num = Convert.ToInt32(tmpNum);
        }
        catch
        {
            return "";
        }
        
         // The number becomes that many zeros: "getid(4)" gives "0000", and 0 or a negative number
         // gives "".
         for (int i = 0; i < num; i++)
         {
             retData = retData + "0";
         }
         return retData.Trim();

    }
    /// <summary>
    /// 防止用户上传特殊名字的文件,从而扰乱服务器的.
    /// </summary>
    public static bool checkProhibitedChar(string str)
    {
        // Each listed character is swapped for 'M'. Any difference from the input means one was
        // present, and the result is false.
        string replaced = str;
        replaced = replaced.Replace('\\', 'M');
        replaced = replaced.Replace('/', 'M');
        replaced = replaced.Replace(':', 'M');
        replaced = replaced.Replace('*', 'M');
        replaced = replaced.Replace('?', 'M');
        replaced = replaced.Replace('"', 'M');
        replaced = replaced.Replace('<', 'M');
        replaced = replaced.Replace('>', 'M');
        replaced = replaced.Replace('|', 'M');
        replaced = replaced.Replace('.', 'M');
        replaced = replaced.Replace('~', 'M');
        replaced = replaced.Replace('#', 'M');
        if (replaced != str)
        {
            return false;
        }
        // A single quote also fails. '.' is in the list, so "report.doc" returns false while
        // "report" returns true.
        if (replaced.Contains("'"))
        {
            return false;
        }
        return true;
    }
}
