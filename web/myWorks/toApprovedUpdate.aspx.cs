/*
 * Lets a signed-in approver handle pending file-modification requests in fileApp as a batch:
 * agree, disagree or forward to another approver. GridView1 lists the requests addressed to the
 * session user. The checkbox handlers keep the selected fileApp ids in ViewState["fid"] across
 * postbacks and rebind GridView2 with those rows. Button1 opens the decision panel. Button2
 * records the decision for each selected id, inserts msg notifications and can email the new
 * approver on a forward, then clears the selection and rebinds. The approver picker fills
 * lbl_loginid, which a forward requires.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;
public partial class myWorks_toApprovedUpdate : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect ends the request by default, so the code below does not run without a
        // session.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        if(!IsPostBack)
        {
            // The selection list is created only on the first load; every later handler casts
            // ViewState["fid"] back to List<string> and expects it to be there.
            List<string> idList = new List<string>();
            ViewState["fid"] = idList;
            grid1Bind();
        }
    }
    protected void grid1Bind()
    {
        if (Session["loginID"] != null)
        {
            //读取待批文件
            string cmdstr = "SELECT fileapp.id, vtfile.id as fid,lenderId,approverid,fileapp.fileno,vtfile.fname,fileapp.cdate as cdate,lendReason,vtfile.people, vtfile.version as version  FROM fileApp ,vtfile where ( fileapp.fileno =vtfile.fileno) and (approverId=@loginid) and (fileapp.state='待批' ) and lenderState='修改' order by cdate desc";
            // Joins fileApp with vtfile on fileno and keeps rows for this approver whose state is
            // pending and whose lenderState is modification, newest cdate first. Clearing the
            // parameters first stops repeated binds from adding a second loginid parameter.
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = cmdstr;
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectParameters.Add("loginid", Session["loginid"].ToString());
            GridView1.DataBind();
        }
     
        
    }
    /// <summary>
    /// Looks up the vtfile id for the fileno and passes it to commons._openDocpage; an unknown
    /// fileno passes an empty string.
    /// </summary>
    protected string getUrl(object fno)
    {
        string fid = "";
       
            fid = queryValue("select id from vtfile where fileno=@fileno", "id", "@fileno", fno.ToString().Trim());
        
        return commons._openDocpage(fid);
    }

    /// <summary>
    /// Ignores its argument and returns the display name of the session user.
    /// </summary>
    protected string GetName(object o)
    {
        if (Session["loginID"] != null)
        {
            return queryValue("select Uname from vtUser where loginId=@loginid", "Uname", "@loginid", Session["loginid"].ToString());
        }
        return "";

    }
    /// <summary>
    /// Maps a login id from a grid row to a display name; an unknown id returns an empty string.
    /// </summary>
    protected string getUname(object lgid)
    {
        return queryValue("select uname from vtuser where loginid=@loginid", "uname", "@loginid", lgid.ToString());
    }
    /// <summary>
    /// Same lookup helper as on the decision-history page: it uses its own connection per call,
    /// returns the first row's column as text, and returns an empty string on no row, null or any
    /// exception.
    /// </summary>
    private static string queryValue(string cmdText, string column, string paramName, object value)
    {
        SqlConnection con = LDBcon.getcon();
        try
        {
            SqlCommand cmd = new SqlCommand(cmdText, con);
            cmd.Parameters.AddWithValue(paramName, value);
            con.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                if (dr.Read())
                {
                    return Convert.ToString(dr[column]);
                }
            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return "";
    }
    /// <summary>
    /// Shortens text longer than 30 characters to its first 30 plus "..."; null becomes an empty
    /// string because Convert.ToString(object) returns empty for null.
    /// </summary>
    protected string Getsub(Object o)
    {
        string str = Convert.ToString(o);
        if (str.Length > 30)
        {
            str = str.Substring(0, 30) + "...";
        }
        return str;
    }

    protected string getFileid(object id)
    {
        return commons._openDocpage(id.ToString());
    }
   
    /// <summary>
    /// Header select-all handler. Each row's CheckBox2 stores its fileApp id in ValidationGroup,
    /// and that id is the selection key used throughout the page.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        Label1.Text = "";
        List<string> myList = ViewState["fid"] as List<string>;
        CheckBox curent;
        curent = sender as CheckBox;
        if (curent.Checked)
        {
                // Only rows on the current grid page are visited; ids chosen on other pages stay
                // in the list because duplicates are skipped.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {

                    
                    CheckBox chk =  GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                    chk.Checked = true;
                    if (!myList.Contains(chk.ValidationGroup))
                    {
                        myList.Add(chk.ValidationGroup);
                    }
                }
                string mid = "";
                    foreach (string id in myList)
                    {
                        mid = mid + id + ",";
                    }
                   
                    ViewState["fid"] = mid;
                    // The joined list ends with a comma that Substring removes: ids 12 and 15 give
                    // "12,15," and then "12,15".
                    grid2Bind(mid.Substring(0, mid.Length - 1));
        }
        else
        {
                // Unchecking removes the current page's ids from the list and clears GridView2
                // outright instead of rebinding it.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {


                    CheckBox chk = GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                    chk.Checked = false;
                    if (myList.Contains(chk.ValidationGroup))
                    {
                        myList.Remove(chk.ValidationGroup);
                    }
                }
            GridView2.DataSource = null;
            GridView2.DataBind();
        }
        // ViewState ends up holding the list in both branches, replacing the string stored in the
        // checked branch.
        ViewState["fid"] = myList;
        
    }
    protected void grid2Bind(string mid)
    {
        SqlConnection _sqlConn = LDBcon.getcon();
        SqlCommand _sqlComm = _sqlConn.CreateCommand();
        string[] ids = mid.Split(',');
        string[] names = new string[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            names[i] = "@id" + i;
            _sqlComm.Parameters.AddWithValue(names[i], ids[i].Trim());
        }
        _sqlComm.CommandText = String.Format("select * from fileApp where id in ({0})", String.Join(",", names));
        // The open happens before the try, so a connection failure reaches the caller; errors
        // during reading or binding are swallowed, and GridView2 keeps its previous state.
        _sqlConn.Open();
        try
        {
            SqlDataReader _sqlData = _sqlComm.ExecuteReader();
            GridView2.DataSource = _sqlData;
            // DataBind reads the whole reader while binding, so the reader can be closed right
            // after.
            GridView2.DataBind();
            _sqlData.Close();
        }
        catch
        {
        }
        finally
        {
            _sqlConn.Close();
        }
    }
    /// <summary>
    /// Single-row checkbox handler. Checking rebinds GridView2 only when the id is new; unchecking
    /// rebinds with the ids that remain, or clears GridView2 when none are left.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label1.Text = "";
        List<string> myList = ViewState["fid"] as List<string>;
        CheckBox temcheckbox;
        temcheckbox = sender as CheckBox;
        if (temcheckbox.Checked)
        {
            if (!myList.Contains(temcheckbox.ValidationGroup))
            {
                myList.Add(temcheckbox.ValidationGroup);
                string mid = "";
                foreach (string id in myList)
                {
                    mid = mid + id + ",";
                }
                grid2Bind(mid.Substring(0, mid.Length - 1));
            }
        }
        else
        {
            if (myList.Contains(temcheckbox.ValidationGroup))
            {
                myList.Remove(temcheckbox.ValidationGroup);
            }
            if (myList.Count != 0)
            {
                string mid = "";
                foreach (string id in myList)
                {
                    mid = mid + id + ",";
                }
                grid2Bind(mid.Substring(0, mid.Length - 1));
            }
            else
            {
                GridView2.DataSource = null;
                GridView2.DataBind();
            }
        }
        ViewState["fid"] = myList;

    }
    //保持在checkbox上
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        // Runs after each bind of GridView1, including paging, to restore check marks from the
        // selection list and to wire each row's link.
        List<string> myList = ViewState["fid"] as List<string>;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            LinkButton _lb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
            // The link's ValidationGroup value is URL-encoded and passed to the client function
            // ssx together with the constant 1.
            _lb.OnClientClick = "ssx(" + HttpUtility.UrlEncode(_lb.ValidationGroup.ToString().Trim()) + ",1)";

            CheckBox curent = GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
            if (myList.Contains(curent.ValidationGroup))
            {
                curent.Checked = true;
            }
        }
    }
    


    /// <summary>
    /// Refuses to open the decision panel with nothing selected. Otherwise it enables Button2 and
    /// resets the choice to agree, and the forward approver cleared above must be picked again.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        TextBox5.Text = "";
        lbl_loginid.Text = "";
        Label1.Text = "";

        List<string> fidlist = ViewState["fid"] as List<string>;
        if (fidlist.Count == 0)
        {
            Label1.Text = "提示：请选择要审批的文件！";
            return;
        }
        else
        {
            Label1.Text = "";
            Button2.Enabled = true;
            Panel1.Visible = true;
            RadioButton2.Checked = false;
            RadioButton3.Checked = false;
            RadioButton1.Checked = true;
        }


    }
    /// <summary>
    /// Cancels the batch by clearing the comment, the selection and GridView2, rebinding GridView1
    /// so the check marks go away, and hiding the panel.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        List<string> fidlist = ViewState["fid"] as List<string>;
            fidlist.Clear();
            ViewState["fid"] = fidlist;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
        
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        string loginid = "";
            if (Session["loginid"] != null)
            {
                loginid = Session["loginid"].ToString();
            }
            else
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
                return;   
            }
        // The selection is checked again here because the list may have been cleared by a reset
        // after the panel was opened.
        List<string> fidlist = ViewState["fid"] as List<string>;
        if (fidlist.Count == 0)
        {
            Label1.Text = "提示：请选择要审批的文件！";
            Panel1.Visible = false;
            
            TextBox3.Text = "";
            RadioButton1.Checked = true;
            return;
        }
        string result = "";
        // The result text is what gets stored in fileApp.state. Forwarding needs lbl_loginid,
        // which is filled only by gridv_uname. If no radio button is checked, the result stays
        // empty, no fileApp update runs, and the else branch below still inserts a message.
        if (RadioButton1.Checked)
        {
            result = "同意";
        }
        else if (RadioButton2.Checked)
        {
            result = "不同意";
        }
        else if (RadioButton3.Checked)
        {
            if (lbl_loginid.Text == "")
            {
                Label3.Text = "提示：请选择批准人!";
                Label3.Visible = true;
                return;
            }
            else
            {
                result = "转他人";
            }
        }
        string fileno = "";
        string fileid = "";
        string fname = "";
        string strmsgcontent = "";
        SqlConnection con = LDBcon.getcon();

        SqlCommand com = null;
        SqlDataReader dr = null;
        bool tag = false;
        // All selected ids are processed on one open connection without a transaction, so an
        // exception stops the loop with the earlier ids already updated; the alert then shows the
        // exception message.
        try
        {
            con.Open();
            foreach (string fid in fidlist)
            {
                // fileid receives lenderId, the requester, and is used later as the receiver of
                // the agree or disagree message.
                com = new SqlCommand("select lenderId,fname,fileno from fileApp where id=@id", con);
                com.Parameters.AddWithValue("@id", fid);
                dr = com.ExecuteReader();
                while (dr.Read())
                {
                    fileid = Convert.ToString(dr[0]).Trim();
                    fname = Convert.ToString(dr[1]).Trim();
                    fileno = Convert.ToString(dr[2]).Trim();
                }
                dr.Close();
                // For example, a file named A with an agree decision gives "文件：A修改审批结果为：同意。", and
                // any comment is added after it.
                strmsgcontent = "文件：" + fname + "修改审批结果为：" + result + "。";
                if (TextBox3.Text.Trim() != "")
                {
                    strmsgcontent = strmsgcontent + "审批意见：" + TextBox3.Text.Trim();
                }
                // Agreeing also sets the file's vtfile.filestate, which matches by fileno and so
                // covers every vtfile row with that fileno.
                if (result == "同意")
                {
                    com = new SqlCommand("update fileApp set state=@state,adate=@adate,leaderReason=@reason where id=@id", con);
                    com.Parameters.AddWithValue("@state", result);
                    com.Parameters.AddWithValue("@adate", DateTime.Now.ToString());
                    com.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    com.Parameters.AddWithValue("@id", fid);
                    com.ExecuteNonQuery();

                    com = new SqlCommand("update vtfile set filestate='待修改文件' where fileno=@fileno", con);
                    com.Parameters.AddWithValue("@fileno", fileno);
                    com.ExecuteNonQuery();
                }
                else if (result == "不同意")
                {
                    com = new SqlCommand("update fileApp set state=@state,adate=@adate,leaderReason=@reason where id=@id", con);
                    com.Parameters.AddWithValue("@state", result);
                    com.Parameters.AddWithValue("@adate", DateTime.Now.ToString());
                    com.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    com.Parameters.AddWithValue("@id", fid);
                    com.ExecuteNonQuery();

                }
                else if (result == "转他人")
                {
                    // A forward closes this request with the forward state, then inserts a new
                    // pending modification request for the chosen approver. That request keeps the
                    // original requester, has from_bit set to 1, and has from_id pointing at the
                    // original id.
                    com = new SqlCommand("update fileApp set state=@state,adate=@adate,leaderReason=@reason where id=@id", con);
                    com.Parameters.AddWithValue("@state", result);
                    com.Parameters.AddWithValue("@adate", DateTime.Now.ToString());
                    com.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    com.Parameters.AddWithValue("@id", fid);
                    com.ExecuteNonQuery();

                    com = new SqlCommand("select lenderid from fileapp where id=@id", con);
                    com.Parameters.AddWithValue("@id", fid);
                    string req_id = Convert.ToString(com.ExecuteScalar());
                    com = new SqlCommand("insert into fileApp (fileno, fname, lenderid,approverid,state,lenderState,cdate,from_bit,from_id) values (@fileno,@fname,@lenderid,@approverid,'待批','修改',@cdate,1,@fromid)", con);
                    com.Parameters.AddWithValue("@fileno", fileno);
                    com.Parameters.AddWithValue("@fname", fname);
                    com.Parameters.AddWithValue("@lenderid", req_id);
                    com.Parameters.AddWithValue("@approverid", lbl_loginid.Text.Trim());
                    com.Parameters.AddWithValue("@cdate", DateTime.Now.ToString());
                    com.Parameters.AddWithValue("@fromid", fid);
                    com.ExecuteNonQuery();

                }
                // A forward notifies the new approver and replaces the result message built above,
                // optionally adding an email; the other outcomes notify the requester.
                if (result == "转他人")
                {
                    strmsgcontent = "文件：" + fname + " 修改申请已经转交给您批准，请尽快办理。留言内容：" + TextBox3.Text.Trim();
                    com = new SqlCommand("insert into msg (receiverId,senderId,topic,contents,cdate,toDo) values (@receiver,@sender,@topic,@contents,@cdate,@todo)", con);
                    com.Parameters.AddWithValue("@receiver", lbl_loginid.Text);
                    com.Parameters.AddWithValue("@sender", loginid);
                    com.Parameters.AddWithValue("@topic", "文件修改申请批准通知");
                    com.Parameters.AddWithValue("@contents", strmsgcontent);
                    com.Parameters.AddWithValue("@cdate", DateTime.Now.ToString());
                    com.Parameters.AddWithValue("@todo", 1);
                    com.ExecuteNonQuery();
                    if (chk_email.Checked)
                    {
                        dealEmail(strmsgcontent, lbl_loginid.Text.Trim());
                    }
                }
                else
                {
                    com = new SqlCommand("insert into msg (receiverId,senderId,topic,contents,cdate,toDo) values (@receiver,@sender,@topic,@contents,@cdate,@todo)", con);
                    com.Parameters.AddWithValue("@receiver", fileid);
                    com.Parameters.AddWithValue("@sender", loginid);
                    com.Parameters.AddWithValue("@topic", "文件修改申请批准通知");
                    com.Parameters.AddWithValue("@contents", strmsgcontent.Trim());
                    com.Parameters.AddWithValue("@cdate", DateTime.Now.ToString());
                    com.Parameters.AddWithValue("@todo", 1);
                    com.ExecuteNonQuery();
                }
            }
            // tag is set only when every id has been processed, so the success count equals the
            // number of selected ids.
            tag = true;
            Label3.Text = "提示：" + fidlist.Count.ToString() +    "份文件批准成功";
            Label3.Visible = true;
        }
        catch (Exception ex)
        {
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('" + ex.Message + "');</script>", false);
        }
        finally
        {
            // The reader may already be closed by the loop; closing it again has no effect.
            if (dr != null)
            {
                dr.Close();
            }
            if (con != null)
            {
                con.Close();
            }
        }
        if (tag)
        {
            // On success the parent window's homeLeft frame is reloaded. The selection is cleared
            // and GridView1 is rebound so handled requests drop out, and Button2 stays disabled
            // until Button1 reopens the panel.
            string _strscript = "<script>window.parent['homeLeft'].location='left.aspx?a=1'</script>";

            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", _strscript, false);
            fidlist.Clear();
            ViewState["fid"] = fidlist;
            grid1Bind();
            Button2.Enabled = false;
        }
    }
    /// <summary>
    /// Reads the sender address, password and SMTP host from the XML config at LDBcon.xmlPath. It
    /// returns quietly if any of them is empty or the sender has no '@'. The recipient address
    /// comes from emailAddr, and any exception is swallowed so an email failure does not affect the
    /// database writes already made.
    /// </summary>
    protected void dealEmail(string result, string loginid)
    {
        try
        {
            string sendaddr = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techEmail");
            string passw = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techPass");
            string smtpstr = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "smtp");
            if (sendaddr.Trim() == "" || !sendaddr.Contains("@") || passw == "" || smtpstr == "")
            {
                return;
            }
            string msgaddr = queryValue("select email from emailAddr where loginid=@loginid", "email", "@loginid", loginid);
            if (msgaddr != "" && msgaddr.Contains("@"))
            {
                string username = "维通图文档管理系统邮件";
                email.sendEmail(sendaddr, username, sendaddr, passw, msgaddr, "文件修改审批通知", result, smtpstr);
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Does the same reset as Button3.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        List<string> fidlist = ViewState["fid"] as List<string>;
        fidlist.Clear();
        ViewState["fid"] = fidlist;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    
    }
    /// <summary>
    /// The data source is set up in code, so the grid must be rebound after the page index changes.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
    protected void btn_select_Click(object sender, EventArgs e)
    {
        // Lists only users with approverYes=1 and state=1 as forward targets.
        string cmdstr1 = "select uid,loginid, uname, dept,company from vtUser where approverYes=1 and state=1";
        SqlDataSource_uname.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource_uname.SelectCommand = cmdstr1;
        gridv_uname.DataBind();
        Label3.Visible = false;
        panel_select.Visible = true;
    }
    protected void gridv_uname_SelectedIndexChanged(object sender, EventArgs e)
    {
        // From the chosen row, the display name goes to TextBox5 and the login id goes to
        // lbl_loginid, which is the value Button2 uses as the new approver.
        int selectedrow = gridv_uname.SelectedIndex;
        if (selectedrow != -1)
        {
            Label _lb_uname = new Label();
            _lb_uname = (Label)gridv_uname.Rows[selectedrow].FindControl("lbl_name");
            TextBox5.Text = _lb_uname.Text;
            _lb_uname = (Label)gridv_uname.Rows[selectedrow].FindControl("_loginid");
            lbl_loginid.Text = _lb_uname.Text;

        }
        panel_select.Visible = false;

    }
    /// <summary>
    /// Closes the picker and leaves any approver already chosen unchanged.
    /// </summary>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        panel_select.Visible = false;
    }
}
