/*
 * Edits the list of users forbidden from one file, stored as noRightFile rows keyed by fileno. The
 * working set is mylist, a semicolon-separated string of login ids kept in ViewState with the file
 * number and the editor's login id. On the first request mylist and the name text box are filled
 * from the database, and active users are bound to DataList1, whose ItemDataBound ticks boxes from
 * the stored rows. Checkbox events edit mylist and rebuild the names, and btn_submit_Click
 * replaces the stored rows with mylist.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SystemManagement_FileRight : System.Web.UI.Page
{
   // 当前计算机操作用户的登录id
   protected string loginid
   {
       // These properties keep their values across postbacks, and a missing entry reads as an
       // empty string.
       get { return ViewState["loginid"] as string ?? ""; }
       set { ViewState["loginid"] = value; }
   }
   // 文件编号
   protected string fileno
   {
       get { return ViewState["fileno"] as string ?? ""; }
       set { ViewState["fileno"] = value; }
   }
   // 用户列表
   protected string mylist
   {
       // getLoginList and checkContains leave ';' after each id, except for a single id added to
       // an empty list.
       get { return ViewState["mylist"] as string ?? ""; }
       set { ViewState["mylist"] = value; }
   }
    
    
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null) { commons.MsgBox("您的会话期已到 ！");
                                        commons.closeWindow();
                                        return;
                                       }

        if (!IsPostBack)
        {
            
            loginid = Session["loginid"].ToString();


            if (Request["fileno"] == null) { commons.closeWindow(); }



            fileno = Request["fileno"].ToString();
            // txt_userlist shows display names while mylist holds the matching login ids. Both are
            // read from the same noRightFile rows.
            this.txt_userlist.Text = getFileNorightList(fileno);


            mylist  = getLoginList(fileno);
            
            // Only users whose state is 1 are offered.
            string sql = "select  loginid, uname,dept from vtUser where state=1  ";



            getlist(sql);
        }

    }

    private void getlist(string sqlstr)
    {
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();

        SqlDataSource1.SelectCommand = sqlstr;


        this.DataList1.DataSource = SqlDataSource1;



        this.DataList1.DataBind();
    }


    /// <summary>
    /// 复选框选定，取消，更新文本框，更新mylist的值
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ck = (CheckBox)sender;

        // The checkbox ToolTip carries that user's login id.
        string tmplist = mylist;

        if (ck.Checked)
        {
            tmplist = checkContains(tmplist, ck.ToolTip.Trim(), ';');
        }
        else if (!ck.Checked)
        {
            tmplist = removeOneLoginid(tmplist, ck.ToolTip.Trim(), ';');
        }


        txt_userlist.Text = "";
        mylist = tmplist;
        // The text box is rebuilt from mylist, with one uname lookup per id.
        txt_userlist.Text = getUnameListFormLoginList(mylist);

    }

    /// <summary>
    /// 检查用户的登录名是否在当前列表中，母串包含子串
    /// </summary>
    /// <param name="mother"></param>
    /// <param name="sun"></param>
    /// <param name="tag"></param>
    /// <returns></returns>
    protected string checkContains(string mother, string sun, char tag)
    {
        // Returns mother unchanged if sun already equals an element, compared without trimming.
        // Otherwise it returns a new list with sun first and the old entries reversed. Example:
        // mother "a;b;" and sun "c" split into a, b and an empty entry, build novo "b;a;", and
        // return "c;b;a;". An empty mother returns sun with no trailing separator.
        string s = mother;


        string[] arr = s.Split(tag);



        string novo = "";
        if (mother.Trim() == "")
        {
            return sun;
        }
        foreach (string i in arr)
        {

            if (sun == i) { return mother; }
            if (i.Trim() != ";" && i.Trim() != "")
            {
                novo = i + ";" + novo;
            }
        }
        return sun + ";" + novo;
    }

    /// <summary>
    /// 用户的登录名是否在当前列表中，母串包含子串,返回布尔型
    /// </summary>
    /// <param name="mother"></param>
    /// <param name="sun"></param>
    /// <param name="tag"></param>
    /// <returns></returns>
    protected bool checkContains_bool(string mother, string sun, char tag)
    {
        // Unlike checkContains, entries are trimmed before they are compared.
        if (mother.Trim() == "")
        {
            return false;
        }
        string s = mother;


        string[] arr = s.Split(tag);



        foreach (string i in arr)
        {
            if (sun == i.Trim())
            { return true; }

        }

        return false;
    }



    /// <summary>
    /// 移除列表中的某元素
    /// </summary>
    /// <param name="mother"></param>
    /// <param name="sun"></param>
    /// <param name="tag"></param>
    /// <returns></returns>
    protected string removeOneLoginid(string mother, string sun, char tag)
    {
        // Drops every entry equal to sun after trimming, along with blank entries, and reverses
        // the rest. Example: removing "b" from "c;b;a;" gives "a;c;". The final Trim removes only
        // whitespace, so the trailing ';' stays.
        string s = mother;


        string[] arr = s.Split(tag);


        string novo = "";
        foreach (var i in arr)
        {
            if (!(i.Trim() == sun) && !(i.Trim() == "") && !(i.Trim() == ";"))
            {
                novo = i + ";" + novo;
            }
        }
        return novo.Trim();
    }




    /// <summary>
    /// 提交
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btn_submit_Click(object sender, EventArgs e)
    {

        try
        {
            // All stored rows for the file are deleted first. If that delete fails, nothing is
            // inserted.
            LDBcon.executeQry("delete from noRightFile where fileno='" + fileno.Replace("'", "''") + "'");
        }
        catch
        {

            Label1.Text = "访问数据库失败！"; return;
        }

      
            

        // 开始写入数据
        string s = mylist;
        // Each non-blank id becomes one row, with the editor as adder and the current time as
        // cdate text. There is no transaction, so a failure midway leaves the old rows deleted and
        // only the earlier inserts present.
        string[] arr = s.Split(';');
        string tmpstr = "";
        try
        {

            foreach (string i in arr)
            {
                if (i.Trim() != "" && i.Trim() != ";")
                {
                    tmpstr = "insert into noRightFile (fileno, forbidLoginid, adder, cdate) values ('" + fileno.Replace("'", "''") + "','" + i.Replace("'", "''") + "','" + loginid.Replace("'", "''") + "','" + System.DateTime.Now + "')";
                    LDBcon.executeQry(tmpstr);

                }
            }
            Label1.Text = "文件权限设置成功！";
        }
        catch
        {

            Label1.Text = "文件权限设置失败！";
        }

    }



    /// <summary>
    ///  查询已经被禁止的用户名字
    /// </summary>
    /// <param name="fno"></param>
    /// <returns></returns>
    protected string getFileNorightList(string fno)
    {
        // Returns user names, each followed by ';', in reverse read order. A database error ends
        // the loop and returns whatever was built so far.
        SqlConnection con = LDBcon.getcon();

        SqlCommand cmd = null;
        SqlDataReader dr = null;

        string result = "";
        string sql = "select forbidLoginid from noRightFile where fileno=@fileno";

        try
        {
            con.Open();
            cmd = new SqlCommand(sql, con);
            cmd.Parameters.AddWithValue("@fileno", fno);
            dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                result = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + dr["forbidLoginid"].ToString().Trim().Replace("'", "''") + "'", "uname") + ";" + result;
            }



        }
        catch
        { }
        finally { con.Close(); }
        return result;
    }
    /// <summary>
    ///  查询已经被禁止的的用户登录名
    /// </summary>
    /// <param name="fno"></param>
    /// <returns></returns>
    protected string getLoginList(string fno)
    {
        // Runs the same query as getFileNorightList but returns trimmed login ids. This result
        // feeds mylist and the checkbox ticks.
        SqlConnection con = LDBcon.getcon();

        SqlCommand cmd = null;
        SqlDataReader dr = null;

        string result = "";
        string sql = "select forbidloginid from noRightFile where fileno=@fileno";

        try
        {
            con.Open();
            cmd = new SqlCommand(sql, con);
            cmd.Parameters.AddWithValue("@fileno", fno);
            dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                result = dr["forbidloginid"].ToString().Trim() + ";" + result;
            }




        }
        catch
        { }
        finally { con.Close(); }
        return result;
    }


    /// <summary>
    /// 用户名单返回用户名字列表
    /// </summary>
    /// <param name="loginList"></param>
    /// <returns></returns>
    protected string getUnameListFormLoginList(string loginList)
    {
        // Maps each id to its uname, so the names come out in the reverse order of the ids.
        string s = loginList;


        string[] arr = s.Split(';');
        string result = "";
        foreach (var i in arr)
        {
            if (i.Trim() != "" && i.Trim() != ";")
            {
                result = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + i.Replace("'", "''") + "'", "uname") + ";" + result;
            }
        }
        return result;

    }

    protected void DataList1_ItemDataBound1(object sender, DataListItemEventArgs e)
    {

        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            // The ticks follow the stored noRightFile rows, not mylist, and that list is read from
            // the database again for every item.
            CheckBox ck = (CheckBox)e.Item.FindControl("CheckBox1");
            string uloginid=ck.ToolTip.Trim();
            string conloginlist = getLoginList(fileno).Trim();

            try
            {
                // An exception during the test is ignored, and the box stays as it was bound.
                if (checkContains_bool(conloginlist, uloginid, ';')) {
                    ck.Checked = true;
                }
            }
            catch { }
        }

    }
}
