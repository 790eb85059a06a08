/*
 * Lets a logged-in user send their own pending files to chosen receivers in two steps. Files are
 * ticked in GridView1. Their ids are kept across postbacks in the ViewState list "mid" and listed
 * in GridView2. Receivers are gathered into GridView11, either from a send group or from the
 * active-user list in GridView22. Button1_Click1 writes one sentFile row per file per receiver and
 * marks each file archived, all in one transaction; only after the commit does it notify each
 * receiver. Most handlers cast ViewState["mid"] without a null check, so Page_Load must create it
 * on the first request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.SqlClient;

public partial class myWorks_MeToSend : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Unauthenticated requests go to the relogin page; Response.Redirect with one argument
        // also ends the response, so nothing below runs for them.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }

        // The empty id list is created only once per page instance; later postbacks get it back
        // from ViewState.
        if (!IsPostBack)
        {
            List<string> L = new List<string>();
            ViewState["mid"] = L;

            // Fills the receiver-group dropdown with the distinct group names stored under the
            // '文件发送组别' entry of dataDetails.
            LDBconTow.dropdownlistBind2(drop_receiver_group, "nameValue", "", "select distinct nameValue from dataDetails where dataname='文件发送组别' ", 1);
            grid1Bind();

        }
    }
    /// <summary>
    /// Binds GridView1 to the current user's files still in state '待发送文件', newest id first; it does
    /// nothing once the session has expired.
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] != null)
        {
            string sqlstr = " SELECT id, fileno, fname, sector, people, fileState, cdate, version"
                + " FROM vtFile WHERE ((fileState = '待发送文件') AND (sender = @sender)) ORDER BY id DESC";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            // Parameters are cleared before adding because this method runs again on paging and
            // after a send, and a second "sender" parameter would otherwise pile up.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectParameters.Add("sender", Session["loginID"].ToString());
            GridView1.DataBind();
        }
    }

    /// <summary>
    /// Looks up a file's id by its file number and turns it into a link with commons._openDocpage.
    /// </summary>
    protected string getUrl(Object fno)
    {
        string id = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
        return commons._openDocpage(id);
    }
    /// <summary>
    /// Maps a login id to the user's display name.
    /// </summary>
    protected string getUname(Object o)
    {
        return LDBcon.comClassRetStr("select uname from vtuser where loginid='" + o.ToString() + "'", "uname");
    }

    /// <summary>
    /// Loads every user with state=1 into GridView22, grouped by department, as the pool to pick
    /// receivers from.
    /// </summary>
    protected void grid4Bind()
    {
        SqlDataSource22.SelectCommand = "select Uid as id, Uname,dept from vtUser where state=1 order by dept";
        SqlDataSource22.ConnectionString = LDBcon.getSqlConstr();
        GridView22.DataBind();
    }
    

    /// <summary>
    /// Header "select all" for the current GridView1 page: it sets every row box to match, then
    /// adds or removes those rows' ids in the "mid" list. Ids ticked on other pages are kept.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        int count = GridView1.Rows.Count;
        CheckBox cbk = sender as CheckBox;
        for (int i = 0; i < count; i++)
        {
            CheckBox cbk2 = GridView1.Rows[i].Cells[0].FindControl("CheckBox2") as CheckBox;
            cbk2.Checked = cbk.Checked;
        }

        List<string> L = ViewState["mid"] as List<string>;

        if (cbk.Checked)
        {
            if (count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Label2 in the second cell holds the file id; Contains keeps the list free of
                    // duplicates.
                    Label lbl = GridView1.Rows[i].Cells[1].FindControl("Label2") as Label;
                    if (!(L.Contains(lbl.Text)))  L.Add(lbl.Text);
                }
                // Joins the ids with commas and drops the trailing one, e.g. ["12","7"] gives
                // "12,7," and then "12,7".
                string allid = "";
                foreach (string mid1 in L)
                {
                    allid = allid + mid1 + ",";
                }

                ViewState["mid"] = L;

                GridView2.DataSource = VtService.SelectByid(allid.Substring(0, allid.Length - 1));
                GridView2.DataBind();

            }
        }
        else
        {
            if (count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    Label lbl = GridView1.Rows[i].Cells[1].FindControl("Label2") as Label;
                    if (L.Contains(lbl.Text)) L.Remove(lbl.Text);
                }

                if (L.Count != 0)
                {
                    string allid = "";
                    foreach (string mid1 in L)
                    {
                        allid = allid + mid1 + ",";
                    }

                    ViewState["mid"] = L;

                    GridView2.DataSource = VtService.SelectByid(allid.Substring(0, allid.Length - 1));
                    GridView2.DataBind();
                }
                else
                {
                    GridView2.DataSource = null;
                    GridView2.DataBind();
                }

            }
        }

    }
    /// <summary>
    /// Per-row tick. The row's file id is carried in the checkbox's ValidationGroup. Adding an id
    /// already in the list does nothing, so GridView2 is not rebound in that case.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label7.Visible = false;

        List<string> L = ViewState["mid"] as List<string>;
        CheckBox cbk = sender as CheckBox;
        if (cbk.Checked)
        {
            if (!(L.Contains(cbk.ValidationGroup)))
            {
                L.Add(cbk.ValidationGroup);

                string allid = "";
                foreach (string mid1 in L)
                {
                    allid = allid + mid1 + ",";
                }

                ViewState["mid"] = L;

                GridView2.DataSource = VtService.SelectByid(allid.Substring(0, allid.Length - 1));
                GridView2.DataBind();
            }
        }
        else
        {
            if (L.Contains(cbk.ValidationGroup)) L.Remove(cbk.ValidationGroup);

            if (L.Count != 0)
            {
                string allid = "";
                foreach (string mid1 in L)
                {
                    allid = allid + mid1 + ",";
                }

                ViewState["mid"] = L;

                GridView2.DataSource = VtService.SelectByid(allid.Substring(0, allid.Length - 1));
                GridView2.DataBind();
            }
            else
            {
                GridView2.DataSource = null;
                GridView2.DataBind();

            }
        }

    }
    /// <summary>
    /// Sends the selected files. Nothing is written unless CheckBox3 is ticked. With a session,
    /// files in GridView2 and receivers in GridView11, each file produces one sentFile row per
    /// receiver row, whether or not that row's box is ticked.
    /// </summary>
    protected void Button1_Click1(object sender, EventArgs e)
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


        int i = 0;
        string endDate = "";
        bool flag = false;
        string u_LoginID = "";
        // The print and download permissions are stored as 1 or 0 on every sentFile row.
        int intChkPrint = chk_prints.Checked ? 1 : 0;
        int intChkDown = chk_downloads.Checked ? 1 : 0;


        // With an expiry chosen, the date plus hour, minute and second dropdowns must form a time
        // later than now.
        if (Checkbox1.Checked)
        {
            if (txtD1.Value.Trim() == "")
            {
                Label3.Text = "提示： 请选择有效到期时间";
                Label3.Visible = true;
                txtD1.Focus();

                return;

            }
            if (Convert.ToDateTime(txtD1.Value.Trim() + " " + dropd_h.Text + ":" + dropd_m.Text + ":" + dropd_s.Text) < System.DateTime.Now)
            {
                Label3.Text = "提示：到期时间选择有误，请重新选择！";
                Label3.Visible = true;
                return;
            }


        }

        // Built even when no expiry is set, but only read by the insert that stores eDate.
        endDate = txtD1.Value.Trim() + " " + dropd_h.Text + ":" + dropd_m.Text + ":" + dropd_s.Text;
        if (GridView2.Rows.Count == 0)
        {
            Label7.Visible = true;
            Label7.Text = "提示：请选择要发送的文件！";
            Panel1.Visible = false;
            return;
        }
        if (GridView11.Rows.Count == 0)
        {
            Label3.Text = "提示：请选取接收人";

            Label3.Visible = true;
            return;
        }

        // The whole send runs on one connection and transaction. For 2 files and 3 receivers it
        // executes 6 inserts and 2 updates, which are committed together or rolled back together.
        if (CheckBox3.Checked)
        {
            string fname = " ";
            List<string> L = ViewState["mid"] as List<string>;
            string sendername = LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + loginid + "'", "Uname");
            string fno1 = "";
            string fname1 = "";

            CheckBox cbk = new CheckBox();

            System.Data.SqlClient.SqlConnection con = LDBcon.getcon();
            System.Data.SqlClient.SqlCommand cmd = null;
            System.Data.SqlClient.SqlTransaction tran = null;
            try
            {
                con.Open();
                cmd = con.CreateCommand();
                tran = con.BeginTransaction();
                cmd.Transaction = tran;

                for (i = 0; i < L.Count; i++)//以文件为单位  遍历文件
                {
                    // Name and number are fetched per file through LDBcon, outside the transaction
                    // command.
                    fname1 = LDBcon.comClassRetStr("select fname from vtFile where id=" + L[i], "fname");
                    fno1 = LDBcon.comClassRetStr("select fileno from vtFile where id=" + L[i], "fileno");

                    // Collects the file names for the notice text, e.g. " a , b , " for files a
                    // and b.
                    fname = fname + fname1 + " , ";

                    for (int k = 0; k < GridView11.Rows.Count; k++)  //从接收组里 取人员
                    {
                        // Receiver uid is carried in the row checkbox's ValidationGroup and is
                        // turned into a login id for the receiver column.
                        cbk = GridView11.Rows[k].FindControl("chk_user") as CheckBox;

                        if (Checkbox1.Checked)
                        {
                            u_LoginID = LDBcon.comClassRetStr("select loginId from vtUser where Uid=" + cbk.ValidationGroup.ToString().Trim(), "loginId");

                            cmd.CommandText = "insert into sentFile("
                                + "fileno,fname,sender,senderName,senderword,receiver,cdate,reads,eDate,Prints, Downloads)"
                             + " values (@fileno,@fname,@sender,@senderName,@senderword,@receiver,@cdate,@reads,@eDate,@Prints,@Downloads)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@fileno", fno1 ?? "");
                            cmd.Parameters.AddWithValue("@fname", fname1 ?? "");
                            cmd.Parameters.AddWithValue("@sender", loginid);
                            cmd.Parameters.AddWithValue("@senderName", sendername ?? "");
                            cmd.Parameters.AddWithValue("@senderword", TextBox2.Text.Trim());
                            cmd.Parameters.AddWithValue("@receiver", u_LoginID ?? "");
                            cmd.Parameters.AddWithValue("@cdate", System.DateTime.Now);
                            cmd.Parameters.AddWithValue("@reads", "未读");
                            cmd.Parameters.AddWithValue("@eDate", Convert.ToDateTime(endDate));
                            cmd.Parameters.AddWithValue("@Prints", intChkPrint);
                            cmd.Parameters.AddWithValue("@Downloads", intChkDown);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {   //发送无期限

                            u_LoginID = LDBcon.comClassRetStr("select loginId from vtUser where Uid=" + cbk.ValidationGroup.ToString().Trim(), "loginId");

                            cmd.CommandText = "insert into sentFile("
                          + "fileno,fname,sender,senderName,senderword,receiver,cdate,reads,Prints, Downloads)"
                            + " values (@fileno,@fname,@sender,@senderName,@senderword,@receiver,@cdate,@reads,@Prints,@Downloads)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@fileno", fno1 ?? "");
                            cmd.Parameters.AddWithValue("@fname", fname1 ?? "");
                            cmd.Parameters.AddWithValue("@sender", loginid);
                            cmd.Parameters.AddWithValue("@senderName", sendername ?? "");
                            cmd.Parameters.AddWithValue("@senderword", TextBox2.Text.Trim());
                            cmd.Parameters.AddWithValue("@receiver", u_LoginID ?? "");
                            cmd.Parameters.AddWithValue("@cdate", System.DateTime.Now);
                            cmd.Parameters.AddWithValue("@reads", "未读");
                            cmd.Parameters.AddWithValue("@Prints", intChkPrint);
                            cmd.Parameters.AddWithValue("@Downloads", intChkDown);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // After all receivers of a file are inserted, the file leaves the pending list
                    // by being set to '已归档文件'.
                    cmd.Parameters.Clear();
                    cmd.CommandText = "update vtFile set fileState='已归档文件' where id=@id";
                    cmd.Parameters.AddWithValue("@id", L[i]);
                    cmd.ExecuteNonQuery();
                }

                tran.Commit();
                flag = true;
                Label7.Text = "提示：" + L.Count.ToString() + "份文件发送成功！";
                Label7.Visible = true;

            }
            catch
            {
                try { if (tran != null) tran.Rollback(); } catch { }
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('文件发送失败!')</script>", false);

            }
            finally
            {
                con.Close();
            }

            // Notices go out only after a successful commit. Each receiver row gets one system
            // message listing all sent file names, and also an email when CheckBox4 is ticked.
            if (flag)
            {

                //********消息通知       循环 消息通知******
                for (int j = 0; j < GridView11.Rows.Count; j++)
                {
                    cbk = GridView11.Rows[j].FindControl("chk_user") as CheckBox;

                    // Rows with an empty uid are skipped here, although the insert loop above does
                    // not skip them.
                    if (cbk.ValidationGroup.ToString().Trim() != "")
                    {
                        u_LoginID = LDBcon.comClassRetStr("select loginid from vtUser where uid=" + cbk.ValidationGroup.ToString().Trim(), "loginid");

                        email.sendSystemMsg(u_LoginID, loginid, "文件发送通知",
                         string.Format("文件:{0}已经发送给您,请尽快阅读.", fname), DateTime.Now, 1);
                        //发送邮件
                        if (CheckBox4.Checked)
                        {
                            email.dealEmail(string.Format("文件:{0}已经发送给您,请尽快阅读.", fname), u_LoginID, "文件发送通知", Server.MapPath(LDBcon.xmlPath));
                        }

                    }

                }
                //---**************消息提醒  完成***************

                L.Clear();
                ViewState["mid"] = L;
                GridView2.DataSource = null;
                GridView2.DataBind();
                txtyc.Text = "";
                TextBox2.Text = "";
                Panel1.Visible = false;

                panel_file.Visible = true;
                panel_receiver.Visible = false;
                Button2.Visible = false;
                Button3.Visible = true;

                grid1Bind();
                string js = "<script>window.parent['homeLeft'].location='left.aspx?a=0'</script>";
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", js, false);

                Button1.Enabled = false;
            }

        }



    }

    /// <summary>
    /// Ticking either checkbox hides the receiver and expiry hint in Label3.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        if (CheckBox3.Checked) Label3.Visible = false;
    }
    protected void CheckBox4_CheckedChanged(object sender, EventArgs e)
    {
        if (CheckBox4.Checked) Label3.Visible = false;
    }


    /// <summary>
    /// Opens the receiver panel only when at least one file is selected. It empties GridView11 and
    /// reloads the user pool in GridView22.
    /// </summary>
    protected void Button5_Click(object sender, EventArgs e)
    {
        List<string> L = ViewState["mid"] as List<string>;
        if (L.Count != 0)
        {
            GridView11.DataSource = null;
            GridView11.DataBind();
            grid4Bind(); //绑定 系统用户

            Panel1.Visible = true;
            Label7.Visible = false;
        }
        else
        {
            Label7.Text = "提示：请选择要发送的文件！";
            Label7.Visible = true;

            Panel1.Visible = false;
        }

    }
    /// <summary>
    /// Cancels the send: hides the panel, returns to step one, clears the selected ids and
    /// GridView2, and rebinds GridView1 so that no row stays ticked.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {

        Panel1.Visible = false;

        panel_file.Visible = true;
        lbl_topic.Text = "文件发送第一步：填写相关信息";
        panel_receiver.Visible = false;

        Button1.Enabled = false;
        Button2.Visible = false;
        Button3.Visible = true;

        Label3.Visible = false;

        List<string> L = ViewState["mid"] as List<string>;
        L.Clear();
        ViewState["mid"] = L;
        GridView2.DataSource = null;
        GridView2.DataBind();

        grid1Bind();
    }
    /// <summary>
    /// Re-ticks rows whose id is already in "mid" after each GridView1 bind, so selections survive
    /// paging.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> L = ViewState["mid"] as List<string>;
        int count = GridView1.Rows.Count;
        if ((L.Count != 0) && (count != 0))
        {
            for (int i = 0; i < count; i++)
            {
                Label lbl = GridView1.Rows[i].Cells[1].FindControl("Label2") as Label;
                if (L.Contains(lbl.Text))
                {
                    CheckBox cbk = GridView1.Rows[i].Cells[0].FindControl("CheckBox2") as CheckBox;
                    cbk.Checked = true;
                }
            }
        }

    }
    /// <summary>
    /// Paging needs an explicit rebind because the grid's data source is set in code.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
    /// <summary>
    /// Moves to step two. Button1 is enabled only here, and both cancel handlers disable it again.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        lbl_topic.Text = "文件发送第二步：选择接收人";

        Button1.Enabled = true;
        Button2.Visible = true;
        Button3.Visible = false;

        panel_file.Visible = false;
        panel_receiver.Visible = true;
    }
    /// <summary>
    /// Goes back to step one and leaves Button1 as it is.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        lbl_topic.Text = "文件发送第一步：填写相关信息";

        Button3.Visible = true;
        Button2.Visible = false;

        panel_file.Visible = true;
        panel_receiver.Visible = false;

    }


    /// <summary>
    /// Only works while chk_group is ticked and a non-empty group is selected. It replaces
    /// GridView11 with the active members of that send group.
    /// </summary>
    protected void drop_receiver_group_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!chk_group.Checked) { return; }

        if (drop_receiver_group.SelectedItem.Text == "") { return; }

        string sqlstr = "select Uid as id,Uname,dept from vtUser,sendGroup"
            + " where state=1 and sendGroup.groupName=@groupName"
            + " and sendGroup.loginid=vtUser.loginid  order by dept";
        SqlDataSource11.SelectCommand = sqlstr;
        SqlDataSource11.SelectParameters.Clear();
        SqlDataSource11.SelectParameters.Add("groupName", drop_receiver_group.SelectedItem.Text.Trim());
        SqlDataSource11.ConnectionString = LDBcon.getSqlConstr();
        GridView11.DataSource = SqlDataSource11;
        GridView11.DataBind();

    }
    /// <summary>
    /// Adds the users ticked in GridView22 to the receivers already in GridView11. It collects both
    /// sets of uids without duplicates and rebinds GridView11 with "uid in (...)".
    /// </summary>
    protected void Button11_Click(object sender, EventArgs e)
    {
        CheckBox cbk = new CheckBox();
        List<string> L12 = new List<string>();
        for (int i = 0; i < GridView22.Rows.Count; i++)
        {
            cbk = GridView22.Rows[i].FindControl("chk_sysUser") as CheckBox;

            if (cbk.Checked)
            {
                if (!(L12.Contains(cbk.ValidationGroup.ToString().Trim())))
                {
                    L12.Add(cbk.ValidationGroup.ToString().Trim());
                }
            }
        }


        for (int i = 0; i < GridView11.Rows.Count; i++)
        {
            cbk = GridView11.Rows[i].FindControl("chk_user") as CheckBox;

            if (!(L12.Contains(cbk.ValidationGroup.ToString().Trim())))
            {
                L12.Add(cbk.ValidationGroup.ToString().Trim());
            }
        }

        // With no uids at all, "in ()" would not be valid SQL, so the grid is left unchanged.
        if (L12.Count == 0)
        {
            return;
        }

        string allid = "";
        foreach (string L in L12)
        {
            allid = allid + L.Trim() + ",";
        }

        SqlDataSource11.SelectCommand = string.Format("select uid as id, loginid, uname, dept from vtuser where uid in ( {0})", allid.Substring(0, allid.Length - 1));
        SqlDataSource11.ConnectionString = LDBcon.getSqlConstr();
        GridView11.DataSource = SqlDataSource11;
        GridView11.DataBind();


    }
    /// <summary>
    /// Removes the ticked receivers: only the unticked rows' uids are kept and rebound.
    /// </summary>
    protected void Button22_Click(object sender, EventArgs e)
    {
        CheckBox cbk = new CheckBox();
        List<string> L12 = new List<string>();
        for (int i = 0; i < GridView11.Rows.Count; i++)
        {
            cbk = GridView11.Rows[i].FindControl("chk_user") as CheckBox;

            if (!(cbk.Checked))
            {
                if (!(L12.Contains(cbk.ValidationGroup.ToString().Trim())))
                {
                    L12.Add(cbk.ValidationGroup.ToString().Trim());
                }
            }
        }


        // When every row was ticked, the grid is emptied by binding to null.
        if (L12.Count == 0)
        {
            SqlDataSource11 = null;
            GridView11.DataSource = SqlDataSource11;
            GridView11.DataBind();
            return;
        }

        string allid = "";
        foreach (string L in L12)
        {
            allid = allid + L.Trim() + ",";
        }

        SqlDataSource11.SelectCommand = string.Format("select uid as id, loginid, uname, dept from vtuser where uid in ( {0})", allid.Substring(0, allid.Length - 1));
        SqlDataSource11.ConnectionString = LDBcon.getSqlConstr();
        GridView11.DataSource = SqlDataSource11;
        GridView11.DataBind();
    }
    /// <summary>
    /// Same reset as ImageButton1_Click.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {
        Panel1.Visible = false;

        panel_file.Visible = true;
        lbl_topic.Text = "文件发送第一步：填写相关信息";
        panel_receiver.Visible = false;

        Button1.Enabled = false;
        Button2.Visible = false;
        Button3.Visible = true;

        Label3.Visible = false;

        List<string> L = ViewState["mid"] as List<string>;
        L.Clear();
        ViewState["mid"] = L;
        GridView2.DataSource = null;
        GridView2.DataBind();

        grid1Bind();
    }
    /// <summary>
    /// Select-all for the user pool: sets every chk_sysUser box in GridView22 to the header box's
    /// state.
    /// </summary>
    protected void chk_22_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chk = sender as CheckBox;
        CheckBox tmpCHK = null;
        if (chk.Checked)
        {
            for (int i = 0; i < GridView22.Rows.Count; i++)
            {
                tmpCHK = GridView22.Rows[i].FindControl("chk_sysUser") as CheckBox;
                tmpCHK.Checked = true;
            }


        }
        else
        {
            for (int i = 0; i < GridView22.Rows.Count; i++)
            {
                tmpCHK = GridView22.Rows[i].FindControl("chk_sysUser") as CheckBox;
                tmpCHK.Checked = false;
            }


        }
    }
    /// <summary>
    /// Select-all for the receiver list: sets every chk_user box in GridView11 to match. These
    /// boxes decide which rows Button22 removes, not who receives the files.
    /// </summary>
    protected void chk_11_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox tmpCHK = null;
        CheckBox chk = sender as CheckBox;
        if (chk.Checked)
        {
            for (int i = 0; i < GridView11.Rows.Count; i++)
            {
                tmpCHK = GridView11.Rows[i].FindControl("chk_user") as CheckBox;
                tmpCHK.Checked = true;
            }


        }
        else
        {
            for (int i = 0; i < GridView11.Rows.Count; i++)
            {
                tmpCHK = GridView11.Rows[i].FindControl("chk_user") as CheckBox;
                tmpCHK.Checked = false;
            }


        }
    }
}
