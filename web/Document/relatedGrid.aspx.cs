/*
 * Lets the user pick files from one category and record them as related to the file named by the
 * fileno query value. The selected ids live in a List<string> kept in ViewState["id"]. Page_Load
 * creates it on the first request, CheckBox1_CheckedChanged adds and removes entries,
 * GridView1_DataBound re-ticks matching rows after each bind, and Button1_Click inserts one
 * related row per new pair. Because the list survives postbacks, selections made on one grid page
 * are kept when PageIndexChanging binds another.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class Document_relatedGrid : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
           

            if(Session["loginid"]==null)
            {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            Response.Write("<script>");
            Response.Write(" window.close();");
            Response.Write("</script>");
        
            }

            // Without fileno the page returns before the selection list and the grid are set up.
            if(Request["fileno"]==null) return;


            List<string> idList = new List<string>();
            // The handlers below change this list object in place, and ViewState saves its current
            // contents at the end of each request.
            ViewState["id"] = idList;
            grid1Bind();
        
        }

        Form.DefaultButton = "Button1";


    }

    protected void grid1Bind() {

        int treeid;
        // The grid is bound only when a session exists and treeid parses as an int.
        if (Session["loginid"] != null && Request["treeid"] != null && int.TryParse(Request["treeid"].ToString(), out treeid))
        {
            // Only rows whose fileState equals this fixed value are listed, newest cdate first,
            // with the aliases as column headers.
            string whers = "[fileState]='已归档文件'";
            string strsqlselect = "SELECT [fileno] as 文件编号, [fname] as 文件名称, [treeid] as 类别编号, [sector] as 编制部门, [people] as 编制人, [version] as 版本号, [cdate] as 编制日期 FROM [vtFile] WHERE (" + whers + " and [treeid] =" + treeid + ") ORDER BY [cdate] DESC";



            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = strsqlselect;
            GridView1.DataBind();
        }
    }
    protected string getTreeName()
    {
        int treeid;
        if (Request.QueryString["treeid"] == null || !int.TryParse(Request.QueryString["treeid"].Trim(), out treeid)) { return ""; }
        return LDBcon.comClassRetStr("select treeName from vttree where treeid=" + treeid, "treeName");
    
    }

    protected string getUname(object ob)
    {
        if (ob != null)
        {

            return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + ob.ToString().Replace("'", "''") + "'", "Uname");
        }
        return "";
    }

    /// <summary>
    /// 判断列表是否为空
    /// </summary>
    /// <returns></returns>
    protected bool checkEmptyGrid()
    {

        // Returns true when at least one id is selected and false when none is.
        List<string> idList = ViewState["id"] as List<string>;
        if (idList.Count == 0) { return false; }
        return true;
    }

    /// <summary>
    /// 控制选中，反选时GridView1 上的条目列表
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    { 
        // Each row's ValidationGroup carries the value kept in the list, which Button1_Click uses
        // as the related file number. Checking adds it once, and unchecking removes it if present,
        // so repeated events never create duplicates.
        CheckBox id_cb = sender as CheckBox;
        List<string> idList = ViewState["id"] as List<string>;
        if (id_cb.Checked)
        {

            if (!idList.Contains(id_cb.ValidationGroup))
            {
                idList.Add(id_cb.ValidationGroup);
            }
        }
        else
        {
            if (idList.Contains(id_cb.ValidationGroup))

                idList.Remove(id_cb.ValidationGroup);
        }

    }

    /// <summary>
    /// 初始化选中状态，将选中状态和保存的状态结合起来，初始化选中列表
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {

        List<string> idList = ViewState["id"] as List<string>;

        // Runs after every bind, page changes included, so the ticks come from the saved list
        // rather than from the posted checkboxes.
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox id_cb = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox; //查找GridView1 中 复选框
            if (idList.Count != 0)
            {
                if (idList.Contains(id_cb.ValidationGroup))
                {
                    id_cb.Checked = true;
                }
            }

            // The row whose first cell matches the decoded fileno is disabled and tinted, so the
            // file cannot be picked as related to itself.
            if (GridView1.Rows[i].Cells[0].Text.Trim() == System.Web.HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim()))
            { id_cb.Enabled = false; GridView1.Rows[i].BackColor = System.Drawing.Color.FromArgb(224, 235, 255); }

        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string adder = "";
        if (Session["loginid"]!=null) { adder = Session["loginid"].ToString(); }
        else { commons.MsgBox("您的会话已经过期！"); return; }

        string selectedFileno = System.Web.HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim()); //选中时获取的

        if (!checkEmptyGrid())
        {
            lblState.Visible = true;
            lblState.Text = "操作状态提示：您没有选中文件";
            return;
        }
        

         string indeedInsert = "insert into related (fileno,fname, rfileno,rfname,adder,cdate) values (@fileno,@fname,@rfileno,@rfname,@adder,@cdate)";
         string selectedFname = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + selectedFileno.Replace("'", "''") + "'", "fname");
         // This is a prefix that is completed for each id. A non-empty result means the pair
         // already exists and is skipped. Example: if related holds A→B and B and C are selected,
         // only A→C is inserted. The reverse pair B→A is not looked up.
         string existFileno = "select fileno from related where fileno='" + selectedFileno.Replace("'", "''") + "' and rfileno='";
         string tmpknow = "";

         // One connection serves every insert and is closed in finally. If it fails to open, the
         // handler reports this and returns before reading the list.
         SqlConnection con = LDBcon.getcon();
         try
         {
             con.Open();
         }
         catch
         {
             lblState.Visible = true;
             lblState.Text = "数据库连接错误，操作终止！";
             return;
         }
         // No transaction wraps the loop. An exception stops it and shows the error message, but
         // rows inserted before it stay.
         try
         {
             List<string> idList = ViewState["id"] as List<string>;

             foreach (string i in idList)
             {
                 if (i.Trim() != "")
                 {
                     tmpknow = existFileno;
                     tmpknow += i.Trim().Replace("'", "''") + "'";
                     if (LDBcon.comClassRetStr(tmpknow, "fileno") == "")  // 没有找到重复的
                     {
                         SqlCommand cmd = new SqlCommand(indeedInsert, con);
                         cmd.CommandType = CommandType.Text;
                         cmd.Parameters.AddWithValue("@fileno", selectedFileno);
                         cmd.Parameters.AddWithValue("@fname", selectedFname);
                         cmd.Parameters.AddWithValue("@rfileno", i.Trim());
                         cmd.Parameters.AddWithValue("@rfname", LDBcon.comClassRetStr("select fname from vtfile where fileno='" + i.Replace("'", "''") + "'", "fname"));
                         cmd.Parameters.AddWithValue("@adder", adder);
                         cmd.Parameters.AddWithValue("@cdate", DateTime.Now.Date.ToString());
                         cmd.ExecuteNonQuery();
                     }

                 }
             }

             lblState.Visible = true;
             lblState.Text = "操作状态提示：添加相关文件成功！";
         }
         catch
         {
             lblState.Visible = true;
             lblState.Text = "添加相关文件出错，操作停止！";
         }
         finally
         {
             con.Close();
         
         }


    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
       
            // Rebinding after the index change fires GridView1_DataBound, which restores this
            // page's ticks from ViewState.
            GridView1.PageIndex = e.NewPageIndex;
            grid1Bind();
        
    }
}
