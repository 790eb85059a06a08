/*
 * Shows the logged-in user's modification requests (fileApp rows with lenderState '修改') in
 * GridView1, and lets the user filter, page through and delete them. Page_Load binds the
 * unfiltered list once. Paging, filter changes and a successful delete all rebuild the query in
 * GridviewPageBind, which maps the dropdown code to a state condition and hands the SQL to
 * grid1Bind. GridView1_DataBound reads each row's state label and shows either download and update
 * links or the delete button. The delete command runs inside a SqlTransaction on its own
 * connection.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class myWorks_toUpdate : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)//Session超时，跳到登陆页面
        {
            Response.Redirect("../relogin.aspx");
        }

        if (!IsPostBack)
        {
            // Excludes '转他人' rows, the same set the 'qb' filter code selects later.
            string sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate ,approverid FROM fileApp WHERE  lenderId ='" + Session["loginid"].ToString().Trim() + "' and state !='转他人' and lenderState='修改' ORDER BY id DESC";
            grid1Bind(sqlstr);
        }
    }
    /// <summary>
    /// Takes a complete SQL string; each caller builds its own filter.
    /// </summary>
    protected void grid1Bind(string sqlstr)
    {
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        GridView1.DataBind();
    }
    protected string getFileid(Object fno)
    {
        return LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
    }
    /// <summary>
    /// Resolves the fileno to vtfile's id for commons._openDocpage, with no state check.
    /// </summary>
    protected string getUrl(object fno)
    {
        string id = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
        return commons._openDocpage(id);
    }


    /// <summary>
    /// 修改字段
    /// </summary>
    /// <param name="o">需要用到的参数 </param>
    /// <returns></returns>
    protected string Gettz(Object o)
    {
        string fno = Convert.ToString(o);
        // For example, fileno 'A01' gives opener.document.location='UpdateFile.aspx?fileno=A01'.
        string returnval = "opener.document.location='UpdateFile.aspx?fileno=" + fno.Trim() + "'";
        Response.Write("<script>alert('" + returnval + "')</script>");
        return returnval;
    }
    protected string getApproverName(Object logid)
    {
        return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + logid.ToString() + "'", "uname");
    }

    /// <summary>
    /// 从文件夹中删除记录
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        lbl_state.Text = "";
        if (Session["loginid"] == null)//Session超时，跳到登陆页面
        {
            // Returns silently without redirecting, so the grid keeps what it last showed.
            return;
        }
        string myid = Session["loginid"].ToString();
        ImageButton ib = sender as ImageButton;
        // Trimmed because it is compared with '同意' below.
        string state = LDBcon.comClassRetStr("select state from fileapp where id=" + ib.CommandName.Trim(), "state").Trim();
        string f_no = LDBcon.comClassRetStr("select fileno from fileapp where id=" + ib.CommandName.Trim(), "fileno");
        ///删除修改申请表fileapp中的相关申请
        SqlConnection conn = LDBcon.getcon();
        SqlCommand cmd = null;
        conn.Open();
        // Only the delete command is given this transaction; the lookups and the log write are
        // separate calls that do not receive it.
        SqlTransaction sqltrans = conn.BeginTransaction();
        try
        {
            // Only rows not in state '同意' are deleted; GridView1_DataBound shows the delete button
            // only on such rows.
            if (state != "同意")
            {
                cmd = new SqlCommand("delete from fileApp  where id=" + ib.CommandName.Trim(), conn, sqltrans);
                cmd.ExecuteNonQuery();
                string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + myid + "'", "uname");
                string ip = "";
                ip = Request.ServerVariables["REMOTE_ADDR"];
                BelveTia.insertvtLog(uname, "删除修改申请记录：文件编号： " + f_no, "我的申请操作", DateTime.Now, ip);
                string strs = "<script>window.parent['homeLeft'].location='appleft.aspx?a=0'</script>";
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", strs, false);
            }
            lbl_state.Text = "删除记录操作成功！";
            // Commit comes after logging and script registration, so an exception in either rolls
            // the delete back through the catch.
            sqltrans.Commit();
            GridviewPageBind();
        }
        catch
        {
            sqltrans.Rollback();
            lbl_state.Text = "删除记录操作失败！";
        }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// 分页事件处理函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The index is set first so the rebind shows the new page under the current filter.
        GridView1.PageIndex = e.NewPageIndex;
        GridviewPageBind();
    }

    private void GridviewPageBind()
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        string myid = Session["loginid"].ToString();
        string sqlstr = "";
        // Dropdown values are codes: 'pz' selects '同意', 'wc' '完成', 'qb' every state but '转他人', and
        // any unmatched value falls to '不同意'.
        if (DropDownList1.SelectedItem.Value == "dp")//待批
        {
            sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE lenderId ='" + myid + "' and  (state='待批') and lenderState='修改'  ORDER BY id DESC";
        }
        else if (DropDownList1.SelectedItem.Value == "pz")
        {
            sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE lenderId ='" + myid + "' and state='同意' and lenderState='修改' ORDER BY id DESC";
        }
        else if (DropDownList1.SelectedItem.Value == "wc")
        {
            sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE lenderId ='" + myid + "' and state='完成' and lenderState='修改' ORDER BY id DESC";
        }
        else if (DropDownList1.SelectedItem.Value == "qb")
        {
            sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE lenderId ='" + myid + "' and(  state !='转他人' and lenderState='修改') ORDER BY id DESC";
        }
        else
        {
            sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE lenderId ='" + myid + "' and state='不同意' and lenderState='修改' ORDER BY id DESC";
        }
        grid1Bind(sqlstr);
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        GridviewPageBind();
    }
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
          LinkButton lnb_download = null,lnb_checkleaderwords = null;
          LinkButton lnb_update = null;

          ImageButton lnb_delete = null;
          for (int i = 0; i < GridView1.Rows.Count; i++)
          {
              lnb_checkleaderwords = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
              // ValidationGroup carries a row value that is URL-encoded into the first argument of
              // ssx(...,1).
              lnb_checkleaderwords.OnClientClick = "ssx("+HttpUtility.UrlEncode(lnb_checkleaderwords.ValidationGroup.ToString().Trim())+",1)";

              Label lbl = GridView1.Rows[i].FindControl("Label2") as Label;
              // An agreed row gets download and update links, and any other row gets the delete
              // button, matching the delete handler's rule.
              if (lbl.Text.Trim() == "同意")
              {
                  // Cell 7 is disabled by position, so reordering the columns changes which cell
                  // is locked.
                  GridView1.Rows[i].Cells[7].Enabled = false;
                  lnb_download = (LinkButton)GridView1.Rows[i].FindControl("linkb_download");
                  lnb_download.Visible = true;
                  lnb_download.OnClientClick = "df("+lnb_download.ValidationGroup.ToString().Trim()+" )";
                  lnb_update = (LinkButton)GridView1.Rows[i].FindControl("linkb_update");
                  lnb_update.Visible = true;
                  // The update link calls sx with the row value held in its ValidationGroup.
                  lnb_update.OnClientClick = "sx(" + lnb_update.ValidationGroup.ToString().Trim() + ")";
              }
              else
              {
                  lnb_delete = (ImageButton)GridView1.Rows[i].FindControl("ImageButton2");
                  lnb_delete.Visible = true;
              }
          }
    }

    protected string GetNumzi(object o)
    {
        string s = Convert.ToString(o);
        // Longer than 8 characters keeps the first 8 plus '...': a 10-character text becomes 11
        // characters. Shorter text is returned unchanged, and null becomes an empty string.
        if (s.Length > 8)
        {
            s = Convert.ToString(o).Substring(0, 8) + "...";
        }
        return s;
    }
}
