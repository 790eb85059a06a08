/*
 * Static helpers around one SQL Server connection string. Most build a fresh connection through
 * getcon, run text SQL and read back one value, a yes/no or a DataView, turning errors into empty
 * or false results. Two path builders walk parent links in the pfolder and vttree tables and join
 * each level's path until they reach a top-level row; a seen set stops cycles. getpf fills a
 * WinForms TreeView from one query, filtering on tops for roots and on fatherFolderId for
 * children.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
namespace eltenor
{
	public class LDBcon
	{
		public LDBcon()
		{
		}
        /// <summary>
        /// getcon reads this on every call; until it is set, Open fails.
        /// </summary>
        public static string conStr="";//数据库连接字符串
        public static SqlConnection getcon()
		{
			
			// Returns a new connection that is not yet open; the caller opens and closes it.
			SqlConnection con = new SqlConnection(conStr);
		
			return con;
		}
		
		public static void MsgBox(string Message)
		{
		}
        //获取文件首目录
        public static string getFtppathRoot(string ftppath)
        {
            ftppath=ftppath.Trim();
            int len;
            string r = ftppath.Substring(6);
            string oldChar = @"\";
            string newChar = @"/";
            r=r.Replace(oldChar, newChar);
            len = r.IndexOf("/");
            return ftppath.Substring(0, len + 6);
        }

        //判断p_file是否有记录
        public static bool comClassRetBool(string sqlstr, string ret)
        {
            // Converts column ret of the first row to bool. No row, a failing query or a value
            // Convert.ToBoolean rejects all give false. A bit value of 1 gives true, but the
            // string "1" throws inside and yields false.
            SqlConnection cn = getcon();
            SqlCommand readCmd;
            SqlDataReader reader;
            bool r = false;
            try
            {
                cn.Open();
                readCmd = new SqlCommand(sqlstr, cn);
                readCmd.CommandType = CommandType.Text;
                reader = readCmd.ExecuteReader();
                if (reader.Read())
                {
                    r = Convert.ToBoolean(reader[ret]);
                }
                reader.Close();
            }
            catch
            {

            }
            finally
            {
                readCmd = null;
                cn.Close();
            }
            return r;
        }
        public static bool checkexit(string sqlstr)
        {
            // Returns true as soon as the query yields a row, so the loop body runs at most once.
            // A failing query gives false, and finally closes the connection even on the early
            // return.
            bool r = false;

            SqlConnection cn = getcon();
            SqlCommand readCmd = new SqlCommand(sqlstr, cn);
            readCmd.CommandType = CommandType.Text;
            try
            {
                cn.Open();

                SqlDataReader reader = readCmd.ExecuteReader();
                while (reader.Read())
                {
                    return true;
                }
            }
            catch
            {
            }
            finally
            {
                cn.Close();
            }
            return r;
        }
        //带@id参数的查询，判断是否有记录
        private static bool checkexit(string sqlstr, string id)
        {
            // Binds id to @id, with null sent as DBNull so that = matches nothing, and reports
            // whether any row comes back. Errors give false.
            SqlConnection cn = getcon();
            SqlCommand readCmd = new SqlCommand(sqlstr, cn);
            readCmd.Parameters.AddWithValue("@id", (object)id ?? DBNull.Value);
            try
            {
                cn.Open();
                SqlDataReader reader = readCmd.ExecuteReader();
                return reader.Read();
            }
            catch
            {
            }
            finally
            {
                cn.Close();
            }
            return false;
        }
        //带@id参数的查询，直接返回一个数据值
        private static string comClassRetStr(string sqlstr, string ret, string id)
        {
            // Returns column ret of the first row as trimmed text, with id bound to @id. No row, a
            // DBNull value (whose ToString is empty) or any error gives "".
            SqlConnection cn = getcon();
            string r = "";
            try
            {
                cn.Open();
                SqlCommand readCmd = new SqlCommand(sqlstr, cn);
                readCmd.Parameters.AddWithValue("@id", (object)id ?? DBNull.Value);
                SqlDataReader reader = readCmd.ExecuteReader();
                if (reader.Read())
                {
                    r = reader[ret].ToString().Trim();
                }
                reader.Close();
            }
            catch
            {
            }
            finally
            {
                cn.Close();
            }
            return r;
        }
        //获取p_file的全路径
        public static string getTotalPath_pfile(string currentFolderid,string pathType)
        {
            // A top folder (tops=1) returns its own fpath. Otherwise the loop walks fatherfolderid
            // upward, putting each folder's fpath and "/" in front of path, and puts the top
            // folder's fpath in front at the end. Example: top T with "/root/", child A "a" and
            // grandchild B "b". Starting at B, path becomes "b/", then "a/b/"; T is top, so the
            // result is "/root/a/b/".
            bool istop=true;
            if (checkexit("select folderid from pfolder where folderid=@id and tops=1", currentFolderid))
            {
                return comClassRetStr("select fpath from pfolder where folderid=@id", "fpath", currentFolderid);
            }
            string fatherFolderid;
            string path="";
            string topPath="";
            HashSet<string> seen = new HashSet<string>();
            while (istop)
            {
                fatherFolderid = LDBcon.comClassRetStr("select fatherfolderid from pfolder where folderid=@id", "fatherfolderid", currentFolderid);
           
               
               
                path = LDBcon.comClassRetStr("select fpath from pfolder where folderid=@id", "fpath", currentFolderid) + "/" + path;
                currentFolderid = fatherFolderid;
                // An empty parent id means the chain ended without a top folder, and a repeated id
                // means a cycle. Either one stops the walk and returns the collected path with
                // topPath still empty.
                if (currentFolderid == "" || !seen.Add(currentFolderid))
                    break;
                if (checkexit("select folderid from pfolder where folderid=@id and tops=1", currentFolderid))
                {

                    topPath = comClassRetStr("select fpath from pfolder where folderid=@id", "fpath", currentFolderid);//所有文件最顶级的路径
                    istop = false;
                }
            }
            return topPath + path;
        }
        /*
         currentTreeid 当前树节点
         * * pathType  为 ftp 时，返回ftp路径 其它为文件路径
         */
        
        public static string getTotalPath(string currentTreeid,string  pathType)
        {
            bool istop=true;
            // A node whose parent name trims and lowercases to "k0" is top level. Its path comes
            // from the first row whose fathertreename is 'K0'. "ftp" selects ftppath, "folder"
            // selects fpath, and any other pathType gives "".
            string ftn = comClassRetStr("select fathertreename from vttree where treeid=@id", "fathertreename", currentTreeid);
            //当前节点在最顶层上
            if (ftn.Trim().ToLower() == "k0")
            {
                if (pathType == "ftp")
                    return comClassRetStr("select ftpPath from vttree where fathertreename ='K0'", "ftppath").Trim();
                else if (pathType == "folder")
                {
                    return comClassRetStr("select fPath from vttree where fathertreename ='K0'", "fpath").Trim();
                }
                return "";
            }
            
            
            // tid is the id of the K0-level row. The walk stops after adding the node whose parent
            // is tid, so the K0 row's own path is added only once, in front, by the final return.
            string fatherTreeid = LDBcon.comClassRetStr("select fathertreeid from vttree where treeid=@id", "fathertreeid", currentTreeid);
           
            string tid = LDBcon.comClassRetStr("select treeid from vttree where fatherTreeName='K0'", "treeid");
             string path="";
            HashSet<string> seen = new HashSet<string>();
            if (pathType == "ftp")
            {
               

                while (istop)
                { 
                    if (fatherTreeid ==tid )
                    {
                        istop = false;
                    }
                    path = LDBcon.comClassRetStr("select ftppath from vttree where treeid=@id", "ftppath", currentTreeid) + path;
                    currentTreeid = fatherTreeid;
                    fatherTreeid = LDBcon.comClassRetStr("select fathertreeid from vttree where treeid=@id", "fathertreeid", currentTreeid);
                    // An empty parent id or a repeated tree id ends the walk early; the K0 path is
                    // still put in front.
                    if (fatherTreeid == "" || !seen.Add(currentTreeid))
                        break;
                }
                return LDBcon.comClassRetStr("select ftpPath from vttree where fathertreename ='K0'", "ftppath") + path;
            }
            else if (pathType == "folder")
            {
                // Same walk as the ftp branch, collecting fpath instead of ftppath.
                while (istop)
                {
                    if (fatherTreeid == tid)
                    {
                        istop = false;
                    }
                    path = LDBcon.comClassRetStr("select fpath from vttree where treeid=@id", "fpath", currentTreeid) + path;
                    currentTreeid = fatherTreeid;
                    fatherTreeid = LDBcon.comClassRetStr("select fathertreeid from vttree where treeid=@id", "fathertreeid", currentTreeid);
                    if (fatherTreeid == "" || !seen.Add(currentTreeid))
                        break;
                }

                return LDBcon.comClassRetStr("select fPath from vttree where fathertreename ='K0'", "fpath") + path;
            
            }
            return "";
        }

        //直接返回一个数据值，如select count
        public static string comClassRetStr(string sqlstr, string ret)
        {
            // Returns column ret of the first row as trimmed text; no row, DBNull or any error
            // gives "". The reader resolves column names without regard to case, so "ftppath"
            // finds ftpPath.
            SqlConnection cn = getcon();
            SqlCommand readCmd;
            SqlDataReader reader;
            string r="";
            try
            {
                cn.Open();
                readCmd = new SqlCommand(sqlstr, cn);
                readCmd.CommandType = CommandType.Text;
                reader = readCmd.ExecuteReader();
                if (reader.Read())
                {
                    r = reader[ret].ToString().Trim();
                }
                reader.Close();
            }
            catch
            {

            }
            finally
            {
                readCmd = null;
                cn.Close();
            }
           
            
            return r;
        }
        //执行删除，插入，更新等
        public static void executeQry(string sqlstr)
        {
            // Unlike the reading helpers, this one catches nothing, so errors reach the caller.
            SqlConnection cn = getcon();

            cn.Open();
            SqlCommand readCmd = new SqlCommand(sqlstr, cn);
            readCmd.CommandType = CommandType.Text;
            readCmd.ExecuteNonQuery();
            cn.Close();
        }
        /*型如P_file的左侧树型结构技术*/
        public static void getpf(TreeView tv, string sql, int tops, string page)
        {
            //0为根节点，N为分级节点
            string toPage = "";
            string target = "";
            if (page == "authedFile")
            {
                toPage = "docList.aspx?treeno=";
                target = "homeright";

            }
            else if (page == "myPub")
            {
                toPage = "myPubShow.aspx?id=";
                target = "homeright";

            }
            else if (page == "opened")
            {
                toPage = "openedShow.aspx?id=";
                target = "homeright";

            }
            else if (page == "sysFile")
            {
                toPage = "systemRight.aspx?id=";
                target = "homeright";

            }
            else if (page == "pfolder")
            {
                toPage = "pfolder.aspx?id=";
                target = "homeRight";
            }
            else if (page == "myshare")
            {
                toPage = "myshare.aspx?id=";
                target = "homeRight";
            }
            else if (page == "pfiles")
            {
                toPage = "pfiles.aspx?id=";
                target = "homeRight";
            }
            else
            {
                toPage = "";
                target = "";
            }
            // Loads sql once and keeps rows whose tops equals the argument as root nodes, then
            // recurses through AddChildNodepf for each root. The query must return folderName,
            // folderid, tops and fatherFolderId, because the filters and node texts use them.
            tv.Nodes.Clear();
            SqlConnection con = getcon();
            con.Open();
            LDBcon clsDB = new LDBcon();
            DataView dr = clsDB.getview(sql, con);
            dr.RowFilter = "tops = " + tops; //查询所有管理体系根节点
            TreeNode tn1;
            foreach (DataRowView drv in dr)
            {
                tn1 = new TreeNode();
                tn1.Text = drv["folderName"].ToString();
                //在Tag属性中存储当前节点的ID号
                tn1.Tag = drv["folderid"].ToString().Trim();
                tv.Nodes.Add(tn1);
                clsDB.AddChildNodepf(dr, tn1, sql, toPage, con, target);
            }
            con.Close();

        }
        /* 递归增加treeview的节点*/
        public void AddChildNodepf(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target)
        {

            //查询父节点为当前参数节点儿子节点
            dr = getview(sql, con);
            // Each call fetches the whole query again into a new DataView, replacing the one
            // passed in. It keeps the rows whose fatherFolderId equals this node's Tag, which
            // Convert.ToInt32 requires to hold numeric text. Recursion ends at nodes that have no
            // children.
            dr.RowFilter = "fatherFolderId = " + Convert.ToInt32(node.Tag);

            TreeNode subNode;
            //如果有子节点
            foreach (DataRowView drv in dr)
            {
                //增加新节点
                subNode = new TreeNode();
                subNode.Text = drv["folderName"].ToString();
                subNode.Tag = drv["folderid"].ToString().Trim();
                node.Nodes.Add(subNode);
                //递归调用，查找子节点
                AddChildNodepf(dr, subNode, sql, toPage, con, target);
            }

        }
        public DataView getview(string sql, SqlConnection con)
        {
            // Fills a new DataSet table named "table" and returns its default view. Fill opens a
            // closed connection and closes it again afterwards, and it leaves an already open
            // connection, such as the one getpf passes in, open.
            SqlDataAdapter da = new SqlDataAdapter(sql, con);
            DataSet dr = new DataSet();
            da.Fill(dr, "table");

            return dr.Tables["table"].DefaultView;
        }
        //如果ftp最后没有 \ 增加 \
        public static string addftpTail(string ftppath)
        {
            // Drops one trailing slash or backslash, then appends "/", so "a/", "a\" and "a" all
            // give "a/". An empty string throws, since the start index becomes -1.
            if (ftppath.Substring(ftppath.Length - 1, 1) == "/" || ftppath.Substring(ftppath.Length - 1, 1) == "\\")
            {
                ftppath = ftppath.Substring(0, ftppath.Length - 1);
            }
            return ftppath + "/";
        }
        //返回系统设置的admin
        public static string getPfileFtpAdmin()
        {
            // This getter and the two after it each read one column from the first sys row as
            // trimmed text, or "" when no row or value exists.
            return comClassRetStr("select pfileFtpAdmin from sys ", "pfileFtpAdmin");
        }
        public static string getPfileFtpPwd()
        {
            return comClassRetStr("select pfileFtpPwd from sys ", "pfileFtpPwd");
        }
        public static string getPfileFtp()
        {
            return comClassRetStr("select pfileFtp from sys ", "pfileFtp");
        }
    }
}
