/*
 * Maps a document into further folders of the document tree by recording one toTree row per chosen
 * folder. The first load checks the mapAdds right for the document's own tree and shows the tree
 * and file names. It then builds a checkbox tree of folders, removing the checkboxes on the
 * document's own folder and on folders it is already mapped to. On submit, the right is checked
 * again, and checkTree walks every node below the roots. It inserts a row for each checked folder
 * that is neither the document's own tree nor already mapped.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Data.SqlTypes;
using System.Data.Sql;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Document_addToTree : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // The session is checked on every request, postbacks included, before anything else.
        if (Session["loginid"] == null)
        {
            Response.Write("<script>");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }

        if (!IsPostBack)
        {
            string fno = HttpUtility.UrlDecode(Request["fileno"].ToString().Trim());
            string loginid = Session["loginid"].ToString().Trim();
            
            //判断权限
            int ttid = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlStr(fno) + "'", "treeid");
            int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlStr(loginid) + "'", "roleid");
            // The right is granted only when a vtfile_power row for this tree and role has mapAdds
            // equal to 1.
            bool mAdd = LDBcon.checkexit("select mapAdds from vtfile_power where mapAdds=1 and treeid=" + ttid + " and roleid=" + roleid);

            if (!mAdd)
            {
                commons.MsgBox("您没有文件映射添加权限，操作终止!");
                Response.Write("<script>");
                Response.Write("window.close();");
                Response.Write("</script>");
                return;
            }

            //权限正常则加载树

            tname.Text = LDBcon.comClassRetStr("select treename from vtfile where fileno='" + sqlStr(fno) + "'", "treename");
            filename.Text = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlStr(fno) + "'", "fname");

            string roleName = LDBcon.comClassRetStr("select rolename from vtrole where  roleid= " + roleid, "rolename").ToLower();
            string str_top = LDBconTow.getstring_top();
            LDBcon.selectFileFolder(TreeView1, str_top, "K0", "authedFile", roleid, roleName);
            // Marking runs after the tree is built, because it walks the nodes that
            // selectFileFolder created.
            selectPoint(TreeView1, ttid.ToString(), toTreeList(fno));//已添加列表设置为选中，不可编辑            
            // The first root gets no checkbox; checkTree and getPoint only look at child nodes, so
            // a root is never inserted.
            TreeView1.Nodes[0].ShowCheckBox = false;
        }
        Form.DefaultButton = "Button1";
    }

    protected static string sqlStr(string s)
    {
        // Doubles single quotes for quoted SQL literals, and turns null into an empty string.
        return s == null ? "" : s.Replace("'", "''");
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        string loginid = "";

        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            return;
        }

        string fno = HttpUtility.UrlDecode(Request["fileno"].ToString().Trim());
        int ttid = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlStr(fno) + "'", "treeid");

        //判断权限
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlStr(loginid.Trim()) + "'", "roleid");
        bool mAdd = LDBcon.checkexit("select mapAdds from vtfile_power where mapAdds=1 and treeid=" + ttid + " and roleid=" + roleid);
        if (!mAdd)
        {
            commons.MsgBox("您没有文件映射添加权限，操作终止!");
            return;
        }

        SqlConnection con = LDBcon.getcon();
        try
        {
            con.Open();
        }
        catch
        {
            commons.MsgBox("数据库连接错误，操作终止！");
            return;
        }

        // trans stays null and cmd is replaced inside checkTree, so each insert runs on its own on
        // the open connection. An error partway through leaves the rows already inserted in place.
        SqlTransaction trans = null;
        SqlCommand cmd = null;
        string fname = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlStr(fno) + "'", "fname");
        string sqlst = "";
        string sqlst2 = "";

        try
        {
            foreach (TreeNode t in TreeView1.Nodes)
            {
                sqlst2 = "select fileno from toTree where fileno='" + sqlStr(fno) + "' and toTreeid=";
                // sqlst ends with a comma and sqlst2 ends with toTreeid=, so checkTree completes
                // both by appending a folder id, and for the insert also the folder name and the
                // closing parenthesis.
                sqlst = "insert into toTree (fileno,fname,adder,cdate, toTreeid,totreename)  values ('" + sqlStr(fno) + "','" + sqlStr(fname) + "','" + sqlStr(loginid) + "','" + DateTime.Now.Date + "'," ;
                checkTree(t, con, trans, cmd, sqlst, sqlst2, ttid);
            }
            lblState.Text = "操作结果：成功添加！ ";
        }
        catch
        {
                lblState.Text = "操作结果： 添加出错！ ";
        }
        finally
        {
            con.Close();
        }
    }

    protected void checkTree(TreeNode tn, SqlConnection con, SqlTransaction trans, SqlCommand cmd, string sqlst, string sqlst2, int treeid)
    {

        string ss = sqlst;
        string oldfno = "";
        try
        {
            foreach (TreeNode n in tn.ChildNodes)
            {
                if (n.Checked)//如果当前树点选中
                {
                    // Folder values are parsed as integers, so a non-numeric value throws out of
                    // the walk and Button1_Click shows its error text.
                    if (Convert.ToInt32(n.Value.Trim()) != treeid)//排除当前目录
                    {
                        // The existence query returns an empty fileno when the document is not yet
                        // mapped to this folder, and only then is a row added.
                        oldfno = sqlst2 + n.Value.Trim();
                        //排除已存在的附件
                        if (LDBcon.comClassRetStr(oldfno, "fileno") == "")
                        {
                            // For folder value 12 with text Contracts, this appends
                            // 12,'Contracts') to the insert prefix.
                            string sb = ss + Convert.ToInt32(n.Value.Trim()) + ",'" + sqlStr(n.Text) + "')";

                            //执行添加
                            cmd = new SqlCommand(sb, con);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                // Recursion happens for every child, checked or not, so checked folders under
                // unchecked parents are still added.
                checkTree(n, con, trans, cmd, sqlst, sqlst2, treeid);
            }
        }
        catch
        {
            // Rethrowing lets the caller's catch set the error text while its finally closes the
            // connection.
            throw;
        }

    }




    protected void Button3_Click(object sender, EventArgs e)
    {

        // Closes the popup by writing a script block into the response.
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");

    }
    
    protected ArrayList toTreeList(string fno)
    {
        // Ids are kept as trimmed strings so they compare directly with TreeNode.Value in
        // getPoint.
        string reg = @"select distinct totreeid from totree where fileno='" + sqlStr(fno) + @"'";
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader dr = null;
        ArrayList toTreeList = new ArrayList();
        try
        {
                con.Open();
                cmd = new SqlCommand(reg, con);
                dr = cmd.ExecuteReader();
            while (dr.Read()) {
                toTreeList.Add(dr["totreeid"].ToString().Trim());
            }
            dr.Close();
        }
        catch
        {
        }
        finally
        {
            // An exception stops the reading and returns the ids gathered so far; the connection
            // is closed either way.
            con.Close();
        }
        return toTreeList;
    }


    protected void selectPoint(TreeView tn, string value, ArrayList filelist)
    {
        // The walk starts at each root, but getPoint only examines descendants, so roots are never
        // marked.
        foreach (TreeNode t in tn.Nodes)
        {
            getPoint(t, value, filelist);
        }
    }

    
    protected void getPoint(TreeNode tn, string vl, ArrayList filelist)
    {
        foreach (TreeNode n in tn.ChildNodes)
        {
            // The document's own folder is selected and loses its checkbox, so it cannot be chosen
            // as a target.
            if (n.Value == vl)//去掉当前目录
            {
                n.ShowCheckBox = false;
                n.Selected = true;
            }
            else if (filelist.Contains(n.Value))
            {
                //判断数组中是否存在该目录值
                //存在则取消复选控件
                n.ShowCheckBox = false;                
            }
            // Descends into every child so that folders at any depth are marked.
            getPoint(n, vl,filelist); 
        }
    }


}
