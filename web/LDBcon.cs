using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Web.UI;
using System.Xml;
using System.IO;
using System.Globalization;


public class LDBcon
{
    public static string crppwd = "CRYPT_PASSWORD_PLACEHOLDER";
    
    
    public static string xmlPath = "~/vtConfig.xml";
    /// <summary>
    /// Starts with a backslash because getAccessCon appends it directly to the Program Files folder
    /// path.
    /// </summary>
    public static string accessDataName = "\\ExampleTech\\VTDBMS\\vtpdm.mdb";
    public static string trialAccessName = "~/commons/vtpdm.mdb";
    /// <summary>
    /// Inserted by getAccessCon as the Jet database password in the OLE DB connection string.
    /// </summary>
    public static string accessDataPwd="ACCESS_DB_PASSWORD_PLACEHOLDER";
    /// <summary>
    /// Read once, when LDBcon is first used. If the connectionStrings entry is missing, the indexer
    /// returns null and the type initializer throws, so every member of LDBcon then fails with
    /// TypeInitializationException.
    /// </summary>
    public static string constring = ConfigurationManager.ConnectionStrings["vtPdmConnectionString"].ConnectionString;

    public static string  ver_flag = "trial";
    public static int allowNum = 900;
    
	/// <summary>
	/// Holds no state; instances exist only so that the instance methods getview and the AddChild
	/// methods can be called.
	/// </summary>
	public LDBcon()
	{
		
        
	}

    /// <summary>
    /// Loads the web.config at the site root, sets the value attribute of the appSettings add
    /// element whose key matches, and saves the file. In ASP.NET, saving web.config restarts the
    /// application.
    /// </summary>
    public static void modifyWebConfig(string key, string strvalue)
    {
        // The key replaces the "?" placeholder. A key that contains a single quote produces an
        // invalid XPath expression, and SelectSingleNode then throws.
        string p = @"/configuration/appSettings/add[@key='?']";
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched
        // while it is parsed.
        doc.XmlResolver = null;
        doc.Load(HttpContext.Current.Server.MapPath("/web.config"));
        XmlNode node = doc.SelectSingleNode(p.Replace("?", key));
        if (node == null)
        {
            // Nothing is written when no matching entry exists; the exception message names the
            // key that was looked up.
            throw new ArgumentException("没有找到<add key=" + key + " value=.../>的配置节");
        }
        // An add element without a value attribute makes the indexer return null, so this line
        // throws and the file is left unsaved.
        node.Attributes["value"].InnerText = strvalue;
        doc.Save(HttpContext.Current.Server.MapPath("/web.config"));
    }
  
    /// <summary>
    /// Both accessors return the same cached string read when the class was first used; web.config
    /// is not read again later.
    /// </summary>
    public static string getSqlConstr()
    {
        return constring;
    }

    public static string getSqlConstr_config()
    {
       return  constring;
    }

    /// <summary>
    /// Returns a new, unopened connection on each call. The caller must open it and close it.
    /// </summary>
    public static SqlConnection getcon()
    {
       
        SqlConnection con = new SqlConnection(getSqlConstr_config());
       return con;
        
    }

