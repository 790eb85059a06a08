using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class SystemManagement_dustbin : System.Web.UI.Page
{
    /// <summary>
    /// Only the first GET does setup. Response.Redirect ends the response when no one is signed in,
    /// so the lines after it run only with a session login id.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                Response.Redirect("../relogin.aspx");
            }
            string loginId = Session["loginID"].ToString();
            // Label1 gets the Uid of the vtUser row matching the login id. lbl_lj below gets the
            // count of that user's del=1 messages. Both are set only on first load; the shown
            // postback handlers do not recompute them.
            Label1.Text = LDBcon.comClassRetStr("select Uid from vtUser where loginId='" + loginId + "'", "Uid");
            List<string> mid = new List<string>();
            // Created before any postback because the handlers cast ViewState["mid"] and use it
            // without a null check.
            this.ViewState["mid"] = mid;
            gridvBind();
            lbl_lj.Text = LDBcon.comClassRetStr("select count(*) as num from msg where  receiverId='" + loginId + "' and del=1","num");
            // When a fresh parameter is present, the left frame is also reloaded, with a=3.
            if (Request["fresh"] != null)
            {
                Response.Write("<script>window.parent['homeLeft'].location='myMailleft.aspx?a=3'</script>");
            }
        }
    }
    protected string getConnectionString()
    {
        return LDBcon.getSqlConstr();
    }
    /// <summary>
    /// Picks one of two fixed labels from the row's urgent flag. Convert.ToBoolean turns null into
    /// false, so a null flag gives the second label.
    /// </summary>
    protected string Getjj(object o)
    {
        string rtn = Convert.ToBoolean(o) ? "紧急" : "普通";
        return rtn;
    }
    /// <summary>
    /// Resolves a login id to the user's Uname from vtUser. The id is placed inside quotes in the
    /// query.
    /// </summary>
    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginid='"+Convert.ToString(o)+"'", "Uname");
    }

    /// <summary>
    /// The attachment id goes into the query without quotes, so it is expected to be numeric.
    /// </summary>
    protected string Getattname(object o)
    {
        return LDBcon.comClassRetStr("select attname from msgAttachs where attId=" + Convert.ToString(o), "attname");
    }
    /// <summary>
    /// Returns yd.gif for a true flag and wd.gif for false or null. Getimg1 does the same with
    /// db.gif and wb.gif.
    /// </summary>
    protected string Getimg(object o)
    {
        string rtn = Convert.ToBoolean(o) ? "yd.gif" : "wd.gif";
        return rtn;
    }
    protected string Getimg1(object o)
    {
        string rtn = Convert.ToBoolean(o) ? "db.gif" : "wb.gif";
        return rtn;
    }
    /// <summary>
    /// Select-all for the current page only. Each row's CheckBox3 carries its message id in
    /// ValidationGroup, and that id is added to or removed from the list. Ids checked on other
    /// pages stay selected.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        if (GridView1.Rows.Count != 0)
        {
            List<string> mids = this.ViewState["mid"] as List<string>;
            CheckBox box = sender as CheckBox;
            if (box.Checked)
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox cb = GridView1.Rows[i].Cells[1].FindControl("CheckBox3") as CheckBox;

                    if (!mids.Contains(cb.ValidationGroup))
                    {
                        mids.Add(cb.ValidationGroup);
                    }
                    cb.Checked = true;
                }
            }
            else
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox cb = GridView1.Rows[i].Cells[1].FindControl("CheckBox3") as CheckBox;
                    if (mids.Contains(cb.ValidationGroup))
                    {
                        mids.Remove(cb.ValidationGroup);
                    }
                    cb.Checked = false;
                }
            }
            // Written back so the change is kept for the next postback.
            this.ViewState["mid"] = mids;
        }
    }
    /// <summary>
    /// Toggles one row's message id in the selection. The Contains checks keep the list free of
    /// duplicates.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox box = sender as CheckBox;
        List<string> mids = this.ViewState["mid"] as List<string>;
        if (box.Checked)
        {
            if (!mids.Contains(box.ValidationGroup))
            {
                mids.Add(box.ValidationGroup);
            }
        }
        else
        {
            if (mids.Contains(box.ValidationGroup))
            {
                mids.Remove(box.ValidationGroup);
            }
        }
        this.ViewState["mid"] = mids;
    }
    /// <summary>
    /// Permanently deletes each selected message in one transaction. Any failure rolls back every
    /// delete done so far, and the error is not reported to the page. An empty selection does
    /// nothing, not even a rebind.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        List<string> mids = this.ViewState["mid"] as List<string>;
        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlTransaction tran = con.BeginTransaction();
        SqlCommand cmd = null;
        if (mids.Count != 0)
        {
            try
            {
                for (int i = 0; i < mids.Count; i++)
                {
                    // The attachment id is read before the message row is deleted, since it cannot
                    // be looked up from that row afterwards.
                    string attId = LDBcon.comClassRetStr("select attid from msg where id=" + mids[i], "attid");
                    cmd = new SqlCommand("delete from msg where id =@id", con, tran);
                    cmd.Parameters.AddWithValue("@id", mids[i]);
                    cmd.ExecuteNonQuery();
                    cmd = new SqlCommand("select count(*) from msg where attId=@id", con, tran);
                    cmd.Parameters.AddWithValue("@id", attId);
                    // The attachment row is removed only when the message had one and no remaining
                    // message refers to it. For example, two messages sharing attachment 7 keep it
                    // until the second one is deleted.
                    if (attId != "" && Convert.ToString(cmd.ExecuteScalar()) == "0")
                    {
                        cmd = new SqlCommand("delete from msgAttachs where id =@id", con, tran);
                        cmd.Parameters.AddWithValue("@id", attId);
                        cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
            }
            finally
            {
                con.Close();
            }
            // The reset and rebind also happen after a rollback, so rows that were not deleted
            // reappear unchecked.
            this.ViewState["mid"] = new List<string>();
            gridvBind();
            string msg = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", msg, false);
        }
    }
    private void executeForIds(string qry, List<string> ids)
    {
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = new SqlCommand();
        cmd.Connection = con;
        string names = "";
        for (int i = 0; i < ids.Count; i++)
        {
            names = names + "@id" + i + ",";
            cmd.Parameters.AddWithValue("@id" + i, ids[i]);
        }
        cmd.CommandText = string.Format(qry, names.Substring(0, names.Length - 1));
        con.Open();
        try
        {
            cmd.ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
    }
    /// <summary>
    /// Restores the selected messages by setting del=0. Because the grid shows only del=1 rows,
    /// they drop out of this list.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        List<string> mids = this.ViewState["mid"] as List<string>;
        if (mids.Count != 0)
        {
            executeForIds("update msg set del=0 where id in({0})", mids);
        }
        this.ViewState["mid"] = new List<string>();
        gridvBind();
        string msg = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", msg, false);
    }
    /// <summary>
    /// Runs after every bind, including page changes. It re-checks rows whose id, read from Label1
    /// in the first cell, is still in the selection.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> mids = this.ViewState["mid"] as List<string>;
        int count = GridView1.Rows.Count;
        if (mids.Count != 0 && count != 0)
        {
            for (int i = 0; i < count; i++)
            {
                Label l = GridView1.Rows[i].Cells[0].FindControl("Label1") as Label;
                if (mids.Contains(l.Text))
                {
                    CheckBox cb = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
                    cb.Checked = true;
                }
            }
        }
    }
    /// <summary>
    /// Both buttons redirect to writeMail.aspx with Label2's text: as sid here, and as zid in
    /// Button2_Click.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {
        Response.Redirect("writeMail.aspx?sid=" + this.Label2.Text);
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Redirect("writeMail.aspx?zid=" + this.Label2.Text);
    }
    protected void Button6_Click(object sender, EventArgs e)
    {
        List<string> mids = this.ViewState["mid"] as List<string>;
        if (mids.Count != 0)
        {
            executeForIds("update msg set toDo=1 where id in({0})", mids);
        }
        this.ViewState["mid"] = new List<string>();
        gridvBind();
        string msg = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", msg, false);
    }
    /// <summary>
    /// The new page index must be set before rebinding so that gridvBind loads that page.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        gridvBind();
    }

    /// <summary>
    /// Rebuilds the query from the session login id on every call, newest first. With no session
    /// value the query looks for an empty receiverId.
    /// </summary>
    protected void gridvBind()
    {
        string loginId = "";
        if (Session["loginid"] != null)
        {
            loginId = Session["loginid"].ToString();
        }
        string qry = "SELECT id,receiverId, senderId,topic, cdate,urgent,reads,toDo  FROM msg WHERE (receiverId = '" + loginId + "' and del=1) order by cdate desc";
        SqlDataSource1.SelectCommand = qry;
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        GridView1.DataSource = SqlDataSource1;
        GridView1.DataBind();
    }
}
