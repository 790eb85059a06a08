/*
 * Lists the signed-in user's non-deleted messages flagged as to-do and lets the user select rows
 * and clear that flag. Selected message ids live in the view-state list "mid". The select-all and
 * per-row checkbox handlers keep that list current, and GridView1_DataBound re-applies it to the
 * row checkboxes after each bind. The action button turns the list into one update, clears it,
 * rebinds and reloads the left frame.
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

public partial class SystemManagement_toDo : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The session check sits inside the first-load branch, so postbacks reach their handlers
        // without it; gridvBind repeats the check itself.
        if (!Page.IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                Response.Redirect("../relogin.aspx");
            }
            List<string> mids = new List<string>();
            ViewState["mid"] = mids;
            gridvBind();
            // Counts the user's to-do messages once, on first load; this label is not refreshed
            // after Button6 removes items.
            lbl_db.Text = LDBcon.comClassRetStr("select count(*) as num from msg where  receiverId='" + Session["loginid"].ToString().Trim() + "' and del=0 and toDo=1", "num");

            if (Request["fresh"] != null)
            {
                // On request, reloads the left frame with a=2, unlike the a=0 used after the
                // action button.
                Response.Write("<script>window.parent['homeLeft'].location='myMailleft.aspx?a=2'</script>");
            }
        }
    }
    /// <summary>
    /// Maps the urgent flag to one of two fixed labels; null gives false.
    /// </summary>
    public string Getjj(object o)
    {
        string str = Convert.ToBoolean(o) ? "紧急" : "普通";
        return str;
    }
    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + Convert.ToString(o) + "'", "Uname");
    }
    /// <summary>
    /// Truncates the body to its first 30 characters for the preview; shorter text comes back
    /// whole, and null becomes empty.
    /// </summary>
    protected string GetContents20(object o)
    {
        string str = Convert.ToString(o);
        int leng = str.Length;
        if (leng > 30)
        {
            return str.Substring(0, 30);
        }
        else
        {

            return str.Substring(0, leng);
        }
    }
    /// <summary>
    /// Looks up the attachment name by its attId column, using the value bound from the row.
    /// </summary>
    protected string Getattname(object o)
    {
        return LDBcon.comClassRetStr("select attname from msgAttachs where attId=" + Convert.ToString(o), "attname");
    }
    /// <summary>
    /// Chooses between two icon file names from a boolean field.
    /// </summary>
    protected string Getimg(object o)
    {
        string str = Convert.ToBoolean(o) ? "yd.gif" : "wd.gif";
        return str;
    }
    protected string Getimg1(object o)
    {
        string str = Convert.ToBoolean(o) ? "db.gif" : "wb.gif";
        return str;
    }
    /// <summary>
    /// Ticks or unticks every row checkbox on the current page and syncs each row's id, carried in
    /// the ValidationGroup, into the selection list without duplicates.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        if (GridView1.Rows.Count != 0)
        {

            List<string> mids = ViewState["mid"] as List<string>;

            CheckBox cb = sender as CheckBox;
            if (cb.Checked)
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox cbb = GridView1.Rows[i].Cells[1].FindControl("CheckBox3") as CheckBox;

                    if (!mids.Contains(cbb.ValidationGroup))
                    {
                        mids.Add(cbb.ValidationGroup);
                    }

                    cbb.Checked = true;
                }
            }
            else
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox cbb = GridView1.Rows[i].Cells[1].FindControl("CheckBox3") as CheckBox;

                    if (mids.Contains(cbb.ValidationGroup))
                    {
                        mids.Remove(cbb.ValidationGroup);
                    }
                    cbb.Checked = false;
                }
            }
            ViewState["mid"] = mids;

        }

    }
    /// <summary>
    /// Adds or removes the clicked row's id so the list matches the checkbox.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox cb = sender as CheckBox;

        List<string> mids = ViewState["mid"] as List<string>;

        if (cb.Checked)
        {
            if (!mids.Contains(cb.ValidationGroup))
            {
                mids.Add(cb.ValidationGroup);
            }

        }
        else
        {
            if (mids.Contains(cb.ValidationGroup))
            {
                mids.Remove(cb.ValidationGroup);

            }
        }
        ViewState["mid"] = mids;

    }

    /// <summary>
    /// Re-ticks the boxes for ids already selected, reading each row's id from the Label1 control.
    /// The Count test requires the list to exist, which Page_Load sets up on first load.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> mids = ViewState["mid"] as List<string>;
        int a = GridView1.Rows.Count;

        if (mids.Count != 0 && a != 0)
        {
            for (int i = 0; i < a; i++)
            {
                Label lblid = GridView1.Rows[i].Cells[0].FindControl("Label1") as Label;
                if (mids.Contains(lblid.Text))//作判断用
                {

                    CheckBox cbb = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
                    cbb.Checked = true;
                }
            }
        }
    }


    protected void Button6_Click(object sender, EventArgs e)//取消待办
    {
        List<string> mids = ViewState["mid"] as List<string>;
        if (mids.Count != 0)
        {
            string a;
            a = "";
            for (int i = 0; i < mids.Count; i++)
            {
                a = a + mids[i] + ",";
            }
            LDBcon.executeQry(string.Format("update msg set toDo=0 where id in(" + a.Substring(0, a.Length - 1) + ")"));
        }
        ViewState["mid"] = new List<string>();
        gridvBind();
        string Script = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, GetType(), " ", Script, false);

    }
    /// <summary>
    /// Binds the user's non-deleted to-do messages, newest first, with a fixed column list. Without
    /// a try block, a query or bind failure propagates to the page.
    /// </summary>
    protected void gridvBind()
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string uid = Session["loginid"].ToString();
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        string strQry1 = "SELECT id,receiverId, senderId,topic,contents, cdate,urgent,reads,toDo  FROM msg WHERE (receiverId = '" + uid + "' and del=0 and toDo=1) order by cdate desc";
        SqlDataAdapter sqldap = new SqlDataAdapter();
        sqldap.SelectCommand = new SqlCommand(strQry1, conn);
        DataSet ds = new DataSet();
        sqldap.Fill(ds, "t1");
        GridView1.DataSource = ds.Tables["t1"];
        GridView1.DataBind();
        conn.Close();

    }
    /// <summary>
    /// The page index is set first so the rebind shows the requested page; the query is the same as
    /// gridvBind's.
    /// </summary>
    protected void GridView1_PageIndexChanging1(object sender, GridViewPageEventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string uid = Session["loginid"].ToString();
        GridView1.PageIndex = e.NewPageIndex;
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        string strQry1 = "SELECT id,receiverId, senderId,topic,contents, cdate,urgent,reads,toDo  FROM msg WHERE (receiverId = '" + uid + "' and del=0 and toDo=1) order by cdate desc";
        SqlDataAdapter sqldap = new SqlDataAdapter();
        sqldap.SelectCommand = new SqlCommand(strQry1, conn);
        DataSet ds = new DataSet();
        sqldap.Fill(ds, "t1");
        GridView1.DataSource = ds.Tables["t1"];
        GridView1.DataBind();
        conn.Close();
    }
}
