/*
 * Lets the logged-in approver decide the pending file-destruction requests addressed to them.
 * GridView1 lists those requests. Ticking rows adds their fileApp ids to a List<string> in
 * ViewState["fid"], which every handler reads back and stores again, and GridView2 shows the
 * selected rows. Button1 opens the decision panel, and Button2 applies agree, refuse or forward to
 * each selected id, posts an internal message and optionally an email, then refreshes the left
 * frame. Forwarding needs an approver picked first through btn_select and gridv_uname, which fill
 * lbl_loginid.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data.SqlClient;

public partial class myWorks_toApproveDelete : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect with no second argument ends the response, so the rest of the page
        // does not run for an expired session.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        if (!IsPostBack)
        {
            // The list must exist before any checkbox handler or GridView1_DataBound runs. They
            // cast ViewState["fid"] and use the result without a null check.
            System.Collections.Generic.List<string> strlst = new List<string>();
            ViewState["fid"] =  strlst;
            grid1Bind();
            
            RadioButton2.Checked = false;
            RadioButton3.Checked = false;
            RadioButton1.Checked = true;
        }


    }
    protected void grid1Bind() //绑定左方的GridView控件
    {
        if (Session["loginid"] != null)
        {
            // Selects only destruction requests still pending and addressed to the current user,
            // newest first. A row leaves this list once Button2 changes its state, and a forwarded
            // request reappears as a new row for the new approver.
            string sqlstr = "SELECT fileapp.id, fileapp.id as bid, vtfile.id as fid,lenderId,approverid,fileapp.fileno,vtfile.fname,fileapp.cdate,lendReason,vtfile.people, vtfile.version as version  FROM fileApp ,vtfile where  ( fileapp.fileno =vtfile.fileno) and (approverId=@approverId) and (fileapp.state='待批') and lenderState='销毁' order by fileapp.id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sqlstr;
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectParameters.Add("approverId", Session["loginid"].ToString());
            GridView1.DataBind();
        }

    }
    protected string getUrl(object fno)
    {
        // An unknown file number or a database error gives an empty id, which is passed on
        // unchanged.
        string file_id = queryStr("select id from vtfile where fileno=@value", fno.ToString().Trim());
        return commons._openDocpage(file_id);
    }
    private static string queryStr(string sql, object value)
    {
        SqlConnection conn = LDBcon.getcon();
        try
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@value", value);
            conn.Open();
            return Convert.ToString(cmd.ExecuteScalar());
        }
        catch
        {
            return "";
        }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// Builds the docpage2.aspx link directly from the given id, without the lookup getUrl does.
    /// </summary>
    protected string getFileid(object id)
    {
        return "../document/docpage2.aspx?id=" + id.ToString();
    }
    /// <summary>
    /// The argument is ignored. The result is the current user's name, or empty without a session.
    /// </summary>
    public string GetName(object o)
    {
        if (Session["loginid"]!=null)
            return queryStr("select Uname from vtUser where loginId=@value", Session["loginid"].ToString());
        else
            return "";
    }
    protected string getUname(object lgid)  //获取名字
    {
        return queryStr("select uname from vtuser where loginid=@value", lgid.ToString());
    }
    #region 获取截取字符

    /// <summary>
    /// Strings over 30 characters are cut to 30 and given "...", so a 35-character reason shows as
    /// 33 characters. Null becomes an empty string.
    /// </summary>
    public string Getsub(object o)
    {
        string str = Convert.ToString(o);
        if (str.Length > 30)
            str = str.Substring(0, 30) + "...";
        return str;
    }
    #endregion

    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        Label1.Text = "";
        // The list holds fileApp ids, taken from each row checkbox's ValidationGroup.
        System.Collections.Generic.List<string> strlst = ViewState["fid"] as  System.Collections.Generic.List<string>;
        CheckBox CheckBox1 = (sender as CheckBox);
        if (CheckBox1.Checked)
        {
            // Select-all covers only the rows on the current page. Ids already in the list from
            // other pages stay, and no id is added twice.
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox CheckBox2 = (CheckBox)GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                CheckBox2.Checked = true;
                if (!strlst.Contains(CheckBox2.ValidationGroup))
                    strlst.Add(CheckBox2.ValidationGroup);
                
            }
            string mid1 = "";
            foreach (string str1 in strlst)
            {
                mid1 += str1+",";
            }
            ViewState["fid"] = mid1;
            // The trailing comma is dropped before the ids reach grid2Bind, so "12,15," becomes
            // "12,15".
            grid2Bind(mid1.Substring(0, mid1.Length-1));
            
        }
        else
        {
            // Unchecking removes this page's ids from the list and empties GridView2.
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox CheckBox2 = (CheckBox)GridView1.Rows[i].FindControl("CheckBox2") as CheckBox;
                CheckBox2.Checked = false;
                if (strlst.Contains(CheckBox2.ValidationGroup))
                    strlst.Remove(CheckBox2.ValidationGroup);
            }
            GridView2.DataSource = null;
            GridView2.DataBind();
        }

       // Writing the list back keeps the selection across postbacks. Every other handler reads it
       // with as List<string>.
       ViewState["fid"] =  strlst;
    }
    /// <summary>
    /// 绑定GridView2事件
    /// </summary>
    /// <param name="mid"></param>
    protected void grid2Bind(string mid)
    {
        // Each id gets its own parameter. For example, "12,15" builds "select * from fileApp where
        // id in (@id0,@id1)" with @id0=12 and @id1=15.
        SqlConnection conn = LDBcon.getcon();
        SqlCommand _cmd = conn.CreateCommand();
        string[] ids = mid.Split(',');
        string[] names = new string[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            names[i] = "@id" + i.ToString();
            _cmd.Parameters.AddWithValue(names[i], ids[i]);
        }
        _cmd.CommandText = string.Format("select * from fileApp where id in ({0})", string.Join(",", names));
        conn.Open();
        // A query error is swallowed and GridView2 keeps what it showed before. The connection is
        // closed either way.
        try
        {
            SqlDataReader _read = _cmd.ExecuteReader();
            GridView2.DataSource = _read;
            GridView2.DataBind();
            _read.Close();
        }
        catch { }
        finally
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Handles one row's checkbox: it adds or removes that id, then rebinds GridView2 with the
    /// remaining ids. When none remain it empties GridView2 instead, since grid2Bind needs at least
    /// one id.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label1.Text = "";
        System.Collections.Generic.List<string> strlst = ViewState["fid"] as System.Collections.Generic.List<string>;
        CheckBox CheckBox1 = ( sender as CheckBox);
        if (CheckBox1.Checked)
        {
            if (!strlst.Contains(CheckBox1.ValidationGroup))
                strlst.Add(CheckBox1.ValidationGroup);
            string mid1 = "";
            foreach (string str1 in strlst)
                mid1 += str1 + ",";
            grid2Bind(mid1.Substring(0, mid1.Length - 1));
        }
        else
        {
            if (strlst.Contains(CheckBox1.ValidationGroup))
                strlst.Remove(CheckBox1.ValidationGroup);
            if (strlst.Count != 0){
                string mid2 = "";
                foreach (string str2 in strlst)
                    mid2 += str2 + ",";
                grid2Bind(mid2.Substring(0, mid2.Length -1));
            }
            else
            {
                GridView2.DataSource = null;
                GridView2.DataBind();
            }
        }
        ViewState["fid"] = strlst;
    }
    
    /// <summary>
    /// Runs after every bind of GridView1, including page changes. It re-ticks rows whose ids are
    /// still selected, so checks survive paging.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        System.Collections.Generic.List<string> strlst = ViewState["fid"] as System.Collections.Generic.List<string>;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            LinkButton lb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
            // Each row's link gets a client-side click script built from its URL-encoded
            // ValidationGroup value and the argument 2.
            lb.OnClientClick = "ssx(" + HttpUtility.UrlEncode(lb.ValidationGroup.ToString().Trim()) + ",2)";

            CheckBox CheckBox2 = (CheckBox)GridView1.Rows[i].FindControl("CheckBox2");
            if (strlst.Contains(CheckBox2.ValidationGroup))
                CheckBox2.Checked = true;
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        TextBox5.Text = "";
        lbl_loginid.Text = "";
        Label1.Text = "";
        System.Collections.Generic.List<string> strlst = ViewState["fid"] as System.Collections.Generic.List<string>;
        // The panel opens only when at least one request is selected.
        if (strlst.Count == 0)
        {
            Label1.Text = "提示：请选择要审批的文件！";
            return;
        }
        Label1.Text = "";
        // Button2 is disabled after a successful run and re-enabled here, so each decision needs
        // the panel reopened.
        Button2.Enabled = true;
        Panel1.Visible = true;
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
       
    }
    /// <summary>
    /// Cancels the decision: clears the selection and note, empties GridView2, rebinds GridView1
    /// and hides the panel. ImageButton1_Click does the same.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        System.Collections.Generic.List<string> strlst = ViewState["fid"] as System.Collections.Generic.List<string>;
        strlst.Clear();
        ViewState["fid"] = strlst;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }

    protected void Button2_Click(object sender, EventArgs e)
    {
        string approverid = "";
        if (Session["loginid"] != null)
        {
            approverid = Session["loginid"].ToString();
        }
        else
        {
            // An expired session stops with an alert before anything is written.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }

        System.Collections.Generic.List<string> strlst = ViewState["fid"] as System.Collections.Generic.List<string>;
        string result = "";
        string _filenos = "";
        string _lender = "";
        string _fname = "";
        // The radio buttons decide the state string written to fileApp. Forwarding also needs a
        // target approver in lbl_loginid, set by gridv_uname_SelectedIndexChanged.
        if (RadioButton1.Checked == true)
            result = "同意";
        else if (RadioButton2.Checked == true)
            result = "不同意";
        else if (RadioButton3.Checked == true)
        {
            if (lbl_loginid.Text == "")
            {
                Label3.Text = "提示：请选择批准人!";
                Label3.Visible = true;
                return;
            }
            result = "转他人";
        }
        // An empty selection resets the panel to its defaults and stops before any database work.
        if (strlst.Count == 0)
        {
            Label1.Text = "提示：请选择要审批的文件！";
            Panel1.Visible = false;
            TextBox3.Text = "";
            RadioButton3.Checked = false;
            RadioButton2.Checked = false;
            RadioButton1.Checked = true;
            return;
        }

        // One connection serves every statement, and each statement commits on its own. If one
        // throws, ids handled earlier keep their changes and the alert shows. Because flag stays
        // false, the selection is kept for another try.
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        SqlCommand sqlcmd0 = null;
        SqlDataReader read = null;
        bool flag = false;
        try
        {
            //将审批状态保存到审批表和文件状态中！
            foreach (string _fids in strlst)
            {
                
                // Reads the requester, file name and file number of this request. They feed the
                // vtfile update, the forwarded copy and the message text.
                sqlcmd0 = new SqlCommand("select lenderId,fname,fileno from fileApp where id=@id", conn);
                sqlcmd0.Parameters.AddWithValue("@id", _fids);
                read = sqlcmd0.ExecuteReader();
                while (read.Read())
                {
                    _lender = Convert.ToString(read[0]).Trim();
                    _fname = Convert.ToString(read[1]).Trim();
                    _filenos = Convert.ToString(read[2]).Trim();
                }
                read.Close();

                // Agreeing records the decision and moves the file itself into the
                // destruction-pending state, matched by file number.
                if (result == "同意")
                {
                    sqlcmd0 = new SqlCommand("update fileApp set state=@state,adate=@adate,leaderReason=@reason where id=@id", conn);
                    sqlcmd0.Parameters.AddWithValue("@state", result);
                    sqlcmd0.Parameters.AddWithValue("@adate", System.DateTime.Now);
                    sqlcmd0.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    sqlcmd0.Parameters.AddWithValue("@id", _fids);
                    sqlcmd0.ExecuteNonQuery();
                    sqlcmd0 = new SqlCommand("update vtfile set filestate='待销毁文件' where fileno=@fileno", conn);
                    sqlcmd0.Parameters.AddWithValue("@fileno", _filenos);
                    sqlcmd0.ExecuteNonQuery();
                }
                else if (result == "转他人")
                {
                    // Forwarding closes this request with the forward state and inserts a fresh
                    // pending destruction request for the chosen approver. The new row has
                    // from_bit=1 and from_id pointing back at the original, and it is what that
                    // approver then sees in GridView1.
                    sqlcmd0 = new SqlCommand("update fileApp set state=@state,adate=@adate,leaderReason=@reason where id=@id", conn);
                    sqlcmd0.Parameters.AddWithValue("@state", result);
                    sqlcmd0.Parameters.AddWithValue("@adate", System.DateTime.Now);
                    sqlcmd0.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    sqlcmd0.Parameters.AddWithValue("@id", _fids);
                    sqlcmd0.ExecuteNonQuery();
                    sqlcmd0 = new SqlCommand("select lenderid from fileapp where id=@id", conn);
                    sqlcmd0.Parameters.AddWithValue("@id", _fids);
                    string lenderid = Convert.ToString(sqlcmd0.ExecuteScalar());
                    sqlcmd0 = new SqlCommand("insert into fileApp (fileno, fname, lenderid,approverid,state,lenderState,cdate,from_bit,from_id) values (@fileno,@fname,@lenderid,@approverid,'待批','销毁',@cdate,1,@fromid)", conn);
                    sqlcmd0.Parameters.AddWithValue("@fileno", _filenos);
                    sqlcmd0.Parameters.AddWithValue("@fname", _fname);
                    sqlcmd0.Parameters.AddWithValue("@lenderid", lenderid);
                    sqlcmd0.Parameters.AddWithValue("@approverid", lbl_loginid.Text.Trim());
                    sqlcmd0.Parameters.AddWithValue("@cdate", System.DateTime.Now);
                    sqlcmd0.Parameters.AddWithValue("@fromid", _fids);
                    sqlcmd0.ExecuteNonQuery();
                }
                else if (result == "不同意")
                {
                    // Refusing only records the decision on the request row.
                    sqlcmd0 = new SqlCommand("update fileApp set state=@state,adate=@adate,leaderReason=@reason where id=@id", conn);
                    sqlcmd0.Parameters.AddWithValue("@state", result);
                    sqlcmd0.Parameters.AddWithValue("@adate", System.DateTime.Now);
                    sqlcmd0.Parameters.AddWithValue("@reason", TextBox3.Text.Trim());
                    sqlcmd0.Parameters.AddWithValue("@id", _fids);
                    sqlcmd0.ExecuteNonQuery();
                }

                // The notice names the file and the decision, and appends the approver's note when
                // one was entered.
                string str = "文件：" + _fname + "销毁审批结果为：" + result + "。";
                if (TextBox3.Text.Trim() != "")
                    str += "审批意见：" + TextBox3.Text.Trim();
                if (result == "转他人")
                {
                    sqlcmd0 = new SqlCommand("insert into msg (receiverId,senderId,topic,contents,cdate,toDo) values (@receiverId,@senderId,@topic,@contents,@cdate,@toDo)", conn);
                    sqlcmd0.Parameters.AddWithValue("@receiverId", lbl_loginid.Text.Trim());
                    sqlcmd0.Parameters.AddWithValue("@senderId", approverid);
                    sqlcmd0.Parameters.AddWithValue("@topic", "文件销毁申请批准通知");
                    sqlcmd0.Parameters.AddWithValue("@contents", "文件：" + _fname + " 已经转交给您批准，请尽快办理。留言内容：" + TextBox3.Text.Trim());
                    sqlcmd0.Parameters.AddWithValue("@cdate", System.DateTime.Now);
                    sqlcmd0.Parameters.AddWithValue("@toDo", 1);
                    sqlcmd0.ExecuteNonQuery();
                    if (chk_email.Checked)
                    {
                        dealEmail(str, lbl_loginid.Text.Trim());
                    }
                }
                else
                {
                    // Otherwise the decision goes back to the requester read at the top of the
                    // loop.
                    sqlcmd0 = new SqlCommand("insert into msg (receiverId,senderId,topic,contents,cdate,toDo) values (@receiverId,@senderId,@topic,@contents,@cdate,@toDo)", conn);
                    sqlcmd0.Parameters.AddWithValue("@receiverId", _lender);
                    sqlcmd0.Parameters.AddWithValue("@senderId", approverid);
                    sqlcmd0.Parameters.AddWithValue("@topic", "文件销毁申请批准通知");
                    sqlcmd0.Parameters.AddWithValue("@contents", str.Trim());
                    sqlcmd0.Parameters.AddWithValue("@cdate", System.DateTime.Now.ToString());
                    sqlcmd0.Parameters.AddWithValue("@toDo", 1);
                    sqlcmd0.ExecuteNonQuery();
                }

            }
            // flag is set only after every id has gone through, and it gates the refresh below.
            flag = true;
            if (result == "转他人")
            {
                Label3.Text = "提示：" + strlst.Count.ToString() + "份文件，成功转给他人批准！";
            }
            else
            {
                Label3.Text = "提示：" + strlst.Count.ToString() + "份文件，批准成功！";
            }

            Label3.Visible = true;
        }
        catch (Exception)
        {
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('提示：审批出错！');</script>", false);
        }
        finally
        {
            if (read != null)
            {
                read.Close();
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        if (flag)
        {
            // Reloads the homeLeft frame as left.aspx?a=1, so its pending counts are recomputed
            // and its second accordion pane opens.
            string strJs = "<script>window.parent['homeLeft'].location='left.aspx?a=1'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", strJs, false);

            RadioButton3.Checked = false;
            RadioButton2.Checked = false;
            RadioButton1.Checked = true;
            TextBox3.Text = "";
            Button2.Enabled = false;
            // Clearing the selection and rebinding drops the decided requests from GridView1,
            // since their state is no longer pending.
            strlst.Clear();
            ViewState["fid"] = strlst;
            grid1Bind();
            
        }
        
    }

    /// <summary>
    /// 处理邮件
    /// </summary>
    protected void dealEmail(string result, string loginid)
    {
        // Every error is swallowed, so a mail failure never reaches Button2_Click's catch and
        // never reverses or reports the approval.
        try
        {
            // Sender address, password and SMTP server come from the XML config at LDBcon.xmlPath.
            // If any is empty, or the sender lacks "@", no mail is sent.
            string techEmail = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techEmail");
            string techPass = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techPass");
            string smtp = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "smtp");
            if (techEmail.Trim() == "" || (!techEmail.Contains("@")) || techPass == "" || smtp == "")
            {
                return;
            }
            //从表中查询收件人的邮件
            string sendtoEmail = queryStr("select email from emailAddr where loginid=@value", loginid);

            if (sendtoEmail != "" && sendtoEmail.Contains("@"))
            {
                string techName = "维通图文档管理系统邮件";
                email.sendEmail(techEmail, techName, techEmail, techPass, sendtoEmail, "文件销毁审批通知", result, smtp);
            }
        }
        catch { }
    }

    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        RadioButton2.Checked = false;
        RadioButton3.Checked = false;
        RadioButton1.Checked = true;
        TextBox3.Text = "";
        System.Collections.Generic.List<string> strlst = ViewState["fid"] as System.Collections.Generic.List<string>;
        strlst.Clear();
        ViewState["fid"] = strlst;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// GridView1_DataBound re-ticks the selected rows after this rebind.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }

    protected void btn_select_Click(object sender, EventArgs e)
    {
        // Lists only active users flagged as approvers as forwarding candidates.
        string sqlstr = "select uid,loginid, uname, dept,company from vtUser where approverYes=1 and state=1";
        SqlDataSource_uname.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource_uname.SelectCommand = sqlstr;
        gridv_uname.DataBind();
        Label3.Visible = false;
        panel_select.Visible = true;


    }

    #region 选择批准人

    protected void gridv_uname_SelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedIndex is -1 when no row is selected, and the picker closes either way.
        int rowsno = gridv_uname.SelectedIndex;
        if (rowsno != -1)
        {
            Label Label_mgrName = new Label();
            Label_mgrName = (Label)gridv_uname.Rows[rowsno].FindControl("lbl_name");
            // The display name goes to TextBox5 and the login id to lbl_loginid, which
            // Button2_Click uses as the new approver and the message receiver.
            TextBox5.Text = Label_mgrName.Text;
            Label_mgrName = (Label)gridv_uname.Rows[rowsno].FindControl("_loginid");
            lbl_loginid.Text = Label_mgrName.Text;
        }
        panel_select.Visible = false;
    }
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        // Closes the picker without changing the chosen approver.
        panel_select.Visible = false;
    }
    
    #endregion
    protected void linkb_checkleaderwords_Click(object sender, EventArgs e)
    {
    }
}
