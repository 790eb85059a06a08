/*
 * Lets a logged-in reviewer list the files waiting for their review, pick some and record an
 * agree, disagree or forward decision on them. grid1Bind fills GridView1 with the reviewer's
 * pending toapproveFile rows. The row and select-all checkboxes keep the chosen toapproveFile ids
 * in a List<string> held in ViewState["mid"], and grid2Bind shows those rows in GridView2. Button1
 * opens the decision panel, and Button2 turns the radio choice into a result for dealRead, which
 * walks GridView2, updates vtFile and toapproveFile, queues the next step and sends notices. The
 * selection list is emptied after each submission or cancel, and GridView1_DataBound re-ticks rows
 * still in it so choices survive paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class myWorks_toCheck : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect(string) ends the response by default, so a request without a session
        // does not reach the code below.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
         
        // On first load the selection list is created and stored, and every handler that casts
        // ViewState["mid"] later depends on it existing.
        if (!IsPostBack)
        {   
           this.CheckBox09.Checked=true;
            List<string> list = new List<string>();
            this.ViewState["mid"] = list;
            grid1Bind();
            
        }
        
    }
    /// <summary>
    /// Binds GridView1 to rows of toapproveFile joined to vtFile on fileno, where leaderid is the
    /// session user and the state is the pending value, newest toapproveFile id first. It is called
    /// on first load, on cancel, on paging and after a successful submission.
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] != null)
        {
            string lgid = Session["loginID"].ToString().Trim(); 
            string strsql0 = "SELECT toapprovefile.id ,vtfile.id as fid, vtfile. fileno, fname, sector, people, fileState, version, vtFile.cdate,vtfile.loginid FROM vtFile,toapproveFile WHERE ((leaderid=@leaderid and toapproveFile.state='待审')   and (vtfile.fileno=toapproveFile.fileno) ) ORDER BY toapproveFile.id DESC";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = strsql0;
            // Clearing first stops repeated calls from adding a second leaderid parameter.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectParameters.Add("leaderid", lgid);
            GridView1.DataBind();   
        }
    }
    //选择用户
    protected void btn_select_Click(object sender, EventArgs e)
    {
        // Loads users with approverYes=1 and state=1 into the picker grid and shows its panel. It
        // also hides Label3, so an earlier "choose a reviewer" prompt disappears.
        string strSql = "select uid,loginid, uname, dept,company from vtUser where approverYes=1 and state=1";
        SqlDataSource_uname.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource_uname.SelectCommand = strSql;
        gridv_uname.DataBind();
        Label3.Visible = false;
        panel_select.Visible = true;
    }
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        // Closes the picker without touching TextBox5 or lbl_loginid.
        panel_select.Visible = false;
    }
    protected void gridv_uname_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The display name goes to TextBox5, which Button2_Click checks before forwarding. The
        // login id goes to lbl_loginid, which dealRead uses as the new reviewer. With no selection
        // (-1) the panel still closes.
        int lv_idx = gridv_uname.SelectedIndex;
        if (lv_idx != -1)
        {
            Label l = new Label();
            l = (Label)gridv_uname.Rows[lv_idx].FindControl("lbl_name");
            TextBox5.Text = l.Text;
            l = (Label)gridv_uname.Rows[lv_idx].FindControl("_loginid");
            lbl_loginid.Text = l.Text;
        }
        panel_select.Visible = false;
    }
    //取出审核人的名字
    protected string getUname(object lgid)
    {
        // Returns the user's uname, or an empty string when retField finds no row.
        return retField("select uname from vtuser where loginid=@loginid", "uname", "@loginid", lgid.ToString());
    }
    /// <summary>
    /// Reads vtfile.checker for the file number and passes the raw value through
    /// common.loginToName. An unknown file gives an empty input.
    /// </summary>
    protected string getChecker(object fno)
    {
        string ret="";
        ret = retField("select checker from vtfile where (fileno=@fileno)", "checker", "@fileno", fno.ToString().Trim());
        return common.loginToName(ret);
        
    }
    /// <summary>
    /// Looks up the vtfile id for a file number and builds the document link from it with
    /// commons._openDocpage.
    /// </summary>
    protected string getUrl(object fno)
    {
       string s=retField("select id from vtfile where fileno=@fileno", "id", "@fileno", fno.ToString().Trim());
       return commons._openDocpage(s);
    }
    /// <summary>
    /// Opens its own connection for each call, runs one parameterized query and returns the named
    /// column of the first row as a string. It returns "" when there is no row, and
    /// Convert.ToString also gives "" for DBNull. Errors propagate to the caller, and the
    /// connection is closed either way. dealRead calls it while its own connection is open, so a
    /// second connection is used.
    /// </summary>
    private static string retField(string sql, string column, string paramName, object value)
    {
        SqlConnection conn = LDBcon.getcon();
        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.AddWithValue(paramName, value);
            SqlDataReader dr = cmd.ExecuteReader();
            string ret = dr.Read() ? Convert.ToString(dr[column]) : "";
            dr.Close();
            return ret;
        }
        finally
        {
            conn.Close();
        }
    }
    //提交审核结果
    protected void Button1_Click(object sender, EventArgs e)
    {
        // With an empty selection it only shows the prompt. Otherwise it resets the choice to the
        // first radio button, enables Button2 and opens Panel1 for the decision.
        List<string> l = this.ViewState["mid"] as List<string>;
        if (l.Count == 0)
        {
            Label2.Visible = true;
            Label2.Text = "提示：请选择要审核的文件！";
            return;
        }
        else
        {
                   this.RadioButton2.Checked = false;
                    this.RadioButton1.Checked = true;
            Label2.Text = "";
            Button2.Enabled = true;
            Panel1.Visible = true;
        }
    }
    #region 表格对象中的操作
    protected string getFileid(object id)
    {
        // Unlike getUrl, this takes the vtfile id directly, so no lookup by file number is needed.
        return commons._openDocpage(id.ToString());
    }
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // Cancel: resets the decision inputs, empties the selection, clears GridView2 and rebinds
        // GridView1. Because the list is empty, GridView1_DataBound leaves every row unticked.
        this.RadioButton2.Checked = false;
        this.RadioButton1.Checked = true;
        TextBox3.Text = "";

        List<string> l = this.ViewState["mid"] as List<string>;
        l.Clear();
        this.ViewState["mid"] = l;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    //控制选中的项目
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        // Per-row checkbox handler. Each checkbox carries its toapproveFile id in ValidationGroup.
        // Checking adds the trimmed id when absent and rebinds GridView2 with the whole list.
        // Unchecking removes it and rebinds, or clears GridView2 when nothing is left.
        Label2.Visible = false;
        List<string> l = this.ViewState["mid"] as List<string>;
        CheckBox cb = sender as CheckBox;
        if (cb.Checked)
        {
            if (!l.Contains(((CheckBox)cb).ValidationGroup.Trim()))
            {
                l.Add(((CheckBox)cb).ValidationGroup.Trim());
                // Joining builds a trailing comma that Substring drops, e.g. ["12","15"] gives
                // "12,15," and then "12,15".
                string strArr = "";
                foreach (string item in l)
                {
                    strArr = strArr + item + ",";
                }
                this.ViewState["mid"] = l;
                grid2Bind(strArr.Substring(0, strArr.Length - 1));
            }
        }
        else
        {
            if (l.Contains(((CheckBox)cb).ValidationGroup))
            {
                l.Remove(((CheckBox)cb).ValidationGroup);
            }
            // An empty list would make Substring(0, -1) throw, so the grid is cleared directly
            // instead.
            if (l.Count != 0)
            {
                string strArr = "";
                foreach (string item in l)
                {
                    strArr = strArr + item + ",";
                }
                this.ViewState["mid"] = l;
                grid2Bind(strArr.Substring(0, strArr.Length - 1));
            }
            else
            {
                this.GridView2.DataSource = null;
                this.GridView2.DataBind();
            }
        }

    }
    protected void grid2Bind(string mid)
    {
        SqlConnection conn = LDBcon.getcon();
        SqlCommand comm = conn.CreateCommand();
        conn.Open();
        try
        {
            string[] ids = mid.Split(',');
            string[] names = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                names[i] = "@id" + i;
                comm.Parameters.AddWithValue(names[i], ids[i].Trim());
            }
            comm.CommandText = string.Format("select  toapprovefile.id as id,  vtfile.fileno, vtfile.fname,vtfile.people, vtfile.filestate,vtfile.version,vtfile.cdate from vtfile, toapprovefile where (vtfile.fileno=toapprovefile.fileno) and toapprovefile.id in ({0})", string.Join(",", names));

            SqlDataReader dr = comm.ExecuteReader();
            // DataBind reads every row from the open reader, so the reader is closed only after
            // binding.
            GridView2.DataSource = dr;
            GridView2.DataBind();

            dr.Close();
        }
        catch (Exception e)
        {

        }

        finally
        {
            conn.Close();
        }
    }

    #endregion
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        // Select-all for the current GridView1 page only. Ids picked on other pages stay in the
        // list. Setting Checked in code raises no CheckedChanged for the rows, so the list is
        // updated here directly. The lookup uses the Label1 text in column 1, which must match the
        // id carried in CheckBox3's ValidationGroup.
        Label2.Visible = false;
        int n = GridView1.Rows.Count;
        CheckBox cb = sender as CheckBox;
        for (int i = 0; i < n; i++)
        {
            CheckBox c1 = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
            c1.Checked = cb.Checked;
        }
        List<string> l = this.ViewState["mid"] as List<string>;
        if (cb.Checked)
        {
            if (n != 0)
            {
                for (int i = 0; i < n; i++)
                {

                    Label b = GridView1.Rows[i].Cells[1].FindControl("Label1") as Label;
                    if (!l.Contains(b.Text))
                    {
                        l.Add(b.Text);
                    }
                }
                string strArr = "";
                foreach (string item in l)
                {
                    strArr = strArr + item + ",";
                }
                this.ViewState["mid"] = l;
                grid2Bind(strArr.Substring(0, strArr.Length - 1));
            }
        }
        else
        {

            // With no rows on the page nothing changes, not even GridView2.
            if (n != 0)
            {
                for (int i = 0; i < n; i++)
                {

                    Label b = GridView1.Rows[i].Cells[1].FindControl("Label1") as Label;
                    if (l.Contains(b.Text))
                    {
                        l.Remove(b.Text);
                    }
                }
                if (l.Count != 0)
                {
                    string strArr = "";
                    foreach (string item in l)
                    {
                        strArr = strArr + item + ",";
                    }
                    this.ViewState["mid"] = l;
                    grid2Bind(strArr.Substring(0, strArr.Length - 1));
                }
                else
                {
                    this.GridView2.DataSource = null;
                    this.GridView2.DataBind();
                }
            }
        }
      
    }
    protected void CheckBox09_CheckedChanged(object sender, EventArgs e)
    {
        // Ticking this box only hides the Label3 prompt.
        if (CheckBox09.Checked)
        {
            Label3.Visible = false;
        }
    }
    protected void CheckBox10_CheckedChanged(object sender, EventArgs e)
    {
        // Besides hiding the prompt, this box's state is read by dealRead to decide the email flag
        // for approver notices.
        if (CheckBox10.Checked)
        {
            Label3.Visible = false;
        }
    }

    protected void Button2_Click(object sender, EventArgs e)
    {
        // Maps the chosen radio button to a result for dealRead. The forward choice needs a
        // reviewer picked through the picker, judged by TextBox5. If no radio button is checked
        // nothing happens. The second argument is overwritten inside dealRead.
        List<string> l = this.ViewState["mid"] as List<string>;
        if (l.Count != 0)
        {
            if (RadioButton1.Checked)
            {
                dealRead("同意", "");
               
            }
            else if (RadioButton2.Checked)
            {
                dealRead("不同意", "");
               
            }
            else if (RadioButton3.Checked)
            {
               
                if (TextBox5.Text == "")
                {
                    Label3.Text = "提示：请选择审核人！";
                    Label3.Visible = true;
                    return;
                }
               
                dealRead("转他人", "");
                
            }
            
        }
        else
        {
            Label2.Visible = true;
        }
    }
    /// <summary>
    /// Applies one decision to every row in GridView2, using one open connection for its own
    /// commands. retField and the helpers run their own queries separately. Each statement commits
    /// on its own, so an exception stops the loop, shows the error prompt and keeps the changes
    /// already made for earlier rows.
    /// </summary>
    protected void dealRead(string result,string mid)
    {
        string lgid = "";
        if (Session["loginid"] != null)
        {
            lgid = Session["loginid"].ToString();
        }
        else
        {
            // An expired session shows an alert and returns before any database change.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>alert('您的会话已经过期！');</script>", false);
            return;
        }
        string uname = retField("select uname from vtuser where loginid=@loginid", "uname", "@loginid", lgid);
        string fileno = "";   //从toApproveFile中查出
        string fname = "";
        string fversion = "";
        string treeid = "";
        string creator = "";
        string checker = "";
        string approver = "";
        bool fromBit = false;
        string fileState = "";
        string msg = "";
        // When the config element reads "true", ignoring case and spaces, agreeing puts the file
        // straight into the archived state and skips queuing an approver.
        string asonReedFile=vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"asonfileaftercheck").Trim().ToLower();
        // Only the agree and disagree branches below write this value to vtFile.
        if (result == "同意")
        {
            if (asonReedFile == "true")
                fileState = "已归档文件";
            else
                fileState = "待批准文件";
        }
        else if (result == "不同意")
        {
            fileState = "审批未通过";
        }
        else if (result == "转他人")
        {
            fileState = "待审核文件";
        }
       
        SqlConnection _conn = LDBcon.getcon();
        SqlCommand comm=null ;
        SqlDataReader dr=null;

        bool suc = false;
        bool asonSendEmail2File = false;
         bool ck_from = false;
         string fromLoginid = "";
        // Passed on to common.sendApproverMsgEmail as its email flag.
        if (CheckBox10.Checked)
        {
            asonSendEmail2File = true;
        }
        
        try
        { 
          _conn.Open();
          // Holds the toapproveFile id of the current row. Rows with a blank id, or with no joined
          // vtFile row, are skipped.
          mid = "";  //实际上是：toapprovefile.id
          //从toapprovefile中查出
          for (int i = 0; i < GridView2.Rows.Count; i++)
        {

             Label b = (Label)GridView2.Rows[i].FindControl("lbl_id");
            mid = b.Text.Trim();
             if (mid == "")
             {
                 continue;
             }
             // from_bit is set to 1 on rows created by the forward branch below, so here it tells
             // whether this review was forwarded.
             comm = new SqlCommand("select vtfile.fileno,vtfile.fname ,treeid,loginid,checker,approver,from_bit from vtFile,toapprovefile where toapprovefile.id=@id and (vtfile.fileno=toapprovefile.fileno )", _conn);
             comm.Parameters.AddWithValue("@id", mid.Trim());
             dr = comm.ExecuteReader();
             if (dr.Read())
             {
                 fileno = Convert.ToString(dr["fileno"]).Trim();

                 fname=Convert.ToString(dr["fname"]).Trim();
                 treeid =Convert.ToString(dr["treeid"]).Trim();
                 creator=Convert.ToString(dr["loginid"]).Trim();
                 checker = Convert.ToString(dr["checker"]).Trim();
                 approver = Convert.ToString(dr["approver"]).Trim();
                
                 ck_from =Convert.ToBoolean(dr["from_bit"]);
                 // The reader is closed before other commands run on the same connection, because
                 // it allows only one open reader at a time.
                 dr.Close();
             }
             else
             {
                 dr.Close();
                 continue;
             }
             if (result == "同意")  //  审核“同意”

             {//如果下一个审核人是用户谁先点谁算
                 // A checker list containing '>' is handled as a chain. This row is marked agreed,
                 // then the next reviewer is looked up. For a forwarded row, the position in the
                 // chain comes from common.findTrans_loginid(mid) rather than the current user.
                 if (checker.Contains(">"))
                 {
                     comm = new SqlCommand("update toapprovefile set state = '审核同意' , leaderword= @leaderword,udate='" + DateTime.Now + "' where id =@id", _conn);
                     comm.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                     comm.Parameters.AddWithValue("@id", mid);
                     comm.ExecuteNonQuery();
                     string nextID = "";
                     if (ck_from)
                     {
                       fromLoginid = common.findTrans_loginid(mid);
                       nextID = common.findNextLoginid(checker, fromLoginid, '>');//下一个审核人
                     }
                     else
                     {

                         nextID = common.findNextLoginid(checker, lgid, '>');//下一个审核人
                     }
                     // With no next reviewer the file gets its final state, and unless archiving
                     // on check is set, a pending-approval row is added for the approver, who is
                     // then notified. Otherwise a new pending row goes to the next reviewer, who
                     // is notified instead.
                     if (nextID == "")//说明没都审核完了
                     {
                         comm = new SqlCommand("update vtFile set fileState=@fileState where fileno =@fileno", _conn);
                         comm.Parameters.AddWithValue("@fileState", fileState);
                         comm.Parameters.AddWithValue("@fileno", fileno);
                         comm.ExecuteNonQuery();

                         if (asonReedFile != "true")
                         {
                             common.addToApproveFile(fileno, approver, "待批", _conn);

                             msg = string.Format("文件：{0} 已经审核通过，请尽快批准。",  fname);

                             common.sendApproverMsgEmail(msg, "文件审核通知", approver, lgid, Server.MapPath(LDBcon.xmlPath), asonSendEmail2File);  //配置文件控制是否发email
                         }
                     }
                     else
                     {
                         comm = new SqlCommand("insert into toapproveFile ( fileno, leaderid, state, cdate) values (@fileno,@leaderid,'待审','" + DateTime.Now + "')", _conn);
                         comm.Parameters.AddWithValue("@fileno", fileno);
                         comm.Parameters.AddWithValue("@leaderid", nextID);
                         comm.ExecuteNonQuery();

                         msg = string.Format("文件：{0} 请你审核，望尽快办理。",fname);

                         common.sendApproverMsgEmail(msg, "文件审核通知", nextID, lgid, Server.MapPath(LDBcon.xmlPath), asonSendEmail2File);  //配置文件控制是否发email
                     }
                     // The creator is notified, and so is the tree's file administrator unless
                     // that value is empty or equals the creator, ignoring case.
                     msg = string.Format("文件：{0} 已经:{1}审核通过。审核意见：{2}", fname, uname, TextBox3.Text.Trim());
                     if (creator != "")
                     {
                         email.sendSystemMsg(creator, lgid, "文件审核通知", msg, DateTime.Now, 0);//直接发消息
                     }
                     //给文件的管理员也发一个消息
                     string fileAdmin = retField("select fileadministrator from vttree where treeid=@treeid", "fileadministrator", "@treeid", treeid);
                     if (fileAdmin.ToLower() != creator.ToLower() && fileAdmin !="")
                     {
                         email.sendSystemMsg(fileAdmin, lgid, "文件审核通知", msg, DateTime.Now, 0);
                     }
                 }
                 //如果下一个审核人是组，
                 else if (checker.Contains(";"))
                 {
                     // A list containing ';' is a group. The count runs before this row is marked
                     // agreed, so it still includes this row. For example, with three members
                     // pending the first to agree sees 3 and the file state stays, while the last
                     // sees 1 and finishes the file.
                     int ct = Convert.ToInt32(retField("select count(id) as countid from toapprovefile where fileno=@fileno and state='待审' ", "countid", "@fileno", fileno));
                     if (ct<=1)//只有一个待审核
                     { 
                         //更新审批状态，改为已经审批待批准
                         comm = new SqlCommand("update vtFile set fileState=@fileState where fileno =@fileno", _conn);
                         comm.Parameters.AddWithValue("@fileState", fileState);
                         comm.Parameters.AddWithValue("@fileno", fileno);
                         comm.ExecuteNonQuery();
                         if (asonReedFile != "true")
                         {
                             common.addToApproveFile(fileno, approver, "待批", _conn);

                             msg = string.Format("文件：{0}已经审核通过，请尽快批准.", fname);

                             common.sendApproverMsgEmail(msg, "文件审核通知", approver, lgid, Server.MapPath(LDBcon.xmlPath), asonSendEmail2File);  //配置文件控制是否发email
                         }
                     }
                     comm = new SqlCommand("update toapprovefile set state = '审核同意' , leaderword= @leaderword,udate='" + DateTime.Now + "' where id =@id", _conn);
                     comm.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                     comm.Parameters.AddWithValue("@id", mid);
                     comm.ExecuteNonQuery();

                     msg = string.Format("文件：{0}已经:{1}审核通过。审核意见：{2}", fname, uname, TextBox3.Text.Trim());
                     if (creator != "")
                     {
                         email.sendSystemMsg(creator, lgid, "文件审核通知", msg, DateTime.Now, 0);//直接发消息
                     }
                     //给文件的管理员也发一个消息
                     string fileAdmin = retField("select fileadministrator from vttree where treeid=@treeid", "fileadministrator", "@treeid", treeid);
                     if (fileAdmin.ToLower() != creator.ToLower() && fileAdmin!="")
                     {
                         email.sendSystemMsg(fileAdmin, lgid, "文件审核通知", msg, DateTime.Now, 0);
                     }
                 }
                 else
                 {//直接审核结束
                     // Neither '>' nor ';': a single reviewer, so agreeing finishes the review at
                     // once.
                     comm = new SqlCommand("update vtFile set fileState=@fileState where fileno =@fileno", _conn);
                     comm.Parameters.AddWithValue("@fileState", fileState);
                     comm.Parameters.AddWithValue("@fileno", fileno);
                     comm.ExecuteNonQuery();

                     comm = new SqlCommand("update toapprovefile set state = '审核同意' , leaderword= @leaderword,udate='" + DateTime.Now + "' where id =@id", _conn);
                     comm.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                     comm.Parameters.AddWithValue("@id", mid);
                     comm.ExecuteNonQuery();
                     if (asonReedFile != "true")
                     {
                         common.addToApproveFile(fileno, approver, "待批", _conn);

                         msg = string.Format("文件：{0}已经审核通过，请尽快批准.", fname);

                         common.sendApproverMsgEmail(msg, "文件审核通知", approver,lgid, Server.MapPath(LDBcon.xmlPath), asonSendEmail2File);  //配置文件控制是否发email
                         
                     }
                     msg = string.Format("文件：{0}已经:{1}审核通过。审核意见：{2}", fname, uname, TextBox3.Text.Trim());
                     if (creator != "")
                     {
                         email.sendSystemMsg(creator, lgid, "文件审核通知", msg, DateTime.Now, 0);//直接发消息
                     }
                     //给文件的管理员也发一个消息
                     string fileAdmin = retField("select fileadministrator from vttree where treeid=@treeid", "fileadministrator", "@treeid", treeid);
                     if (fileAdmin.ToLower() != creator.ToLower() && fileAdmin!="")
                     {
                         email.sendSystemMsg(fileAdmin, lgid, "文件审核通知", msg, DateTime.Now, 0);
                     }

                 }
             }
             else if (result == "不同意")
             {
                 // Disagree: the file gets the failed state and this row is marked returned. Only
                 // then are the remaining pending rows for the same file set to the stopped state,
                 // so other group members lose it from their lists while this row keeps its
                 // returned state.
                 comm = new SqlCommand("update vtFile set fileState=@fileState where fileno =@fileno", _conn);
                 comm.Parameters.AddWithValue("@fileState", fileState);
                 comm.Parameters.AddWithValue("@fileno", fileno);
                 comm.ExecuteNonQuery();

                 comm = new SqlCommand("update toapprovefile set state='审核退回' , leaderword=@leaderword,udate='" + DateTime.Now + "' where id=@id", _conn);
                 comm.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                 comm.Parameters.AddWithValue("@id", mid);
                 comm.ExecuteNonQuery();
                 comm = new SqlCommand("update toapprovefile set state='中止',udate='"+DateTime.Now+"' where fileno=@fileno and ( state='待审')", _conn);
                 comm.Parameters.AddWithValue("@fileno", fileno);
                 comm.ExecuteNonQuery();
                 msg = string.Format("文件：{0}已经:{1}审核,结果未通过。审核意见：{2}", fname, uname, TextBox3.Text.Trim());
               
                 if (creator != "")
                 {
                     email.sendSystemMsg(creator, lgid, "文件审核通知", msg, DateTime.Now, 0);//直接发消息
                 }
                 //给文件的管理员也发一个消息
                 string fileAdmin = retField("select fileadministrator from vttree where treeid=@treeid", "fileadministrator", "@treeid", treeid);
                 if (fileAdmin.ToLower() != creator.ToLower() && fileAdmin != "")
                 {
                     email.sendSystemMsg(fileAdmin, lgid, "文件审核通知", msg, DateTime.Now, 0);
                 }
             }
             else if (result == "转他人")
             {
                 // Forward: this row is marked forwarded and a pending row is inserted for
                 // lbl_loginid with from_bit=1 and from_id set to this row's id. When the new
                 // reviewer agrees, the chain resumes from there. vtFile's state is not changed,
                 // and both the creator and the new reviewer are messaged.
                 comm = new SqlCommand("update toapprovefile set state='审核转他人' ,leaderword=@leaderword, udate='" + DateTime.Now + "' where id=@id", _conn);
                 comm.Parameters.AddWithValue("@leaderword", TextBox3.Text.Trim());
                 comm.Parameters.AddWithValue("@id", mid);
                 comm.ExecuteNonQuery();
                 comm = new SqlCommand("insert into toapproveFile ( fileno, leaderid, state, cdate,from_bit,from_id) values (@fileno,@leaderid,'待审','" + DateTime.Now + "',1,@fromid)", _conn);
                 comm.Parameters.AddWithValue("@fileno", fileno);
                 comm.Parameters.AddWithValue("@leaderid", lbl_loginid.Text.Trim());
                 comm.Parameters.AddWithValue("@fromid", mid);

                 comm.ExecuteNonQuery();

                 msg = string.Format("文件：{0}已经转给:{1}审核。意见：{2}", fname, TextBox5.Text.Trim(), TextBox3.Text.Trim());
                 if (creator != "")
                 {
                     email.sendSystemMsg(creator, lgid, "文件审核通知", msg, DateTime.Now, 0);//直接发消息
                 }
                 msg = string.Format("文件：{0}已经由:{1} 转给您审核。意见：{2}", fname, uname, TextBox3.Text.Trim());
                 email.sendSystemMsg(lbl_loginid.Text.Trim(), lgid, "文件审核通知", msg, DateTime.Now, 0);//直接发消息
             }

          }
          if (result == "同意")
          {
              // The count is GridView2's row total, which includes any rows skipped above.
              Label3.Text = "提示：" + GridView2.Rows.Count.ToString() + "份文件审核成功！";
              Label3.Visible = true;
          }
          else if (result == "不同意")
          {
              Label3.Text = "提示：" + GridView2.Rows.Count.ToString() + "份文件审核退回！";
              Label3.Visible = true;
          }
          else if (result == "转他人")
          {
              Label3.Text = "提示：" + GridView2.Rows.Count.ToString() + "份文件审核转他人！";
              Label3.Visible = true;
          }
          suc = true;
          // Reloads the parent window's homeLeft frame with left.aspx?a=1.
          msg = "<script>window.parent['homeLeft'].location='left.aspx?a=1'</script>";
          ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", msg, false);
        }
        catch (Exception e)
        {
            // Any error ends processing with a generic prompt. suc stays false, so both grids keep
            // their current contents.
            Label3.Text = "提示：" + "审核出错！" ;
            Label3.Visible = true;
            suc = false;
        }
        finally
        {
            _conn.Close();
        }
        // Whatever the outcome, the submit button is disabled and the selection emptied. Only on
        // success are GridView1 rebound and GridView2 cleared.
        Button2.Enabled = false;
        List<string> l1 = new List<string>();
        this.ViewState["mid"] = l1;
        if (suc)
        {
            grid1Bind();
            GridView2.DataSource = null;
            GridView2.DataBind();
        }
      
    }
    protected void Button3_Click1(object sender, EventArgs e)
    {
        // Same reset as ImageButton1_Click.
        this.RadioButton2.Checked = false;
        this.RadioButton1.Checked = true;
        TextBox3.Text="";
  
        List<string> l = this.ViewState["mid"] as List<string>;
        l.Clear();
        this.ViewState["mid"] = l;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// Runs after each bind of GridView1. It wires each row's link to call the client function sx
    /// with the URL-encoded ValidationGroup value and 1. It then re-ticks CheckBox3 on rows whose
    /// Label1 id is still in the selection, so choices survive paging and rebinding.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        int n = GridView1.Rows.Count;
        for (int i = 0; i < n; i++)
        {

            LinkButton lk = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
           
          lk.OnClientClick = "sx(" + HttpUtility.UrlEncode(lk.ValidationGroup.ToString().Trim()) + ",1)";  
        }
        if (this.ViewState["mid"] != null)
        {
             List<string> l = this.ViewState["mid"] as List<string>;
             if (l.Count != 0)
             {
                 if (n != 0)
                 {
                     for (int i = 0; i < n; i++)
                     {

                         Label b = GridView1.Rows[i].Cells[1].FindControl("Label1") as Label;
                         if (l.Contains(b.Text))
                         {
                             CheckBox cb = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
                             cb.Checked = true;
                         }
                     }

                 }
             }
        }
     
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Rebinding shows the new page, and GridView1_DataBound then restores the ticks from the
        // selection list.
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
}
