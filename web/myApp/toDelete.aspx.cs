/*
 * Lists the session user's destruction applications from fileApp and lets the user drop an
 * application or confirm the destruction. Page_Load fills the status filter and binds every
 * destruction row not handed to someone else. After that, GridviewPageBind rebuilds the query from
 * the filter's selected value, and paging, a filter change and both button handlers call it.
 * Dropping deletes the application row unless it is already agreed; confirming marks the vtfile
 * row destroyed and the application complete in one serializable transaction. GridView1_DataBound
 * enables or hides row controls according to the state shown in each row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class myWorks_toDelete : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        string sLoginid = "";
        if (Session["LoginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        else
        {
            sLoginid = Session["LoginID"].ToString().Trim();
        }

        if (!IsPostBack)
        {
            List<string> fileIdlst = new List<string>();
            ViewState["mid"] = fileIdlst;

            // The filter codes are qb all, pz agreed, wpz not agreed, dp pending and wc complete;
            // GridviewPageBind maps each code to a state condition.
            DropDownList1.Items.Add(new ListItem("全部", "qb"));
            DropDownList1.Items.Add(new ListItem("同意", "pz"));
            DropDownList1.Items.Add(new ListItem("不同意", "wpz"));
            DropDownList1.Items.Add(new ListItem("待批", "dp"));
            DropDownList1.Items.Add(new ListItem("完成", "wc"));
            // This first query matches the qb branch of GridviewPageBind, so the initial list
            // agrees with the default first item.
            string sqlstr = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE lenderId ='" + sLoginid.Replace("'", "''") + "' and lenderState='销毁' and state!='转他人' ORDER BY id DESC";
            grid1Bind(sqlstr);
        }
    }

    protected void grid1Bind(string sqlstr) //绑定GridView1
    {

        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        GridView1.DataBind();
    }

    /// <summary>
    /// Returns the vtfile id for a file number, not the number itself.
    /// </summary>
    protected string getFileid(object fno) //获取文件编号
    {
        string sqlcmd = "select id from vtfile where fileno='" + fno.ToString().Trim().Replace("'", "''") + "'";
        return LDBcon.comClassRetStr(sqlcmd, "id");

    }

    /// <summary>
    /// Drops one application; the clicked button's CommandName holds the fileApp id.
    /// </summary>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        lbl_state.Text = "";

        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        string loginid = Session["loginid"].ToString();

        ImageButton imgbut = sender as ImageButton;
        string idSql = imgbut.CommandName.Trim().Replace("'", "''");
        // The state is read through a separate lookup before the transaction starts.
        string app_state = LDBcon.comClassRetStr("select state from fileapp where id='" + idSql + "'", "state");
        string fno = LDBcon.comClassRetStr("select fileno from fileapp where id='" + idSql + "'", "fileno");
        SqlConnection myCon = LDBcon.getcon();
        SqlCommand myCmd = null;
        SqlTransaction myTrans = null;

        try
        {
            myCon.Open();
            myTrans = myCon.BeginTransaction();
            // A row that is already agreed is kept, yet the handler still commits and shows the
            // success text.
            if (app_state != "同意")//如果已同意销毁的记录，即使删除了 记录不变中
            {
                myCmd = new SqlCommand("delete from fileApp  where id=@id", myCon, myTrans);
                // The parameter takes the trimmed CommandName directly, without quote doubling.
                myCmd.Parameters.AddWithValue("@id", imgbut.CommandName.Trim());
                myCmd.ExecuteNonQuery();

                string username = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");


                string fip = "";
                fip = Request.ServerVariables["REMOTE_ADDR"];
                // The log entry stores the user's display name, the record id and the client
                // address.
                BelveTia.insertvtLog(username, "删除销毁申请记录，记录id号： " + imgbut.CommandName, "销毁申请操作", DateTime.Now, fip);
                
            }
            lbl_state.Text = "删除记录操作成功！";
            myTrans.Commit();

            // Reloads the frame named homeLeft after the commit.
            string tempJS = "<script>window.parent['homeLeft'].location='appleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", tempJS, false);
        }


        catch
        {
            myTrans.Rollback();
            lbl_state.Text = "删除记录操作失败！";
        }
        finally
        {
            myCon.Close();
        }
        // Rebinding here keeps the currently selected filter applied.
        GridviewPageBind();


    }

    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        GridviewPageBind();
    }

    /// <summary>
    /// Any value other than dp, pz, wc and qb, including wpz, falls to the last branch. Only qb
    /// excludes the transferred state; each of the other branches matches a single state.
    /// </summary>
    private void GridviewPageBind()
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginid"].ToString().Replace("'", "''");
        string sqlcmd = "";
        if (DropDownList1.SelectedItem.Value == "dp")
        {
            sqlcmd = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE   lenderId ='" + loginid + "' and (state='待批') and lenderState='销毁'  ORDER BY id DESC";
        }
        else if (DropDownList1.SelectedItem.Value == "pz")
        {
            sqlcmd = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE  lenderId ='" + loginid + "' and state='同意' and lenderState='销毁' ORDER BY id DESC";
        }
        else if (DropDownList1.SelectedItem.Value == "wc")
        {
            sqlcmd = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE   lenderId ='" + loginid + "' and state='完成' and lenderState='销毁' ORDER BY id DESC";
        }
        else if (DropDownList1.SelectedItem.Value == "qb")
        {
            sqlcmd = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE  lenderId ='" + loginid + "' and (state !='转他人' and lenderState='销毁') ORDER BY id DESC";
        }
        else//wpz
        {
            sqlcmd = "SELECT id, fileno, fname,state,leaderReason,adate,approverid FROM fileApp WHERE   lenderId ='" + loginid + "' and state='不同意' and lenderState='销毁' ORDER BY id DESC";
        }


        grid1Bind(sqlcmd);
    }

    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        GridviewPageBind();
    }

    protected void GridView1_DataBound(object sender, EventArgs e)//禁用“同意”中的“放弃”按钮,禁用“完成”中的所有按钮
    {
        ImageButton imgbut = null;
        LinkButton linkB = null;


        int v = GridView1.Rows.Count;
        for (int rn = 0; rn < v; rn++)
        {
            linkB = (LinkButton)GridView1.Rows[rn].FindControl("linkb_checkleaderwords");
            // The link calls ssx with the row's URL-encoded ValidationGroup value and 2.
            linkB.OnClientClick = "ssx(" + HttpUtility.UrlEncode(linkB.ValidationGroup.ToString().Trim()) + ",2)";

            // The state in Label2 drives the row. Agreed enables cell 0 and disables cell 7.
            // Complete disables both. Any other state shows cell 7, hides LinkButton2 there and
            // shows ImageButton2.
            Label l = (Label)GridView1.Rows[rn].FindControl("Label2") as Label;
            if (l.Text.Trim() == "同意")
            {
                GridView1.Rows[rn].Cells[0].Enabled = true;
                GridView1.Rows[rn].Cells[7].Enabled = false;
            }
            else if (l.Text.Trim() == "完成")
            {
                GridView1.Rows[rn].Cells[0].Enabled = false;
                GridView1.Rows[rn].Cells[7].Enabled = false;
            }
            else
            {
                GridView1.Rows[rn].Cells[7].Visible = true;

                LinkButton lk = (LinkButton)GridView1.Rows[rn].Cells[7].FindControl("LinkButton2");
                lk.Visible = false;
                imgbut = (ImageButton)GridView1.Rows[rn].FindControl("ImageButton2");
                imgbut.Visible = true;
            }
        }
    }



    /// <summary>
    /// Cuts text longer than 8 characters: "ABCDEFGHIJ" becomes "ABCDEFGH...", while text of
    /// exactly 8 characters is returned unchanged.
    /// </summary>
    protected string GetNumzi(object o)
    {
        string unameStr = Convert.ToString(o);
        if (unameStr.Length > 8)
        {
            unameStr = Convert.ToString(o).Substring(0, 8) + "...";
        }
        return unameStr;
    }

    /// <summary>
    /// Maps the approver loginid to the uname stored in vtUser.
    /// </summary>
    protected string GetDelEAer(object approverid)//获取批准人真实姓名
    {
        return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + approverid.ToString().Trim().Replace("'", "''") + "'", "uname");
    }

    /// <summary>
    /// Confirms destruction; CommandName holds the fileApp id, and the file number is looked up
    /// from it.
    /// </summary>
    protected void LinkButton2_Click(object sender, EventArgs e) //确定销毁按钮
    {
        LinkButton linkB = sender as LinkButton;
        string id = linkB.CommandName.Trim();
        string fno = LDBcon.comClassRetStr("select fileno from fileapp where id='" + id.Replace("'", "''") + "'", "fileno");

        SqlConnection myCon = LDBcon.getcon();
        SqlCommand myCmd = null;
        SqlTransaction myTrans = null;
        try
        {
            myCon.Open();
            // Serializable isolation runs the two updates against a consistent, locked view of the
            // rows they touch.
            myTrans = myCon.BeginTransaction(IsolationLevel.Serializable);
            myCmd = new SqlCommand("update vtfile set fileState='已销毁文件',del=1, delDate=@delDate  where fileno=@fno", myCon, myTrans);
            // The date is passed as DateTime.Now.ToString(), so its text format follows the server
            // culture.
            myCmd.Parameters.AddWithValue("@delDate", DateTime.Now.ToString());
            // The null-coalescing gives the parameter a non-null value.
            myCmd.Parameters.AddWithValue("@fno", fno ?? "");
            myCmd.ExecuteNonQuery();

            // Setting the application to complete makes GridView1_DataBound disable both of its
            // cells on the next bind.
            myCmd = new SqlCommand("update fileapp set state='完成' where id=@id", myCon, myTrans);
            myCmd.Parameters.AddWithValue("@id", id);
            myCmd.ExecuteNonQuery();

            myTrans.Commit();
            string tempJS = "<script>window.parent['homeLeft'].location='appleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", tempJS, false);
            // The two scripts use different keys, " " and "ok", so both are registered; a repeated
            // key with the same type would register only once.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "ok", "<script>alert('销毁操作成功!')</script>", false);

        }
        catch
        {
            // Any failure undoes both updates and shows an error alert instead.
            myTrans.Rollback();
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('销毁操作出错!')</script>", false);
        }
        finally
        {
            myCon.Close();
        }
        // Rebinds with the current filter so the changed state shows at once.
        GridviewPageBind();
    }
}
