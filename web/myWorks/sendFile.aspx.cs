/*
 * Lets a user who administers or sends for one file category pick files from that category, build
 * a list of receivers, and record a delivery row for every file and receiver pair before notifying
 * each receiver. The ids of the chosen files live in the string list ViewState["mid"], which
 * Page_Load creates on the first request. Every selection handler changes that list and rebinds
 * GridView2 from it through VtService.SelectByid. Receivers are collected in GridView11, either
 * from the user list in GridView22 or from a send group, and every row keeps the user's Uid in its
 * checkbox ValidationGroup. The expected order is to pick files, open the receiver panel with
 * Button5, move to step two with Button3, add receivers, and then send with Button1.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class myWorks_sendFile : System.Web.UI.Page
{
    /// <summary>
    /// On the first request this checks that the user is allowed to send for the category given by
    /// the query string id, and then fills the group dropdown and the file grid.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect(string) ends the current response, so the rest of the method does not
        // run for a user with no session login.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        // Postbacks skip all of this, so the selection list and the permission check are set up
        // only once per page visit.
        if (!IsPostBack)
        { 
            string loginid = Session["loginid"].ToString();
            if (Request.QueryString["id"].ToString() == "" )
            {
                return;
            }
            // The selection list is created before the permission check, so it exists even when
            // the check fails and the grid is left empty.
            List<string> mid = new List<string>();
            ViewState["mid"] = mid;

            int treeId = Convert.ToInt32(Request.QueryString["id"].ToString().Trim());
            string fileadministrator = LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + treeId, "fileAdministrator");
            string treeSender = LDBcon.comClassRetStr("select sender from vttree where treeId=" + treeId, "sender");
            // Access is granted when the login matches either the category's fileAdministrator or
            // its sender, ignoring case, for example "Admin" against "admin"; otherwise a message
            // appears and the group dropdown stays unbound.
            if (fileadministrator.ToLower() != loginid.ToLower() && treeSender.ToLower() != loginid.ToLower())
            {
                Label7.Text = "提示：您没有权限发送该类别文件！";
                Label7.Visible = true;
                GridView1.DataSource = null;
                GridView1.DataBind();
                return;
            }
            // Fills the receiver group dropdown with the distinct nameValue entries that
            // dataDetails stores under one fixed dataname.
            LDBconTow.dropdownlistBind2(drop_receiver_group, "nameValue", "", "select distinct nameValue from dataDetails where dataname='文件发送组别' ", 1);
            grid1Bind();
        }
    }
    /// <summary>
    /// Points SqlDataSource1 at the files of the current category that have one fixed fileState
    /// value, then binds GridView1; without an id in the request nothing is bound.
    /// </summary>
    protected void grid1Bind()
    {
        if (Request["id"] != null)
        {
            int treeId = Convert.ToInt32(Request.QueryString["id"].ToString().Trim());
            // The tree id is parsed with Convert.ToInt32, so only a number reaches the
            // concatenated query.
            string sqls = @"SELECT [id],[fname],  [fileno], [version], [filestate],[people],[cdate] FROM [vtFile] WHERE (([fileState] = '已归档文件') AND ([treeid] =" + treeId + "))";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            this.SqlDataSource1.SelectCommand = sqls;
            GridView1.DataBind();
        }
    }

    /// <summary>
    /// Finds a file's id from its fileno with a database lookup and hands it to
    /// commons._openDocpage to build the link that is returned.
    /// </summary>
    protected string getUrl(object fno)
    {
        string url = "";
        string id = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");  
        url = commons._openDocpage(id);           
                   
        return url;
    }
    /// <summary>
    /// Returns the uname stored in vtUser for the given loginid.
    /// </summary>
    protected string getUname(object o)
    {
        string uname = LDBcon.comClassRetStr("select uname from vtuser where loginid='"+o.ToString()+"'","uname");             
        return uname;
    }
    /// <summary>
    /// Binds GridView22 to every vtUser row with state=1, sorted by department, as the pool of
    /// receivers to choose from.
    /// </summary>
    protected void grid4Bind()
    {
        this.SqlDataSource22.SelectCommand = "select Uid as id, Uname,dept from vtUser where state=1 order by dept";
        SqlDataSource22.ConnectionString = LDBcon.getSqlConstr();
        this.GridView22.DataBind();
    }
    /// <summary>
    /// Handles the select-all checkbox over GridView1. It ticks or clears every row on the current
    /// page and adds or removes those rows' ids in the selection list, so ids picked on other pages
    /// stay selected.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        int i = this.GridView1.Rows.Count;
        CheckBox cb = sender as CheckBox;
        // Each row's CheckBox2 is set to match the header box before the list is updated.
        for (int k = 0; k < i; k++)
        {
            CheckBox ckb = this.GridView1.Rows[k].Cells[0].FindControl("CheckBox2") as CheckBox;
            ckb.Checked = cb.Checked;
        }
        // Label2 in the second cell holds each row's file id, and it is the key that is added to
        // or removed from the list.
        List<string> mid = ViewState["mid"] as List<string>;
        if (cb.Checked)
        {
            if (i != 0)
            {
                for (int k = 0; k < i; k++)
                {
                    Label lb = this.GridView1.Rows[k].Cells[1].FindControl("Label2") as Label;
                    if (!mid.Contains(lb.Text))
                    {
                        mid.Add(lb.Text);
                    }
                }
                // The ids are joined with commas and the trailing comma is cut off, so ["12","15"]
                // gives "12,15," and then "12,15" for VtService.SelectByid.
                string id = "";
                foreach (string s in mid)
                {
                    id += s + ",";
                }
                ViewState["mid"] = mid;
                this.GridView2.DataSource = VtService.SelectByid(id.Substring(0, id.Length - 1));
                this.GridView2.DataBind();
            }
        }
        else
        {
            // Clearing the header box on an empty page leaves GridView2 as it was.
            if (i != 0)
            {
                for (int k = 0; k < i; k++)
                {
                    Label lb = this.GridView1.Rows[k].Cells[1].FindControl("Label2") as Label;
                    if (mid.Contains(lb.Text))
                    {
                        mid.Remove(lb.Text);
                    }
                }
                // When removing this page's ids empties the list, GridView2 is bound to null
                // instead of building an empty id string, whose Substring(0, -1) would throw.
                if (mid.Count != 0)
                {
                    string id = "";
                    foreach (string s in mid)
                    {
                        id += s + ",";
                    }
                    ViewState["mid"] = mid;
                    this.GridView2.DataSource = VtService.SelectByid(id.Substring(0, id.Length - 1));
                    this.GridView2.DataBind();
                 }
                else
                {
                    this.GridView2.DataSource = null;
                    this.GridView2.DataBind();
                
               }
            }
          
        }
    }
    /// <summary>
    /// Handles a single row checkbox in GridView1, whose ValidationGroup carries the file id, and
    /// keeps the selection list and GridView2 in step with it.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label7.Visible = false;
        List<string> mid = ViewState["mid"] as List<string>;
        CheckBox ckb = sender as CheckBox;
        if (ckb.Checked)
        {
            // Ticking an id that is already in the list changes nothing and skips the rebind.
            if (!mid.Contains(ckb.ValidationGroup))
            {
                mid.Add(ckb.ValidationGroup);
                string id = "";
                foreach (string s in mid)
                {
                    id += s + ",";
                }
                ViewState["mid"] = mid;
                this.GridView2.DataSource = VtService.SelectByid(id.Substring(0, id.Length - 1));
                this.GridView2.DataBind();
             }
         }
         else
         {
             // Clearing a box whose id is not in the list still rebinds GridView2, or empties it
             // when no ids are left.
             if (mid.Contains(ckb.ValidationGroup))
             {
                 mid.Remove(ckb.ValidationGroup);
             }
             if (mid.Count != 0)
             {
                 string id = "";
                 foreach (string s in mid)
                 {
                     id += s + ",";
                 }
                 ViewState["mid"] = mid;
                 this.GridView2.DataSource = VtService.SelectByid(id.Substring(0, id.Length - 1));
                 this.GridView2.DataBind();
             }
             else
             {
                 this.GridView2.DataSource = null;
                 this.GridView2.DataBind();
             }
         }
    }
    /// <summary>
    /// Checks the expiry time, the selected files and the receiver list, then in one transaction
    /// inserts a sentFile row for each pair of file and GridView11 row and updates each file's
    /// fileState. After the commit it notifies the receivers and resets the page to step one.
    /// </summary>
    protected void Button1_Click1(object sender, EventArgs e)
    {
        string loginId = "";
        if (Session["loginid"] != null)
        {
            loginId = Session["loginid"].ToString();
        }
        else
        {
            return;
        }
        int i = 0;
        string dt = "";
        bool isSent = false;
        string url = "";
        int intPrint = chk_prints.Checked ? 1 : 0;
        int intDownload = chk_downloads.Checked ? 1 : 0;

        // The expiry is checked only when Checkbox1 is ticked; the date must be present and,
        // joined with the hour, minute and second dropdowns, must not lie in the past.
        if (Checkbox1.Checked)
        {
            if (this.txtD1.Value.Trim() =="" )
            {
                this.Label3.Text = "状态提示： 请选择有效到期时间";
                this.Label3.Visible = true;
                this.txtD1.Focus();
                return;
            }

            // A date with dropdowns "08", "30" and "00" becomes "date 08:30:00" before
            // Convert.ToDateTime parses it.
            if ( Convert.ToDateTime(this.txtD1.Value.Trim() + " " + this.dropd_h.Text + ":" + this.dropd_m.Text + ":" + this.dropd_s.Text) < DateTime.Now )
            {
                this.Label3.Text = "提示：到期时间选择有误，请重新选择！";
                this.Label3.Visible = true;
                return;
            }
        }
        // dt is built even when Checkbox1 is clear, but only the branch with an expiry converts
        // and stores it.
        dt = this.txtD1.Value.Trim()+" "+this.dropd_h.Text+":"+this.dropd_m.Text +":"+this.dropd_s.Text ;
        // GridView2 shows the chosen files, so an empty grid means nothing is selected to send.
        if (this.GridView2.Rows.Count == 0)
        {
            Label7.Visible = true;
            Label7.Text = "状态提示：请选择要发送的文件！";
            this.Panel1.Visible = false;
            return;
        }
        // Every row of GridView11 counts as a receiver, whatever the state of its chk_user box.
        if (this.GridView11.Rows.Count == 0)
        {
            Label3.Text = "提示：请选取接收人";
            Label3.Visible = true;
            return;
        }

        // Rows are written only while CheckBox3 is ticked; otherwise the click ends here with no
        // message.
        if (CheckBox3.Checked == true)
        {
            string msgContent = " ";
            List<string> mid = ViewState["mid"] as List<string>;
            string senderName = LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + loginId + "'", "Uname");

            string fname = "";
            string fileno = "";

            CheckBox cb = new CheckBox();

            // All inserts and updates share one connection and transaction, so a failure on any
            // file or receiver rolls back every row written by this click.
            SqlConnection cn = LDBcon.getcon();
            SqlCommand cmd = null;
            SqlTransaction tran = null;
            try
            {
                cn.Open();
                cmd = cn.CreateCommand();
                tran = cn.BeginTransaction();
                cmd.Transaction = tran;

                // With 2 files and 3 receiver rows, 6 sentFile rows are inserted and 2 fileState
                // updates run.
                for (i = 0; i < mid.Count; i++)
                {
                    fname = LDBcon.comClassRetStr("select fname from vtFile where id=" + mid[i],"fname");
                    fileno = LDBcon.comClassRetStr("select fileno from vtFile where id=" + mid[i], "fileno");
                    // Builds the notification text from the file names, so files "A" and "B" give
                    // " A , B , ".
                    msgContent = msgContent + fname + " , ";
                    // The receiver's loginId is looked up from the Uid stored in the row
                    // checkbox's ValidationGroup.
                    for (int k = 0; k < this.GridView11.Rows.Count; k++)
                    {
                        cb = this.GridView11.Rows[k].FindControl("chk_user") as CheckBox;
                        // The two branches differ only in writing eDate. Without an expiry the
                        // column is left out of the insert, and Parameters.Clear() drops the
                        // previous values before each statement.
                        if (Checkbox1.Checked)
                        {
                            string receiver = LDBcon.comClassRetStr("select loginId from vtUser where Uid=" + cb.ValidationGroup.ToString().Trim(), "loginId");
                            cmd.CommandText = "insert into sentFile(fileno,fname,sender,senderName,senderword,receiver,cdate,reads,eDate,Prints, Downloads) values (@fileno,@fname,@sender,@senderName,@senderword,@receiver,@cdate,@reads,@eDate,@Prints,@Downloads)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@fileno", fileno ?? "");
                            cmd.Parameters.AddWithValue("@fname", fname ?? "");
                            cmd.Parameters.AddWithValue("@sender", loginId);
                            cmd.Parameters.AddWithValue("@senderName", senderName ?? "");
                            cmd.Parameters.AddWithValue("@senderword", TextBox2.Text.Trim());
                            cmd.Parameters.AddWithValue("@receiver", receiver ?? "");
                            cmd.Parameters.AddWithValue("@cdate", DateTime.Now);
                            cmd.Parameters.AddWithValue("@reads", "未读");
                            cmd.Parameters.AddWithValue("@eDate", Convert.ToDateTime(dt));
                            cmd.Parameters.AddWithValue("@Prints", intPrint);
                            cmd.Parameters.AddWithValue("@Downloads", intDownload);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            string receiver = LDBcon.comClassRetStr("select loginId from vtUser where Uid=" + cb.ValidationGroup.ToString().Trim(), "loginId");
                            cmd.CommandText = "insert into sentFile(fileno,fname,sender,senderName,senderword,receiver,cdate,reads,Prints, Downloads) values (@fileno,@fname,@sender,@senderName,@senderword,@receiver,@cdate,@reads,@Prints,@Downloads)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@fileno", fileno ?? "");
                            cmd.Parameters.AddWithValue("@fname", fname ?? "");
                            cmd.Parameters.AddWithValue("@sender", loginId);
                            cmd.Parameters.AddWithValue("@senderName", senderName ?? "");
                            cmd.Parameters.AddWithValue("@senderword", TextBox2.Text.Trim());
                            cmd.Parameters.AddWithValue("@receiver", receiver ?? "");
                            cmd.Parameters.AddWithValue("@cdate", DateTime.Now);
                            cmd.Parameters.AddWithValue("@reads", "未读");
                            cmd.Parameters.AddWithValue("@Prints", intPrint);
                            cmd.Parameters.AddWithValue("@Downloads", intDownload);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Parameters are cleared before the update, whose id is formatted straight
                    // into the SQL text.
                    cmd.Parameters.Clear();
                    cmd.CommandText = string.Format("update vtFile set fileState='已归档文件' where id={0}", mid[i]);
                    cmd.ExecuteNonQuery();
                }
                // isSent is set only after Commit succeeds, so notifications and the page reset
                // happen only for a committed send.
                tran.Commit();
                isSent = true;
                Label7.Text = "操作结果：文件发送成功！";
                Label7.Visible = true;
            }
            catch
            { 
               // Any error in the loop rolls back the transaction, ignores a failing rollback, and
               // shows a client alert; the finally block closes the connection either way.
               try { if (tran != null) tran.Rollback(); } catch { }
               ScriptManager.RegisterClientScriptBlock(this,this.GetType()," ","<script>alert('文件发送失败!')</script>",false);
            }
            finally
            {
                cn.Close();
            }
            // Notifications run after the commit and outside the try, so a failure while notifying
            // does not undo the rows already saved.
            if (isSent)
            {
                for (int k = 0; k < this.GridView11.Rows.Count; k++)
                {
                    cb = this.GridView11.Rows[k].FindControl("chk_user") as CheckBox;
                    // Rows with an empty Uid are skipped. Every other receiver gets a system
                    // message, and also an email when CheckBox4 is ticked.
                    if (cb.ValidationGroup.ToString().Trim() != "")
                    {
                        string receiver = LDBcon.comClassRetStr("select loginid from vtUser where uid=" + cb.ValidationGroup.ToString().Trim(), "loginid");
                        email.sendSystemMsg(receiver, loginId, "文件发送通知",string.Format("文件:{0}已经发送给您,请尽快阅读.",msgContent),System.DateTime.Now,1);
                        if (CheckBox4.Checked)
                        {
                            email.dealEmail(string.Format("文件:{0}已经发送给您,请尽快阅读.", msgContent), receiver, "文件发送通知", Server.MapPath(LDBcon.xmlPath));
                        }
                    }
                }
                // Clearing the list and GridView2 and returning to step one with Button1 disabled
                // stops a second click from resending the same files.
                mid.Clear();
                ViewState["mid"] = mid;
                this.GridView2.DataSource = null;
                this.GridView2.DataBind();
                this.txtyc.Text = "";
                this.TextBox2.Text = "";
                this.Panel1.Visible = false;
                panel_file.Visible = true;
                panel_receiver.Visible = false;
                Button2.Visible = false;
                Button3.Visible = true;
                Button1.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Ticking CheckBox3 hides the previous status message in Label3.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        if (CheckBox3.Checked == true)
        {
            Label3.Visible = false;
        }
    }
    /// <summary>
    /// Ticking CheckBox4 hides the status message in Label3 in the same way.
    /// </summary>
    protected void CheckBox4_CheckedChanged(object sender, EventArgs e)
    {
        if (CheckBox4.Checked == true)
        {
            Label3.Visible = false;
        }
    }

    /// <summary>
    /// Opens the receiver panel only when at least one file is selected, empties GridView11 and
    /// loads the user pool into GridView22.
    /// </summary>
    protected void Button5_Click(object sender, EventArgs e)
    {        
        List<string> mid = ViewState["mid"] as List<string>;
        
        if (mid.Count != 0)
        {
            GridView11.DataSource = null;
            GridView11.DataBind();
            grid4Bind();
            this.Panel1.Visible = true;
        }
        else
        {
            this.Label7.Text = "状态提示：请选择要发送的文件！";
            Label7.Visible = true;
            this.Panel1.Visible = false;
        }

    }
    /// <summary>
    /// Cancels the send: goes back to step one, disables Button1, clears the selection list and
    /// GridView2, and rebinds the file grid; GridView11 keeps its rows.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        this.Panel1.Visible = false;
        panel_file.Visible = true;
        this.lbl_topic.Text = "文件发送第一步：填写相关信息";
        this.panel_receiver.Visible = false;
        this.Button1.Enabled = false;
        this.Button2.Visible = false;
        this.Button3.Visible = true;
        Label3.Visible = false;
        List<string> mid = ViewState["mid"] as List<string>;
        mid.Clear();
        ViewState["mid"] = mid;
        this.GridView2.DataSource = null;
        this.GridView2.DataBind();        
        grid1Bind();
    }

    /// <summary>
    /// After each bind of GridView1, including a page change, this ticks the rows whose Label2 id
    /// is already in the selection list, so earlier picks still show as checked.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> mid = ViewState["mid"] as List<string>;
        int i = this.GridView1.Rows.Count;
        if (mid.Count != 0)
        {
            if (i != 0)
            {
                for (int k = 0; k < i; k++)
                {
                    Label lb = this.GridView1.Rows[k].Cells[1].FindControl("Label2") as Label;
                    if (mid.Contains(lb.Text))
                    {
                        CheckBox ckb = this.GridView1.Rows[k].Cells[0].FindControl("CheckBox2") as CheckBox;
                        ckb.Checked = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebinds with the new page index; GridView1_DataBound then restores the ticks.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        this.GridView1.PageIndex = e.NewPageIndex;
        this.grid1Bind();
    }
    /// <summary>
    /// Moves to step two, showing the receiver panel and enabling Button1, which stays disabled
    /// during step one.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        this.lbl_topic.Text = "文件发送第二步：选择接收人";
        this.Button1.Enabled = true;
        this.Button2.Visible = true;
        this.Button3.Visible = false;
        this.panel_file.Visible = false;
        this.panel_receiver.Visible = true;
    }
    /// <summary>
    /// Goes back to step one without touching Button1's enabled state or the selection list.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        this.lbl_topic.Text = "文件发送第一步：填写相关信息";
        this.Button3.Visible = true;
        this.Button2.Visible = false;
        this.panel_file.Visible = true;
        this.panel_receiver.Visible = false;
    }

    /// <summary>
    /// Replaces GridView11 with the active members of the chosen send group, but only when
    /// chk_group is ticked and the chosen item's text is not empty.
    /// </summary>
    protected void drop_receiver_group_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (chk_group.Checked == false)
        {
            return;
        }
        if (this.drop_receiver_group.SelectedItem.Text == "")
        {
            return;
        }
        // Group members are matched to vtUser through loginid and sorted by department; the group
        // name is taken from the dropdown text.
        string sqls = "select Uid as id,Uname,dept from vtUser,sendGroup where state=1 and sendGroup.groupName='" + this.drop_receiver_group.SelectedItem.Text.Trim() + "' and sendGroup.loginid=vtUser.loginid  order by dept";
        this.SqlDataSource11.SelectCommand = sqls;
        this.SqlDataSource11.ConnectionString = LDBcon.getSqlConstr();
        this.GridView11.DataSource = SqlDataSource11;
        this.GridView11.DataBind();

    }


    /// <summary>
    /// Adds the ticked users from GridView22 to those already in GridView11, drops duplicate Uids,
    /// and rebinds GridView11 from vtuser with the merged list.
    /// </summary>
    protected void Button11_Click(object sender, EventArgs e)
    {
        CheckBox cb = new CheckBox();

        List<string> userid = new List<string>();
        // Only ticked rows of the pool are taken, while every existing row of GridView11 is kept
        // below, ticked or not.
        for (int k = 0; k < this.GridView22.Rows.Count; k++)
        {
            cb = this.GridView22.Rows[k].FindControl("chk_sysUser") as CheckBox;
            if (cb.Checked)
            {
                if (!userid.Contains(cb.ValidationGroup.ToString().Trim()))
                {
                    userid.Add(cb.ValidationGroup.ToString().Trim());
                }
            }
        }
        // A Uid that is both ticked in GridView22 and already listed in GridView11 appears only
        // once.
        for (int k = 0; k < this.GridView11.Rows.Count; k++)
        {
            cb = this.GridView11.Rows[k].FindControl("chk_user") as CheckBox;
            if (!userid.Contains(cb.ValidationGroup.ToString().Trim()))
            {
                userid.Add(cb.ValidationGroup.ToString().Trim());
            }
        }
        // With nothing ticked and no existing receivers, GridView11 is left as it is.
        if (userid.Count == 0)
        {
            return;
        }
        // Uids 3, 7 and 9 give "3,7,9," and then the IN list "3,7,9".
        string uid = "";
        foreach (string s in userid)
        {
            uid += s.Trim() + ",";
        }
        this.SqlDataSource11.SelectCommand = string.Format("select uid as id, loginid, uname, dept from vtuser where uid in ( {0})", uid.Substring(0, uid.Length-1));
        this.SqlDataSource11.ConnectionString = LDBcon.getSqlConstr();
        this.GridView11.DataSource = SqlDataSource11;
        this.GridView11.DataBind();
    }
    /// <summary>
    /// Removes the ticked rows from GridView11 by rebinding it to the Uids of the rows that are not
    /// ticked.
    /// </summary>
    protected void Button22_Click(object sender, EventArgs e)
    {
        CheckBox cb = new CheckBox();

        List<string> userid = new List<string>();
        for (int k = 0; k < this.GridView11.Rows.Count; k++)
        {
            cb = this.GridView11.Rows[k].FindControl("chk_user") as CheckBox;
            // Here a ticked chk_user marks a receiver for removal, while sending treats every row
            // as a receiver.
            if (!cb.Checked)
            {
                if (!userid.Contains(cb.ValidationGroup.ToString().Trim()))
                {
                    userid.Add(cb.ValidationGroup.ToString().Trim());
                }
            }
        }
        
        // When every row is ticked or the grid is empty, the data source field is set to null and
        // GridView11 is bound empty.
        if (userid.Count == 0)
        {
            this.SqlDataSource11 = null;
            this.GridView11.DataSource = SqlDataSource11;
            this.GridView11.DataBind();
            return;
        }
        string uid = "";
        foreach (string s in userid)
        {
            uid += s.Trim() + ",";
        }
        this.SqlDataSource11.SelectCommand = string.Format("select uid as id, loginid, uname, dept from vtuser where uid in ( {0})", uid.Substring(0, uid.Length - 1));
        this.SqlDataSource11.ConnectionString = LDBcon.getSqlConstr();
        this.GridView11.DataSource = SqlDataSource11;
        this.GridView11.DataBind();
    }
    /// <summary>
    /// Does the same reset as ImageButton1_Click: back to step one, selection cleared and file grid
    /// rebound.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {
        this.Panel1.Visible = false;
        panel_file.Visible = true;
        this.lbl_topic.Text = "文件发送第一步：填写相关信息";
        this.panel_receiver.Visible = false;
        this.Button1.Enabled = false;
        this.Button2.Visible = false;
        this.Button3.Visible = true;
        Label3.Visible = false;
        List<string> mid = ViewState["mid"] as List<string>;
        mid.Clear();
        ViewState["mid"] = mid;
        this.GridView2.DataSource = null;
        this.GridView2.DataBind();
        grid1Bind();
    }
    /// <summary>
    /// Select-all for GridView22: sets every row's chk_sysUser to the state of the header box.
    /// </summary>
    protected void chk_22_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ch = sender as CheckBox;
        CheckBox ch1 = null;
        if (ch.Checked)
        {
            for (int i = 0; i < this.GridView22.Rows.Count; i++)
            {
                  ch1 = this.GridView22.Rows[i].FindControl("chk_sysUser") as CheckBox;
                  ch1.Checked = true;
            }
        }
        else
        {
            for (int i = 0; i < this.GridView22.Rows.Count; i++)
            {
                ch1 = this.GridView22.Rows[i].FindControl("chk_sysUser") as CheckBox;
                ch1.Checked = false;
            }
        }
    }
    /// <summary>
    /// Select-all for GridView11: sets every row's chk_user to the state of the header box, which
    /// marks all rows for Button22 to remove.
    /// </summary>
    protected void chk_11_CheckedChanged(object sender, EventArgs e)
    {
       CheckBox ch = null;
        CheckBox ch1 = sender as CheckBox;
        if (ch1.Checked)
        {
            for (int i = 0; i < this.GridView11.Rows.Count; i++)
            {
                ch = this.GridView11.Rows[i].FindControl("chk_user") as CheckBox;
                ch.Checked = true;
            }

        }
        else
        {
            for (int i = 0; i < this.GridView11.Rows.Count; i++)
            {
                ch = this.GridView11.Rows[i].FindControl("chk_user") as CheckBox;
                ch.Checked = false;
            }
        
        }
    }
}
