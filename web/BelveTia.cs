/*
 * Holds static helpers for a file-approval web app. They write vtLog rows, derive the next file
 * number from a prefix, a start template and a counter, and check an upload-extension list,
 * putting the Chinese error text on a Label. They also run a SQL text into a DataTable. The two
 * database methods each open their own connection from LDBcon.getcon() and close it in finally.
 * The numbering and validation methods are pure string work with no shared state, so they can be
 * called in any order.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

/// <summary>
/// BelveTia 的摘要说明
/// </summary>
public class BelveTia
{
    public BelveTia()
    {

    }
    #region addLog
    /// <summary>
    /// 审批流向日志表插内容
    /// </summary>
    /// <param name="uName">日志人</param>
    /// <param name="LogContent">日志内容</param>
    /// <param name="LogObject">日志对象</param>
    /// <param name="LogDate">日志日期</param>
    /// <param name="clientIp">ip地址</param>
    public static void insertvtLog(string uName, string LogContent, string LogObject, DateTime LogDate,string clientIp)
    {
        string insertStr = "insert into vtLog (uname,ip, logContent, logObject,logDate) values (@uname,@ip,@logContent,@logObject,@logDate)";

        // Each call opens its own connection and wraps the single insert in a transaction, so the
        // commit runs only after ExecuteNonQuery succeeds.
        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlTransaction sqlTran = con.BeginTransaction();

        try
        {
            SqlCommand cmd = new SqlCommand(insertStr, con, sqlTran);
            cmd.CommandType = System.Data.CommandType.Text;
            // Null strings are stored as empty strings rather than passed as null.
            cmd.Parameters.AddWithValue("@uname", uName ?? "");
            cmd.Parameters.AddWithValue("@ip", clientIp ?? "");
            cmd.Parameters.AddWithValue("@logContent", LogContent ?? "");
            cmd.Parameters.AddWithValue("@logObject", LogObject ?? "");
            cmd.Parameters.AddWithValue("@logDate", LogDate);
            cmd.ExecuteNonQuery();
            sqlTran.Commit();
        }
        catch
        {
            // Any failure is rolled back and not rethrown, so the caller gets no sign that the log
            // row was not written.
            sqlTran.Rollback();
        }
        finally
        {
            con.Close();
        }
    }
    #endregion

    #region getfileno
    /// <summary>
    /// 文件编号生成
    /// </summary>
    public static string getfileno(int intNum, string fc, string fs)
    {
        // fs is the start-number template: len is its width and len2 its numeric value, so
        // Convert.ToInt32 throws if fs is not a plain integer.
        int len = fs.Length;
        int len2 = Convert.ToInt32(fs);
        // When fs has no leading zeros, its width equals that of its parsed value and the start
        // value is added. For example, fs "100" with intNum 4 gives 3 == 3 and returns fc-105.
        if (len == (len2.ToString().Trim().Length))
        {
            return fc + "-" + Convert.ToString(intNum + 1 + len2);
        }
        else
        {
            // Otherwise the start value is ignored and intNum + 1 is left-padded with zeros to the
            // width of fs. For example, fs "0001" with intNum 4 gives "5" padded to fc-0005. A
            // number already wider than fs is not cut.
            string MZ = "";
            string MM = Convert.ToString(intNum + 1);
            int a = MM.Length;
            string s = "";
            for (int i = 0; i < (len - a); i++)
            {
                s = s + "0";
            }

            MZ = s + MM;
            return fc + "-" + MZ;
        }
    }

    /// <summary>
    /// Splits fs into its leading zeros and the remaining number, then adds that number plus one to
    /// intnum, with no separator after fc. For example, fs "0010" with intnum 2 gives zeros "00"
    /// and number "10", so 2 + 10 + 1 = 13 and the result is fc + "0013". The zero prefix keeps its
    /// width even when the number grows.
    /// </summary>
    public static string makeFileNo(string fc, string fs, int intnum)
    {

        //去级得到0
        string beginNoZero = takeZeroBeforeNo(fs, "0");
        //开始排序处
        string beginNoNum = takeZeroBeforeNo(fs, "1");

        intnum = intnum + Convert.ToInt32(beginNoNum) + 1;
        return fc + beginNoZero + Convert.ToString(intnum);



    }

    //获得编号开始零
    public static string takeZeroBeforeNo(string fs, string flag)
    {
        string str = "";
        // Finds the first character that is not '0'. Flag "0" returns the zeros before it, and any
        // other flag returns the rest of fs from it. If fs is all zeros the loop ends with the
        // last character read, so both flags return "0".
        for (int i = 0; i < fs.Length; i++)
        {
            str = fs.Substring(i, 1);
            if (str != "0")
            {
                if (flag == "0")
                {
                    str = fs.Substring(0, i);
                }
                else
                {
                    str = fs.Substring(i, fs.Length - i);
                }
                return str;
            }
        }
        return str;
    }
    #endregion
    #region 文件编号生成规则(新)，根据上一个文件的编号,倒着从左开始,直到第一个不为零的数字结束，$分隔
    /// <summary>
    /// 文件编号生成规则(新)，根据上一个文件的编号,倒着从左开始,直到第一个不为零的数字结束，$分隔
    /// </summary>
    /// <param name="TreeNum">编号树编码</param>
    /// <param name="BianHaoGuiZe">可变编条信息</param>
    /// <returns>生成的编号</returns>
    public static string getGZ_new(int TreeNum, string BianHaoGuiZe)
    {
        
        string finalBianHao = "";

        // Keeps everything before the last '@', dropping the '@' itself, and increments the number
        // after it. For example, "AB-@0007" gives "AB-" + 8 = "AB-8", so leading zeros in the
        // counter are lost. With no '@', Substring(0, -1) throws.
        finalBianHao = BianHaoGuiZe.Substring(0, BianHaoGuiZe.LastIndexOf("@"));
        int GzVal = Convert.ToInt32(BianHaoGuiZe.Substring(BianHaoGuiZe.LastIndexOf("@") + 1)) + 1;

        return finalBianHao + GzVal.ToString();
    }
    #endregion
    #region getFileGeShi
    /// <summary>
    /// 得到文件格式
    /// </summary>
    /// <param name="file_name">输入的格式</param>
    /// <param name="txbox">匹配的格式</param>
    /// <param name="lb">提示语句</param>
    /// <returns></returns>
    public static bool getFileGeShi(string file_name, string txbox, Label lb)
    {
        // Index 0 is the cleared message, 1 is the ';' separator used as a regex pattern, and 2 is
        // the "format restricted" message.
        string[] sArray = new string[] { "", ";", "上传格式受限制！" };
        lb.Text = sArray[0];
        string ss = sArray[1];
        string str2 = sArray[2];
        // With no ';', file_name is a single restricted format compared to txbox by case-sensitive
        // Equals; IgnoreCase affects only the regex test.
        if (!System.Text.RegularExpressions.Regex.IsMatch(file_name, ss, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            if (txbox.Equals(file_name))
            {
                lb.Text = sArray[2];
                return false;
            }
        }
        else
        {
            // Each pass takes the entry before the first ';' and compares it with txbox. Setting i
            // to -1 restarts the scan on the shortened string, and the loop ends once no ';' is
            // left.
            for (int i = 0; i < file_name.Length; i++)
            {
                int number = file_name.IndexOf(";");
                if (number != -1)
                {
                    str2 = file_name.Substring(0, number);
                    if (txbox.Equals(str2))
                    {
                        lb.Text = sArray[2];
                        return false;
                    }
                    file_name = file_name.Substring(number + 1);
                    i = -1;
                }
            }
            // The last entry has no trailing ';', so it is checked here. For example, ".exe;.bat"
            // with txbox ".bat" fails here, and true means the format is allowed.
            if (txbox.Equals(file_name))
            {
                lb.Text = sArray[2];
                return false;
            }
        }
        return true;
    }
    #endregion
    #region getpanduan(文件格式规定)
    /// <summary>
    /// 格式：“.xls；.ppt；.doc；.wps；.dct；.tif；.rar；.zip；.pdf”（要有小数点）
    /// </summary>
    /// <param name="txt">上传文件格式</param>
    /// <param name="lb">提示语句</param>
    /// <returns></returns>
    public static bool getpanduan(string txt, Label lb)
    {

        // Blank input is accepted without touching the label.
        if (txt.Trim() == "") { return true; }
        
        lb.Text = "";
        
        string fenge = ";";//分格
        string xiaoshu = ".";
        // txt2 is the last character, used to reject a trailing separator.
        string txt2 = txt.Substring(txt.Length - 1);

        txt.ToCharArray(0, txt.Length);
        // The messages split into seven entries whose indexes match the checks below: 0 trailing
        // ';', 1 doubled ';', 2 Chinese, 3 digit, 4 not ".xxx", 5 first char not '.', 6 doubled
        // '.'. The full-width semicolons inside the texts do not split.
        string[] sArray = ("文件格式的结尾不能为 ；" + ";" + "文件格式不能有连续的 ； 号" + ";" + "文件格式不能是中文" + ";" + "文件格式不能是数字" + ";" + "文件格式应为(.xxx)" + ";" + "文件的格式的第一位应是“.”" + ";" + "文件格式里不能有连续的“.”").Split(new char[] { ';' });
        for (int xh = 0; xh < txt.Length; xh++)
        {
            // Char.IsNumber also accepts full-width and other Unicode digits, so any of them
            // rejects the whole list.
            if (Char.IsNumber(txt, xh))
            {
                lb.Text = sArray[3];
                return false;
            }
        }
        for (int i = 0; i < txt.Length; i++)
        {
            string c_name = txt.Substring(i, 1);
            // A character that encodes to two GB2312 bytes counts as Chinese. This also catches
            // full-width punctuation such as a full-width semicolon, while ASCII encodes to one
            // byte.
            byte[] objBytes = System.Text.Encoding.GetEncoding("gb2312").GetBytes(c_name);
            if (objBytes.Length == 2)
            {
                lb.Text = sArray[2];
                return false;
            }
        }
        // ";" has no regex metacharacters, so this only tests whether txt contains a ';'.
        if (System.Text.RegularExpressions.Regex.IsMatch(txt, fenge, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            if (txt2.Equals(fenge))
            {
                lb.Text = sArray[0];
                return false;
            }
            System.Text.RegularExpressions.Regex regexp = new System.Text.RegularExpressions.Regex(@"(\;\;)+");
            if (regexp.IsMatch(txt))
            {
                lb.Text = sArray[1];
                return false;
            }

            // b marks the start of the current entry. Each ';' closes the entry from b up to it,
            // which must contain a '.', start with '.', and have no "..". A leading ';' gives an
            // empty entry, which fails with message 4.
            int b = 0;
            for (int j = 0; j < txt.Length; j++)
            {
                string cc = txt.Substring(j, 1);

                if (cc == fenge)
                {
                    int a = j;
                    string sss = txt.Substring(b, a - b);
                    b = a + 1;
                    int dotIndex = sss.IndexOf(".");
                    if (dotIndex == -1)
                    {
                        lb.Text = sArray[4];
                        return false;
                    }
                    string xss = sss.Substring(0, 1);
                    if (!xss.Equals(xiaoshu))
                    {
                        lb.Text = sArray[5];
                        return false;
                    }
                    System.Text.RegularExpressions.Regex regexp1 = new System.Text.RegularExpressions.Regex(@"(\.\.)+");

                    if (regexp1.IsMatch(sss))
                    {
                        lb.Text = sArray[6];
                        return false;
                    }
                }
            }

            // The entry after the last ';' is not closed by a separator, so it is checked here.
            // The trailing-';' test above guarantees it is non-empty, which keeps Substring(0, 1)
            // in range.
            string cs = txt.Substring(txt.LastIndexOf(";") + 1);
            string xsss = cs.Substring(0, 1);
            int lastDotIndex = cs.IndexOf(".");
            if (lastDotIndex == -1)
            {
                lb.Text = sArray[4];
                return false;
            }
            if (!xsss.Equals(xiaoshu))
            {
                lb.Text = sArray[5];
                return false;
            }
            System.Text.RegularExpressions.Regex regexp2 = new System.Text.RegularExpressions.Regex(@"(\.\.)+");

            if (regexp2.IsMatch(cs))
            {
                lb.Text = sArray[6];
                return false;
            }
            // Only this last entry is limited to one dot. For example, ".doc;.tar.gz" fails with
            // message 4, while ".tar.gz;.doc" passes the loop above.
            int c = 0;
            for (int n = 0; n < cs.Length; n++)
            {
                string aa = cs.Substring(n, 1);
                if (aa.Equals(xiaoshu))
                {
                    c = c + 1;
                }
            }

            if (c > 1)
            {
                lb.Text = sArray[4];
                return false;
            }

        }
        // A single entry gets the leading-dot and one-dot checks. For example, ".doc" passes,
        // "doc" fails on its first character, and "..doc" fails on the count of two.
        if (txt.IndexOf(";") == -1)
        {
            int a = 0;
            string sss = txt.Substring(0, 1);
            if (!sss.Equals(xiaoshu))
            {
                lb.Text = sArray[5];
                return false;
            }
            for (int i = 0; i < txt.Length; i++)
            {
                string b = txt.Substring(i, 1);
                if (b.Equals(xiaoshu))
                {
                    a = a + 1;
                }
            }

            if (a > 1)
            {
                lb.Text = sArray[4];
                return false;
            }
            System.Text.RegularExpressions.Regex regexp12 = new System.Text.RegularExpressions.Regex(@"(\.\.)+");

            if (regexp12.IsMatch(txt))
            {
                lb.Text = sArray[6];
                return false;
            }

        }


        return true;
    }
    #endregion

    #region getSelectLike
    /// <summary>
    /// select Like
    /// </summary>
    /// <param name="sql">sql</param>
    /// <returns>DataTable</returns>
    public static DataTable getSelectLike(string sql)
    {
        // Runs the SQL text exactly as given and returns the result table named "table". Errors
        // are rethrown after the connection is closed in finally.
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        DataSet ds = new DataSet();
        try
        {
            //填充 DataSet 
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand();
            adapter.SelectCommand.Connection = conn;
            adapter.SelectCommand.CommandText = sql;
            adapter.Fill(ds, "table");
        }
        catch
        {
            throw;
        }
        finally
        {
            conn.Close();
        }
        return ds.Tables["table"];
    }
    #endregion 
}
