/*
 * Static data-access helpers, most of which build connections from the shared conStr, which stays
 * empty until the application assigns it. Each query helper opens a connection, runs the caller's
 * SQL text and closes the connection in finally, but error handling differs. comClassRetBool and
 * checkexit swallow errors and return false, while comClassRetStr, executeQry and
 * executeQry_returnid rethrow, and insertvtLog rolls back quietly. getpf and AddChildNodepf fill a
 * WinForms TreeView from one folder query, and getFtppathRoot and addftpTail reshape FTP path
 * strings.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
namespace briledor.dbClass
{
    public class LDBcon
    {
        /// <summary>
        /// Shared through getcon by the methods here and by Fileupload's LDBcon-based methods.
        /// </summary>
        public static string conStr = "";
        public LDBcon()
        {
        }
        /// <summary>
        /// 数据库连接
        /// </summary>
        /// <returns></returns>
        public static SqlConnection getcon()
        {
            // Returns a new, unopened connection on each call; the caller opens and closes it.
            SqlConnection con = new SqlConnection(conStr);
            return con;
        }
        /// <summary>
        /// 信息框
        /// </summary>
        /// <param name="Message"></param>
        public static void MsgBox(string Message)
        {
        }
        /// <summary>
        /// FTP路径处理
        /// </summary>
        /// <param name="ftppath"></param>
        /// <returns></returns>
        public static string getFtppathRoot(string ftppath)
        {
            ftppath = ftppath.Trim();
            int pos;
            string filePath = ftppath.Substring(6);
            string btr = @"\";
            string bt = "/";
            filePath = filePath.Replace(btr, bt);
            pos = filePath.IndexOf("/");

            return ftppath.Substring(0, pos + 6);

        }
        /// <summary>
        /// 返回布尔值
        /// </summary>
        /// <param name="sqlstr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public static bool comClassRetBool(string sqlstr, string ret)
        {
            SqlConnection con = getcon();
            SqlCommand cmd = null;
            SqlDataReader dr;
            bool val = false;
            try
            {
                con.Open();
                cmd = new SqlCommand(sqlstr, con);
                cmd.CommandType = CommandType.Text;
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    // Only the first row is read and the column named by ret is converted; no row,
                    // a DBNull value or any error leaves the result false.
                    val = Convert.ToBoolean(dr[ret]);
                }
                dr.Close();
            }
            catch { }
            finally
            {
                cmd = null;
                con.Close();
            }
            return val;
        }
        /// <summary>
        /// 查询某一项是否存在
        /// </summary>
        /// <param name="sqlstr"></param>
        /// <returns></returns>
        public static bool checkexit(string sqlstr)
        {
            bool flag = false;
            SqlConnection con = getcon();
            SqlCommand cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            try
            {
                con.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                // Returning from inside the try still runs the finally, so the connection is
                // closed on the true path as well.
                while (dr.Read())
                {
                    return true;
                }
            }
            catch { }
            finally
            {
                con.Close();
            }
            return flag;
        }

        /// <summary>
        /// 返回字符串
        /// </summary>
        /// <param name="sqlstr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public static string comClassRetStr(string sqlstr, string ret)
        {
            SqlConnection con = getcon();
            SqlCommand cmd = null;
            SqlDataReader dr;
            string val = "";
            try
            {
                con.Open();
                cmd = new SqlCommand(sqlstr, con);
                cmd.CommandType = CommandType.Text;
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    // The value is trimmed, so padding such as "abc   " comes back as "abc"; with
                    // no row the result is "".
                    val = dr[ret].ToString().Trim();
                }
                dr.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                cmd = null;
                con.Close();
            }
            return val;

        }

        /// <summary>
        /// 添加系统日志
        /// </summary>
        /// <param name="uName"></param>
        /// <param name="LogContent"></param>
        /// <param name="LogObject"></param>
        /// <param name="LogDate"></param>
        public static void insertvtLog(string uName, string LogContent, string LogObject, DateTime LogDate)
        {
            System.Net.IPHostEntry myEntry;
            string strIP = "";
            // The machine's first resolved address is logged; if none resolves, ip is stored as an
            // empty string.
            myEntry = System.Net.Dns.Resolve(System.Environment.MachineName);
            if (myEntry.AddressList.Length > 0)
                strIP = myEntry.AddressList[0].ToString();
            string sqlstr = "insert into vtLog (uname,ip, logContent, logObject,logDate) values (@uname,@ip,@logContent,@logObject,@logDate)";
            SqlConnection con = getcon();
            con.Open();
            // The insert runs in a transaction; on failure it is rolled back and the exception
            // swallowed. Open and the DNS lookup sit outside the try, so their failures do
            // propagate.
            SqlTransaction tra = con.BeginTransaction();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlstr, con, tra);
                cmd.CommandType = CommandType.Text;
                // Null text arguments are stored as empty strings.
                cmd.Parameters.AddWithValue("@uname", uName ?? "");
                cmd.Parameters.AddWithValue("@ip", strIP);
                cmd.Parameters.AddWithValue("@logContent", LogContent ?? "");
                cmd.Parameters.AddWithValue("@logObject", LogObject ?? "");
                cmd.Parameters.AddWithValue("@logDate", LogDate);
                cmd.ExecuteNonQuery();
                tra.Commit();
            }
            catch
            {
                tra.Rollback();
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sqlstr"></param>
        public static void executeQry(string sqlstr)
        {
            SqlConnection con = getcon();
            con.Open();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlstr, con);
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
            finally
            {
                con.Close();
            }
        }

        public static int executeQry_returnid(string sqlstr)
        {
            SqlConnection con = getcon();
            con.Open();

            // Appending select @@IDENTITY returns the last identity value produced on this
            // connection. If the statement created none, the result is NULL, which Convert.ToInt32
            // rejects, and that exception is rethrown.
            sqlstr += ";select @@IDENTITY";
            int val = 0;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlstr, con);
                cmd.CommandType = CommandType.Text;
                val = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch
            {
                throw;
            }
            finally
            {
                con.Close();
            }
            return val;
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sqlstr"></param>
        /// <param name="con"></param>
        /// <param name="tra"></param>
        public static void executeQry(string sqlstr, SqlConnection con, SqlTransaction tra)
        {
            // The caller owns the connection and the transaction and must have the connection
            // open; nothing is committed or closed here.
            try
            {
                SqlCommand cmd = new SqlCommand(sqlstr, con, tra);
                cmd.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 显示下级类别树
        /// </summary>
        /// <param name="tv"></param>
        /// <param name="sql"></param>
        /// <param name="tops"></param>
        /// <param name="page"></param>
        public static void getpf(TreeView tv, string sql, int tops, string page)
        {//sql 为语句
            string toPages; //加入目标网页
            string fama;    //加入目标网页 ：来自主网页的frame
            // page selects the target page and the frame name; any unknown value leaves both
            // empty.
            if (page == "authedFile")
            {
                toPages = "docList.aspx?treeno=";
                fama = "homeright";
            }
            else if (page == "myPub")
            {
                toPages = "myPubShow.aspx?id=";
                fama = "homeright";
            }
            else if (page == "opened")
            {
                toPages = "openedShow.aspx?id=";
                fama = "homeright";
            }
            else if (page == "sysFile")
            {
                toPages = "systemRight.aspx?id=";
                fama = "homeright";
            }
            else if (page == "pfolder")
            {
                toPages = "pfolder.aspx?id=";
                fama = "homeRight";
            }
            else if (page == "myshare")
            {
                toPages = "myshare.aspx?id=";
                fama = "homeRight";
            }
            else if (page == "pfiles")
            {
                toPages = "pfiles.aspx?id=";
                fama = "homeRight";
            }
            else
            {
                toPages = "";
                fama = "";
            }
            tv.Nodes.Clear();   // 新创建的树
            SqlConnection con = getcon();
            con.Open();
            LDBcon mytree = new LDBcon();
            DataView dt = mytree.getview(sql, con);

            // RowFilter keeps only the top-level rows whose tops column equals the tops argument.
            dt.RowFilter = "tops = " + tops;    //顶级父目录
            TreeNode nodes;
            foreach (DataRowView dr in dt)
            {
                nodes = new TreeNode();
                nodes.Text = dr["folderName"].ToString();
                // Tag holds the trimmed folderid; AddChildNodepf converts it to int, so folderid
                // must be numeric.
                nodes.Tag = dr["folderid"].ToString().Trim();
                tv.Nodes.Add(nodes);
                mytree.AddChildNodepf(dt, nodes, sql, toPages, con, fama);// 递归调用下一级父目录
            }
            con.Close();
        }

        //Function子节点项
        public void AddChildNodepf(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target)
        {
            // The sql is run again for every node and filtered to rows whose fatherFolderId is
            // this node's id. Recursion ends at nodes with no children; a cycle in the folder data
            // would recurse without end.
            dr = getview(sql, con);
            dr.RowFilter = "fatherFolderId = " + Convert.ToInt32(node.Tag);
            TreeNode nodes;
            foreach (DataRowView drs in dr)
            {
                nodes = new TreeNode();
                nodes.Text = drs["folderName"].ToString();
                nodes.Tag = drs["folderid"].ToString().Trim();
                node.Nodes.Add(nodes);
                AddChildNodepf(dr, nodes, sql, toPage, con, target);
            }
        }



        /// <summary>
        /// 返回DataView
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        public DataView getview(string sql, SqlConnection con)
        {

            SqlDataAdapter return_ds1 = new SqlDataAdapter(sql, con);
            DataSet ds1 = new DataSet();
            // The connection passed in is already open, so Fill leaves it open.
            return_ds1.Fill(ds1, "table");
            DataView ds1v = ds1.Tables["table"].DefaultView;
            return ds1v;
        }
        /// <summary>
        /// FTP添加 / 符号
        /// </summary>
        /// <param name="ftppath"></param>
        /// <returns></returns>
        public static string addftpTail(string ftppath)
        {
            if (ftppath.Substring(ftppath.Length - 1, 1) == "/" ||
                ftppath.Substring(ftppath.Length - 1, 1) == "\\")
            {
                ftppath = ftppath.Substring(0, ftppath.Length - 1);
            }
            return ftppath + "/";

        }
    }
}