    /// <summary>
    /// Builds an unopened Jet 4.0 OLE DB connection to the database file under Program Files. For
    /// example, with a Program Files folder of C:\Program Files, the Data Source becomes C:\Program
    /// Files followed by accessDataName.
    /// </summary>
    public static OleDbConnection getAccessCon()
    {
        string basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        string dbName = basePath + accessDataName;
        string connectString = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=true;Data Source=" + dbName + ";Jet OLEDB:Database Password=" + accessDataPwd;
        OleDbConnection con = new OleDbConnection(connectString);
        return con;

    }
    
    
    //添加共用方法
    /// <summary>
    /// 取得（FTP）树
    /// </summary>
    /// <param name="tv">TreeView</param>
    /// <param name="sql">FTP表的SQL语句</param>
    /// <param name="tops">主节点的Tops</param>
    /// <param name="page">页面</param>
    /// <param name="tar">页面目标</param>
    private static string filterLiteral(string value)
    {
        // Doubles every single quote so the value can sit inside a quoted DataView RowFilter
        // literal; for example, a'b becomes a''b. A null value becomes an empty string.
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Builds the ftp folder tree. The page value picks a URL prefix and a target frame, and any
    /// unknown page leaves both empty so that the root nodes link to "#". Root rows are those whose
    /// tops column equals the tops argument.
    /// </summary>
    public static void getftp(TreeView tv, string sql, int tops, string page, string tar)
    {
        string toPage = "";
        string target = "";

        if (page == "authedFile")
        {
            toPage = "docList.aspx?treeid=";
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
        else if (page == "creatFtpDir")
        {
            toPage = "systemmanagement/creatFtpDir.aspx?id=";
            target = "homeRight";
        }
        else
        {
            toPage = "";
            target = "";
        }




        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        // The connection stays open for the whole recursive build, and every child query reuses
        // it.
        con.Open();
        LDBcon ob = new LDBcon();
        DataView dr = ob.getview(sql, con);
        // With tops 0, the filter is "tops = 0"; only the matching rows of the full result become
        // root nodes.
        dr.RowFilter = "tops = " + tops;
        // An exception while walking the tree stops the build. Nodes added so far stay in the
        // TreeView, the error is discarded, and finally still closes the connection.
        try
        {
            foreach (DataRowView oDr in dr)
            {

                TreeNode node = new TreeNode();
                node.Text = oDr["ftpName"].ToString();
                node.Value = oDr["id"].ToString().Trim();
                // Roots default to a "#" link, which is replaced below when a page prefix was
                // chosen.
                node.NavigateUrl = "#";
                node.Target = target;
                if (toPage != "")
                {
                    node.NavigateUrl = toPage + node.Value;
                    node.Target = target;
                }
                tv.Nodes.Add(node);
                // The child query is built from the node's id; for example, id 12 gives "select *
                // from ftp where fatherid=12".
                sql = "select * from ftp where fatherid=" + node.Value;
                // dr is passed by value, and AddChildNodeftp replaces it with its own query, so
                // the root view being enumerated here is not changed.
                ob.AddChildNodeftp(dr, node, sql, toPage, con, target);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Runs sql on the shared open connection, adds one child node per row, builds the next query
    /// from that child's id, and recurses. One query runs per node, and recursion stops when a
    /// query returns no rows. The data must form a tree; a row that is its own ancestor makes the
    /// recursion never end. Child nodes get no link at all when toPage is empty.
    /// </summary>
    public void AddChildNodeftp(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target)
    {
        dr = getview(sql, con);
        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["ftpName"].ToString();
            sNode.Value = odr["id"].ToString().Trim();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + sNode.Value;
                sNode.Target = target;


            }
            // Children start collapsed, so only the top level shows when the page first renders.
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = "select * from ftp where fatherid=" + sNode.Value;
            AddChildNodeftp(dr, sNode, sql, toPage, con, target);
        }
    }

    /// <summary>
    /// 取得个人文件夹树
    /// </summary>
    /// <param name="tv">TreeView</param>
    /// <param name="sql">个人文件夹表的SQL语句</param>
    /// <param name="page">页面</param>
    public static void getpf(TreeView tv, string sql, int tops, string page)
    {
        string toPage = page;
        string target = "homeRight";
        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        LDBcon ob = new LDBcon();
        DataView dr = ob.getview(sql, con);
        try
        {
            foreach (DataRowView oDr in dr)
            {

                TreeNode node = new TreeNode();
                node.Text = oDr["folderName"].ToString();
                node.Value = oDr["folderid"].ToString().Trim();
                node.NavigateUrl = toPage + "?id=" + oDr["folderid"].ToString().Trim();
                node.Target = target;
                tv.Nodes.Add(node);
                // For example, folderid 7 gives "select * from pfolder where fatherfolderid=7
                // order by folderid asc", so the first level of children comes out sorted by id.
                sql = "select * from pfolder where fatherfolderid=" + oDr["folderid"].ToString().Trim() + " order by folderid asc";
                ob.AddChildNodepf(dr, node, sql, toPage, con, target);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// 添加共享文件夹的子节点
    /// </summary>
    public void AddChildShared(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target)
    {
        dr = getview(sql, con);
        dr.RowFilter = "fatherFolderId = " + Convert.ToInt32(node.Value.Trim());

        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["folderName"].ToString();
            sNode.Value = odr["folderid"].ToString().Trim();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + "?id=" + odr["folderid"].ToString().Trim();
                sNode.Target = target;
            }
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            AddChildShared(dr, sNode, sql, toPage, con, target);
        }
    }

    /// <summary>
    /// Same walk as AddChildNodepf's caller, but each deeper query has no order by, so the order of
    /// grandchildren depends on how the database happens to return them.
    /// </summary>
    public void AddChildNodepf(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target)
    {
        dr = getview(sql, con);
        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["folderName"].ToString();
            sNode.Value = odr["folderid"].ToString().Trim();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + "?id=" + odr["folderid"].ToString().Trim();
                sNode.Target = target;

            }
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = "select * from pfolder where fatherfolderid=" + odr["folderid"].ToString().Trim();
            AddChildNodepf(dr, sNode, sql, toPage, con, target);
        }
    }


    //自动分页
    public static void FyBind(FenYe fy, Object o, LinkButton ls, LinkButton lx,
        Label ld, Label lg, string sql, string type)
    {
        // Both buttons are re-enabled first, so that the checks below decide their final state
        // fresh on each call.
        ls.Enabled = true;
        lx.Enabled = true;
        SqlConnection con = getcon();
        SqlCommand cmd = con.CreateCommand();
        SqlDataReader mdr;
        cmd.CommandText = sql;
        con.Open();
        try
        {
            mdr = cmd.ExecuteReader();
            if (type == "GridView")
            {
                // The as cast yields null when o is not a GridView. The resulting exception is
                // caught below, and nothing is bound.
                GridView dg = o as GridView;
                dg.DataSource = mdr;
                dg.DataBind();
            }
            if (type == "DataList")
            {
                DataList dl = o as DataList;
                dl.DataSource = mdr;
                dl.DataBind();
            }
            mdr.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        // With zero pages, the current-page label shows 0 instead of fy.Currentpage.
        if (fy.Pagecount != 0)
        {
            ld.Text = fy.Currentpage.ToString();
        }
        else
        {
            ld.Text = "0";
        }

        lg.Text = fy.Pagecount.ToString();

        // For example, page 1 of 1 disables both buttons, and page 2 of 5 leaves both enabled.
        // With a page count of 0, Currentpage >= 0 also disables the next button.
        if (fy.Currentpage == 1)
        {
            ls.Enabled = false;
        }
        if (fy.Currentpage >= fy.Pagecount)
        {
            lx.Enabled = false;
        }
    }



    //返回字符串值
    public static string comClassRetStr(string sqlstr, string ret)
    {
        SqlConnection con = getcon();
        SqlCommand cmd; SqlDataReader mdr;
        string backv = "";
        try
        {
            con.Open();
            cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            mdr = cmd.ExecuteReader();
            if (mdr.Read())
            {
                backv = mdr[ret].ToString().Trim();
            }
            mdr.Close();

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return backv;
    }

    //插入某表后然会得到的新addid
    public static string GetIdentity(string sql)
    {
        string back = "";
        SqlConnection con = getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            back = Convert.ToString(cmd.ExecuteScalar());

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return back;
    }

    //返回整数值
    public static int comClassRetInt(string sqlstr, string ret)
    {
        SqlConnection con = getcon();
        SqlCommand cmd; SqlDataReader mdr;
        int backv = 0;
        try
        {
            con.Open();
            cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            mdr = cmd.ExecuteReader();
            while (mdr.Read())
            {
                backv = Convert.ToInt32(mdr[ret]);
            }
            mdr.Close();
        }
        catch
        {
        }
        finally
        {
            cmd = null;
            con.Close();
        }
        return backv;
    }

    //返回布尔值
    public static bool comClassRetBool(string sqlstr, string ret)
    {
        SqlConnection con = getcon();
        SqlCommand cmd; SqlDataReader mdr;
        bool backv = false;
        try
        {
            con.Open();
            cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            mdr = cmd.ExecuteReader();
            while (mdr.Read())
            {
                backv = Convert.ToBoolean(mdr[ret]);
            }
            mdr.Close();
        }
        catch
        {
        }
        finally
        {
            cmd = null;
            con.Close();
        }
        return backv;
    }


    //执行修改|插入|删除  
    public static void executeQry(string sqlstr)
    {
        SqlConnection con = getcon();
        con.Open();
        SqlCommand cmd = new SqlCommand(sqlstr, con);
        cmd.CommandType = CommandType.Text;
        try
        {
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

    //执行操作
    public static void executeQry(string sqlstr, SqlConnection con, SqlTransaction trans)
    {
        SqlCommand cmd = new SqlCommand(sqlstr, con, trans);
        cmd.CommandType = CommandType.Text;
        try
        {
            cmd.ExecuteNonQuery();
        }
        catch
        {
            throw;
        }
    }

    //执行有提示的修改|插入|删除  
    public static bool executeQryBool(string sqlstr)
    {
        bool backv = true;
        SqlConnection con = getcon();
        con.Open();
        SqlCommand cmd = new SqlCommand(sqlstr, con);
        cmd.CommandType = CommandType.Text;
        try
        {
            cmd.ExecuteNonQuery();
        }
        catch
        {
            // Returning from inside catch still runs the finally block, so the connection is
            // closed on this path too.
            return false;

        }
        finally
        {
            con.Close();
        }
        return backv;
    }


    //系统用户看到的最大值
    public static int getmax(string sqlstr)
    {
        SqlConnection con = getcon();
        string mystr = "";
        SqlCommand cmd;
        try
        {
            con.Open();
            cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            mystr = cmd.ExecuteScalar().ToString();
        }
        catch
        {
        }
        finally
        {
            cmd = null;
            con.Close();
        }
        return mystr == "" ? 0 : Convert.ToInt32(mystr);
    }
    /// <summary>
    /// 判断是否存在相应记录
    /// </summary>
    /// <param name="sqlstr">SQL语句</param>
    /// <returns></returns>
    public static bool checkexit(string sqlstr)
    {
        bool back = false;
        SqlConnection con = getcon();
        SqlCommand cmd = new SqlCommand(sqlstr, con);
        cmd.CommandType = CommandType.Text;
        try
        {
            con.Open();
            SqlDataReader mdr = cmd.ExecuteReader();
            while (mdr.Read())
            {
                return true;
            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return back;
    }




    /// <summary>
    /// 检查登陆名和密码是否存在
    /// </summary>
    /// <param name="loginid">登陆名</param>
    /// <param name="password">密码</param>
    /// <param name="tbl">要检查的数据表名</param>
    /// <returns></returns>
    public static bool checkUser(string loginid, string password, string tbl)
    {
        bool backv = false;
        SqlConnection con = getcon();
        string sqlstr = "select * from " + tbl + " where loginId=@loginId and passWord=@passWord and state=1";
        SqlCommand cmd = new SqlCommand(sqlstr, con);
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@loginId", loginid ?? "");
        cmd.Parameters.AddWithValue("@passWord", password ?? "");
        try
        {
            con.Open();

            SqlDataReader mdr = cmd.ExecuteReader();
            if (mdr.Read())
            {
                backv = true;
            }
            mdr.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return backv;
    }






    /// <summary>
    /// 关联文档列表
    /// </summary>
    /// <param name="tv">树对象</param>
    /// <param name="sql">树SQL语句</param>
    /// <param name="rootname">根名称，用于生成树的根节点</param>
    /// <param name="page">页面</param>
    /// <param name="fileno">文件号</param>
    public static void getRelated(TreeView tv, string sql, string rootname, string page, string fileno, int roleid, string rolename)
    {
        string toPage = "relatedGrid.aspx?fileno=" + fileno + "&treeid=";
        string target = "relatedFam";
        string exsql = "select treeid from vttree where fathertreename='K0'";
        // Takes the treeid of the first vttree row whose father is named K0, or "" if there is
        // none or the query fails. This runs on its own connection, before the tree connection
        // opens.
        string kk0treeid = LDBcon.comClassRetStr(exsql, "treeid");
        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            foreach (DataRowView oDr in dr)
            {

                TreeNode node = new TreeNode();
                node.Text = oDr["TreeName"].ToString();
                node.Value = oDr["Treeid"].ToString();
                node.NavigateUrl = "#";
                tv.Nodes.Add(node);
                // The child query depends on kk0treeid, not on the root's own id, so every root
                // receives the same first level of children.
                sql = LDBconTow.getstring_reads2(roleid, kk0treeid, rolename);

                ob.AddChildNode_related(dr, node, sql, toPage, con, target, roleid, rolename);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// For each child, asks LDBconTow.getstring_reads2 for the query that lists the children under
    /// that child's id, then recurses on the shared connection until a query returns no rows.
    /// </summary>
    public void AddChildNode_related(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target, int roleid, string rolename)
    {
        dr = getview(sql, con);
        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["Treeid"].ToString();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + sNode.Value;
                sNode.Target = target;
            }
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = LDBconTow.getstring_reads2(roleid, sNode.Value, rolename);
            AddChildNode_related(dr, sNode, sql, toPage, con, target, roleid, rolename);
        }
    }


    #region 树相关################################
    /// <summary>
    /// 取得树
    /// </summary>
    /// <param name="tv">TreeView</param>
    /// <param name="sql">树的SQL语句</param>
    /// <param name="rootname">根名称，用于生成树的根节点</param>
    /// <param name="page">页面</param>
    public static void get(TreeView tv, string sql, string rootname, string page)
    {
        string toPage = "";
        string target = "";

        if (page == "authedFile")
        {
            toPage = "docList.aspx?treeid=";
            target = "homeRight";
        }
        else if (page == "myPub")
        {
            toPage = "myPubShow.aspx?id=";
            target = "homeRight";
        }
        else if (page == "opened")
        {
            toPage = "openedShow.aspx?id=";
            target = "homeRight";
        }
        else if (page == "sysFile")
        {
            toPage = "systemRight.aspx?id=";
            target = "homeRight";
        }
        else if (page == "myapp")
        {
            toPage = "toLend.aspx?id=";
            target = "homeRight";
        }
        else if (page == "toUpdate")         //最近更新添加物理文件
        {
            toPage = "toUpdate.aspx?id=";
            target = "homeRight";
        }
        else if (page == "toDel")
        {
            toPage = "toDel.aspx?id=";
            target = "homeRight";
        }
        else if (page == "lotsAdd2")
        {
            toPage = "Document/lotAdd.aspx?treeid=";
            target = "homeRight";
        }
        else if (page == "folderMgt")
        {
            toPage = "SystemManagement/folderMgt.aspx?id=";
            target = "homeRight";
        }
        else
        {
            toPage = "";
            target = "";
        }


        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            // For example, rootname K0 gives the filter "fatherTreename = 'K0'". filterLiteral
            // keeps a quote inside the name from ending the literal early.
            dr.RowFilter = "fatherTreename = '" + filterLiteral(rootname) + "'";
            foreach (DataRowView oDr in dr)
            {

                TreeNode node = new TreeNode();
                node.Text = oDr["TreeName"].ToString();
                node.Value = oDr["Treeid"].ToString();
                if (toPage != "")
                {
                    node.NavigateUrl = toPage + node.Value.Trim();
                    node.Target = target;
                }
                tv.Nodes.Add(node);

                // AddChildNode receives the original sql unchanged, and it reloads and filters
                // that same result for each node instead of running a per-node query.
                ob.AddChildNode(dr, node, sql, toPage, con, target);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Same as get, except that page is the URL base used as given, "?id=" is added, and tar
    /// becomes the target frame.
    /// </summary>
    public static void get2(TreeView tv, string sql, string rootname, string page, string tar)
    {
        string toPage = page;
        string target = tar;


        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            dr.RowFilter = "fatherTreename = '" + filterLiteral(rootname) + "'";
            foreach (DataRowView oDr in dr)
            {

                TreeNode node = new TreeNode();
                node.Text = oDr["TreeName"].ToString();
                node.Value = oDr["Treeid"].ToString();
                if (toPage != "")
                {
                    node.NavigateUrl = toPage + "?id=" + node.Value.Trim();
                    node.Target = target;

                }

                tv.Nodes.Add(node);

                ob.AddChildNode(dr, node, sql, toPage, con, target);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }



    /// <summary>
    /// Every row of sql becomes a root, and the links are always set, even when page is empty,
    /// which yields "?id=" plus the id. The children come from LDBconTow.getstring2 with the role,
    /// login and K0 tree id, and that first level is the same for every root.
    /// </summary>
    public static void get22(TreeView tv, string sql, string rootname, string page, string tar, int roleid, string loginid, string rolename)
    {
        string toPage = page;
        string target = tar;
        string exsql = "select treeid from vttree where fathertreename='K0'";
        string kk0treeid = LDBcon.comClassRetStr(exsql, "treeid");
        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            TreeNode node = null;
            foreach (DataRowView oDr in dr)
            {

                node = new TreeNode();
                node.Text = oDr["TreeName"].ToString().Trim();
                node.Value = oDr["Treeid"].ToString().Trim();
                node.NavigateUrl = toPage + "?id=" + node.Value.Trim();
                node.Target = target;
                tv.Nodes.Add(node);
                // AddChildNode22 takes over from here, building each deeper query from the child's
                // own id.
                sql = LDBconTow.getstring2(roleid, loginid, kk0treeid, rolename);



                ob.AddChildNode22(dr, node, sql, toPage, con, target, roleid, loginid, rolename);
            }


        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Same build as get22, but the child queries come from LDBconTow.getstring_reads2 without a
    /// login, and the links are set only when page is not empty.
    /// </summary>
    public static void getRead(TreeView tv, string sql, string rootname, string page, string tar, int roleid, string rolename)
    {
        string toPage = page;
        string target = tar;
        string exsql = "select treeid from vttree where fathertreename='K0'";
        string kk0treeid = LDBcon.comClassRetStr(exsql, "treeid");
        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            TreeNode node = null;
            foreach (DataRowView oDr in dr)
            {

                node = new TreeNode();
                node.Text = oDr["TreeName"].ToString().Trim();
                node.Value = oDr["Treeid"].ToString().Trim();
                if (toPage != "")
                {
                    node.NavigateUrl = toPage + "?id=" + node.Value.Trim();
                    node.Target = target;
                }
                tv.Nodes.Add(node);
                sql = LDBconTow.getstring_reads2(roleid, kk0treeid, rolename);

                ob.AddChildNode_read(dr, node, sql, toPage, con, target, roleid, rolename);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }

    }

    /// <summary>
    /// Same build as getRead, but the child queries come from LDBconTow.getstring_lend2.
    /// </summary>
    public static void getLend(TreeView tv, string sql, string rootname, string page, string tar, int roleid, string rolename)
    {
        string toPage = page;
        string target = tar;

        string exsql = "select treeid from vttree where fathertreename='K0'";
        string kk0treeid = LDBcon.comClassRetStr(exsql, "treeid");
        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            TreeNode node = null;
            foreach (DataRowView oDr in dr)
            {

                node = new TreeNode();
                node.Text = oDr["TreeName"].ToString().Trim();
                node.Value = oDr["Treeid"].ToString().Trim();
                if (toPage != "")
                {
                    node.NavigateUrl = toPage + "?id=" + node.Value.Trim();
                    node.Target = target;
                }

                tv.Nodes.Add(node);
                sql = LDBconTow.getstring_lend2(roleid, kk0treeid, rolename);

                ob.AddChildNode_lend(dr, node, sql, toPage, con, target, roleid, rolename);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }




    /// <summary>
    /// 取得树
    /// </summary>
    /// <param name="tv">TreeView</param>
    /// <param name="sql">树的SQL语句</param>
    public static void getSendFile(TreeView tv, string sql, string treeid)
    {
        tv.Nodes.Clear();//清除TreeView内容
        //连接数据库
        SqlConnection con = getcon();
        con.Open();
        try
        {
            LDBcon ob = new LDBcon();
            DataView dr = ob.getview(sql, con);
            dr.RowFilter = "TreeID = '" + filterLiteral(treeid) + "'";
            foreach (DataRowView oDr in dr)
            {

                TreeNode node = new TreeNode();
                node.Text = oDr["TreeName"].ToString();
                node.Value = oDr["TreeID"].ToString();
                node.NavigateUrl = "#";
                tv.Nodes.Add(node);

                ob.AddSendFileChildNode(dr, node, sql, con);
            }

        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
    }

    public void AddSendFileChildNode(DataView dr, TreeNode node, string sql, SqlConnection con)
    {
        dr = getview(sql, con);
        // Each call reloads the whole sql result and keeps the rows whose FatherTreeID matches
        // this node, compared as a quoted string literal.
        dr.RowFilter = "FatherTreeID = '" + filterLiteral(node.Value) + "'";
        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["TreeID"].ToString();
            sNode.NavigateUrl = "transRight.aspx?treeid=" + sNode.Value;
            sNode.Target = "tRight";
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            AddSendFileChildNode(dr, sNode, sql, con);
        }
    }

    /// <summary>
    /// 取得目录树
    /// </summary>
    /// <param name="tv">TreeView</param>
    /// <param name="sql">树SQL语句</param>
    /// <param name="page">页面</param>
    public static void selectFileFolder(TreeView tv, string sql, string fatherTreeName, string page, int roleid, string rolename)
    {
        tv.Nodes.Clear();
        LDBcon ob = new LDBcon();
        DataView dr = ob.getview(sql);
        string exsql = "select treeid from vttree where fathertreename='K0'";
        string kk0treeid = LDBcon.comClassRetStr(exsql, "treeid");

        foreach (DataRowView odr in dr)
        {
            TreeNode node = new TreeNode();
            node.Text = odr["TreeName"].ToString();
            node.Value = odr["TreeID"].ToString();
            tv.Nodes.Add(node);
            sql = LDBconTow.getstring_reads2(roleid, kk0treeid, rolename);


            ob.addNodes(dr, node, sql, page, roleid, rolename);
        }

    }

    /// <summary>
    /// Recurses through LDBconTow.getstring_reads2 using each child's id, so the depth of the tree
    /// follows whatever that query returns.
    /// </summary>
    public void addNodes(DataView dr, TreeNode node, string sql, string yname, int roleid, string rolename)
    {
        dr = getview(sql);
        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["TreeID"].ToString();

            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = LDBconTow.getstring_reads2(roleid, sNode.Value, rolename);

            addNodes(dr, sNode, sql, yname, roleid, rolename);
        }
    }
    /// <summary>
    /// 取得视图
    /// </summary>
    /// <param name="sql">SQL语句</param>
    public DataView getview(string sql)
    {
        SqlConnection con = LDBcon.getcon();
        DataSet ds = new DataSet();

        con.Open();
        try
        {
            SqlDataAdapter mda = new SqlDataAdapter(sql, con);
            mda.Fill(ds, "table");
        }
        catch { }
        finally
        {
            con.Close();
        }
        return ds.Tables["table"].DefaultView;
    }

    //使用连接对象
    public DataView getview(string sql, SqlConnection con)
    {
        
        SqlDataAdapter mda = new SqlDataAdapter(sql, con);
        DataSet ds = new DataSet();
        mda.Fill(ds, "table");
        return ds.Tables["table"].DefaultView;
    }



    /// <summary>
    /// Always sets a link and a target on each child, and builds the next query from
    /// LDBconTow.getstring2 with the child's id.
    /// </summary>
    public void AddChildNode22(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target, int roleid, string loginid, string rolename)
    {
        dr = getview(sql, con);
        TreeNode sNode = null;
        foreach (DataRowView odr in dr)
        {
            sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["Treeid"].ToString();
            sNode.NavigateUrl = toPage + "?id=" + sNode.Value.Trim();
            sNode.Target = target;
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = LDBconTow.getstring2(roleid, loginid, sNode.Value, rolename);

            AddChildNode22(dr, sNode, sql, toPage, con, target, roleid, loginid, rolename);
        }
    }

    public void AddChildNode_read(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target, int roleid, string rolename)
    {
        dr = getview(sql, con);
        TreeNode sNode = null;
        foreach (DataRowView odr in dr)
        {
            sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["Treeid"].ToString();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + "?id=" + sNode.Value.Trim();
                sNode.Target = target;

            }
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = LDBconTow.getstring_reads2(roleid, sNode.Value, rolename);

            AddChildNode_read(dr, sNode, sql, toPage, con, target, roleid, rolename);
        }

    }

    public void AddChildNode_lend(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target, int roleid, string rolename)
    {
        dr = getview(sql, con);
        TreeNode sNode = null;

        foreach (DataRowView odr in dr)
        {
            sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["Treeid"].ToString();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + "?id=" + sNode.Value.Trim();
                sNode.Target = target;

            }
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            sql = LDBconTow.getstring_lend2(roleid, sNode.Value, rolename);

            AddChildNode_lend(dr, sNode, sql, toPage, con, target, roleid, rolename);

        }

    }

    /// <summary>
    /// The filter value is not quoted, so node.Value must be a numeric literal; for example, value
    /// 15 gives "FatherTreeid = 15". A non-numeric value makes the filter expression invalid, and
    /// an exception is thrown to the tree builder.
    /// </summary>
    public void AddChildNode(DataView dr, TreeNode node, string sql, string toPage, SqlConnection con, string target)
    {
        dr = getview(sql, con);
        dr.RowFilter = "FatherTreeid = " + node.Value;
        foreach (DataRowView odr in dr)
        {
            TreeNode sNode = new TreeNode();
            sNode.Text = odr["TreeName"].ToString();
            sNode.Value = odr["Treeid"].ToString();
            if (toPage != "")
            {
                sNode.NavigateUrl = toPage + "?id=" + sNode.Value.Trim();
                sNode.Target = target;

            }
            sNode.Expanded = false;
            node.ChildNodes.Add(sNode);
            AddChildNode(dr, sNode, sql, toPage, con, target);
        }
    }

    #endregion ######################################################


    //返回某个语句的视图
    public DataView getview1(string sql)
    {

        SqlConnection con = LDBcon.getcon();

        DataSet ds = new DataSet();
        con.Open();
        try
        {

            SqlDataAdapter mda = new SqlDataAdapter(sql, con);
            mda.Fill(ds, "table");
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return ds.Tables["table"].DefaultView;
    }




    //导出Excel
    public static void ExportExcel(DataGrid dl, string strFileName)
    {
        strFileName = HttpUtility.UrlEncode(strFileName, System.Text.Encoding.UTF8);
        System.Web.HttpContext.Current.Response.Clear();
        System.Web.HttpContext.Current.Response.Buffer = true;
        System.Web.HttpContext.Current.Response.Charset = "utf-8";
        System.Web.HttpContext.Current.Response.AppendHeader("Content-Disposition", "online; filename=" + strFileName + ".xls");
        System.Web.HttpContext.Current.Response.Write("<meta http-equiv=Content-Type content=text/html;charset=UTF-8>");
        System.Web.HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("utf-8");
        System.Web.HttpContext.Current.Response.ContentType = "application/ms-excel";
        System.Globalization.CultureInfo Culture = new System.Globalization.CultureInfo("zh-CN", true);
        System.IO.StringWriter stringWrite = new System.IO.StringWriter(Culture);
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        dl.RenderControl(htmlWrite);
        // Adding the text number format to every cell keeps values such as long digit strings or
        // leading zeros from being read as numbers when the spreadsheet opens.
        System.Web.HttpContext.Current.Response.Write(stringWrite.ToString().Replace("<td", "<td STYLE='MSO-NUMBER-FORMAT:\\@'"));
        System.Web.HttpContext.Current.Response.Buffer = false;
        // Response.End stops the page by raising ThreadAbortException, so no code after this call
        // in the page runs.
        System.Web.HttpContext.Current.Response.End();

    }

    //导出Excel
    public static void ExportExcel2(DataList dl, string strFileName)
    {
        strFileName = HttpUtility.UrlEncode(strFileName, System.Text.Encoding.UTF8);
        System.Web.HttpContext.Current.Response.Clear();
        System.Web.HttpContext.Current.Response.Buffer = true;
        System.Web.HttpContext.Current.Response.Charset = "gb2312";
        System.Web.HttpContext.Current.Response.AppendHeader("Content-Disposition", "online; filename=" + strFileName + ".xls");
        System.Web.HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("gb2312");
        System.Web.HttpContext.Current.Response.ContentType = "application/ms-excel";
        System.Globalization.CultureInfo Culture = new System.Globalization.CultureInfo("zh-CN", true);
        System.IO.StringWriter stringWrite = new System.IO.StringWriter(Culture);
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        dl.RenderControl(htmlWrite);

        System.Web.HttpContext.Current.Response.Write(stringWrite.ToString().Replace("<td", "<td STYLE='MSO-NUMBER-FORMAT:\\@'"));
        System.Web.HttpContext.Current.Response.Buffer = false;
        System.Web.HttpContext.Current.Response.End();

    }


    //返回当前用户数
    public static int checkUserNum()
    {
        // Counts every row in vtuser, whatever its state. The result is 0 if the query fails.
        int userNum = LDBcon.comClassRetInt("select count(*) as count from vtuser ", "count");
        
        return userNum;
    }

  
}
