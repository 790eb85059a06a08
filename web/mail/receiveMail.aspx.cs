/*
 * Shows the signed-in user's received messages that are not flagged deleted, in a grid filtered by
 * read state. The user can select rows and then mark them read, unread or to-do, flag them
 * deleted, or erase them. The checkbox handlers keep the selected message ids in the view-state
 * list "mid", which survives postbacks and grid paging, and GridView1_DataBound re-ticks the boxes
 * from that list after each bind. Each action button turns the list into one id list for its
 * query, clears the list, rebinds through gridvBind and registers a script that reloads the left
 * frame.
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
using System.Net.Mail;
public partial class SystemManagement_receiveMail : System.Web.UI.Page
{
    protected int pageSize = 30;
    protected void Page_Load(object sender, EventArgs e)
    {

        // A request without a login id in session is sent to the relogin page before anything else
        // runs.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        if (!Page.IsPostBack)
        {
            string uid = Session["loginid"].ToString();
            commons.sessionTimeout(Session["loginid"]);

            uid = Convert.ToString(Session["LoginId"]);
            // The total and unread counts are computed only on first load, so later actions on
            // this page leave both labels unchanged until a full reload.
            Label1.Text = LDBcon.GetIdentity("select count(*) from msg where receiverId='" + uid + "' and del=0");
            Label2.Text = LDBcon.GetIdentity(string.Format("select count(*) from msg where receiverId='{0}' and reads=0 and del=0", uid));

            List<string> mids = new List<string>();
            // The selection list must exist before the first bind, because the checkbox and button
            // handlers cast it back from view state and use it without a null check.
            ViewState["mid"] = mids;
            gridvBind();
            // When the request carries a fresh parameter, the left frame is also reloaded, with
            // the same script the action buttons register.
            if (Request["fresh"] != null)
            {
                Response.Write("<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>");
            }
        }
    }
    /// <summary>
    /// Maps the message's urgent flag to one of two fixed labels for display; Convert.ToBoolean
    /// turns null into false.
    /// </summary>
    protected string Getjj(object o)
    {
        string str = Convert.ToBoolean(o) ? "紧急" : "普通";
        return str;
    }

    /// <summary>
    /// Looks up the display name for a sender login id, running one query for each grid row that
    /// binds it.
    /// </summary>
    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + Convert.ToString(o) + "'", "Uname");
    }

    /// <summary>
    /// Returns at most the first 30 characters of the body for the grid preview. For example, a
    /// 45-character body yields characters 0 to 29, and a null or DBNull value becomes an empty
    /// string.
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
    /// Fetches the attachment name by matching the msgAttachs id column against the value bound
    /// from the row.
    /// </summary>
    protected string Getattname(object o)
    {
        return LDBcon.comClassRetStr("select attname from msgAttachs where id=" + Convert.ToString(o), "attname");
    }
    /// <summary>
    /// Picks one of two icon file names from a boolean field, with null counting as false.
    /// </summary>
    protected string Getimg(object o)
    {
        string str = Convert.ToBoolean(o) ? "yd.gif" : "wd.gif";
        return str;
    }
    /// <summary>
    /// Makes the same two-way image choice as Getimg, with a different pair of files.
    /// </summary>
    protected string Getimg1(object o)
    {
        string str = Convert.ToBoolean(o) ? "db.gif" : "wb.gif";
        return str;
    }

    /// <summary>
    /// Select-all handler: it ticks or unticks every row checkbox on the current grid page and adds
    /// or removes each row's id, which is carried in the checkbox ValidationGroup. Rows on other
    /// pages keep their selection state.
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

                    // The Contains check keeps the list free of duplicates, so no id is written
                    // twice into the IN clause.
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
    /// Per-row handler: the row's message id travels in the checkbox ValidationGroup, and the list
    /// gains or loses that id to match the new checked state.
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
    /// Flags the selected messages as deleted rather than erasing them, so they drop out of this
    /// grid's query but stay in the table.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        List<string> mids = ViewState["mid"] as List<string>;
        // With nothing selected no update runs, but the grid is still rebound and the left frame
        // still reloaded.
        if (mids.Count != 0)
        {
            string a;
            a = "";
            // Joins the ids with a comma after each one, then cuts off the last comma: ids 12 and
            // 40 give "12,40," and then "12,40" for the IN clause.
            for (int i = 0; i < mids.Count; i++)
            {
                a = a + mids[i] + ",";
            }
            LDBcon.executeQry(string.Format("update msg set del=1 where id in(" + a.Substring(0, a.Length - 1) + ")"));

        }
        // The selection is cleared after every action, so ids from this action cannot carry over
        // into the next button press.
        ViewState["mid"] = new List<string>();
        gridvBind();
        string Script = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        // Makes the parent window reload its left frame after the postback, so that pane reflects
        // the change.
        ScriptManager.RegisterClientScriptBlock(this, GetType(), " ", Script, false);

    }
    protected void Button3_Click(object sender, EventArgs e)//设为已读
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
            LDBcon.executeQry(string.Format("update msg set reads=1 where id in(" + a.Substring(0, a.Length - 1) + ")"));
        }
        ViewState["mid"] = new List<string>();
        gridvBind();
        string Script = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, GetType(), " ", Script, false);


    }
    /// <summary>
    /// Erases the selected messages outright. It removes an attachment row only once no message
    /// points to it any more, then writes a log entry with the user's name and client address.
    /// </summary>
    protected void Button6_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string uid = Session["loginid"].ToString();
        List<string> mids = ViewState["mid"] as List<string>;
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        SqlCommand objSqlCommand = null;
        // Any exception ends the loop silently. Deletes that already ran stay done, because no
        // transaction wraps them, and finally still closes the connection.
        try
        {
            for (int i = 0; i < mids.Count; i++)
            {

                // The attachment id must be read before the delete, since afterwards the message
                // row no longer exists.
                string attid = LDBcon.comClassRetStr("select attid from msg where id=" + mids[i], "attid");

                objSqlCommand = new SqlCommand("delete from msg where id =" + mids[i], conn);
                objSqlCommand.ExecuteNonQuery();

                // The count runs after this message is deleted, so a result of "0" means no other
                // message still references the attachment, and only then is its row removed.
                if (attid != "" && LDBcon.GetIdentity("select count(*) from msg where attId=" + attid) == "0")
                {
                    objSqlCommand = new SqlCommand("delete from msgAttachs where id =" + attid, conn);
                    objSqlCommand.ExecuteNonQuery();
                }

            }
            // The log entry is written even when the selection is empty, because the loop then
            // simply runs zero times.
            string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + uid + "'", "uname");
            string ip = "";
            ip = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(uname, "删除个人短消息", "短消息管理操作", System.DateTime.Now, ip);
        }
        catch { }
        finally
        {
            conn.Close();
        }

        ViewState["mid"] = new List<string>();
        gridvBind();
        string Script = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, GetType(), " ", Script, false);


    }

    /// <summary>
    /// Runs after every bind and re-ticks the checkbox of each row whose id label is in the
    /// selection list, so choices stay visible when the user pages away and back.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> mids = ViewState["mid"] as List<string>;
        int a = GridView1.Rows.Count;

        if (mids != null && a != 0)
        {
            
            for (int i = 0; i < a; i++)
            {
                Label lblid = GridView1.Rows[i].Cells[0].FindControl("lblid") as Label;
                if (mids.Contains(lblid.Text))//作判断用
                {

                    CheckBox cbb = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
                    cbb.Checked = true;
                }
            }
        }
    }
    /// <summary>
    /// Changing the read-state filter rebinds the grid with the new value and leaves the selection
    /// list as it is.
    /// </summary>
    protected void DropDownList1_TextChanged(object sender, EventArgs e)
    {
        gridvBind();
    }
    protected void Button7_Click(object sender, EventArgs e)//设为待办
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
            LDBcon.executeQry(string.Format("update msg set toDo=1 where id in(" + a.Substring(0, a.Length - 1) + ")"));
        }
        ViewState["mid"] = new List<string>();
        gridvBind();
        string Script = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, GetType(), " ", Script, false);


    }
    protected void Button8_Click(object sender, EventArgs e)//设为未读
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
            LDBcon.executeQry(string.Format("update msg set reads=0 where id in(" + a.Substring(0, a.Length - 1) + ")"));
        }
        ViewState["mid"] = new List<string>();
        gridvBind();
        string Script = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, GetType(), " ", Script, false);
    }
    /// <summary>
    /// Loads the user's non-deleted messages whose reads column equals the dropdown's selected
    /// value, newest first, and binds them; the grid's own paging splits the result. Any query or
    /// bind error is swallowed, and the connection is still closed.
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
        try
        {
            string strQry1 = "SELECT *  FROM msg WHERE (receiverId = '" + uid + "' and del=0 and reads=" + DropDownList1.SelectedValue + " ) order by cdate desc";
            SqlDataAdapter sqldap = new SqlDataAdapter();
            sqldap.SelectCommand = new SqlCommand(strQry1, conn);
            DataSet ds = new DataSet();
            sqldap.Fill(ds, "t1");
            GridView1.DataSource = ds.Tables["t1"];
            GridView1.DataBind();
        }
        catch { }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// The new page index must be set before rebinding, because DataBind uses PageIndex to choose
    /// which rows to show; the query repeats gridvBind's.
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
        try
        {
            string strQry1 = "SELECT *  FROM msg WHERE (receiverId = '" + uid + "' and del=0 and reads=" + DropDownList1.SelectedValue + ") order by cdate desc";
            SqlDataAdapter sqldap = new SqlDataAdapter();
            sqldap.SelectCommand = new SqlCommand(strQry1, conn);
            DataSet ds = new DataSet();
            sqldap.Fill(ds, "t1");
            GridView1.DataSource = ds.Tables["t1"];
            GridView1.DataBind();
        }
        catch { }
        finally
        {
            conn.Close();
        }
    }
}
