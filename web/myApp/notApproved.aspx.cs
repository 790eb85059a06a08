/*
 * Lists the session user's files whose approval came back rejected, and lets the user withdraw
 * such a file entirely. Page_Load checks the session and binds the grid once; bindGrid builds a
 * joined vtfile/toapprovefile query for the session loginid and hands it to SqlDataSource1, and
 * the paging handler and a successful delete call it again to refresh. The delete handler first
 * removes the stored file according to its saveWay, then deletes the matching rows of three tables
 * in one transaction, and only after commit writes a log entry and reloads the parent frame. The
 * small protected helpers each run one lookup query and return a single column as a string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Data.Sql;

public partial class myWorks_notApproved : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect ends the response by default, so a request without a session never
        // reaches the binding below.
        if (Session["LoginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        // The grid is bound only on the first request; on postbacks the paging and delete handlers
        // rebind it themselves.
        if (!IsPostBack)
        {
          
            try 
            {
                bindGrid();
            }
            catch 
            {
            }
            
        }
    }

    protected void bindGrid()
    {
        if (Session["loginid"] != null)
        {
            // The query joins the two tables on fileno and keeps rows whose approval record is in
            // either returned state and whose file record is marked as not passed. Single quotes
            // in the loginid are doubled so the value stays inside its string literal. Rows are
            // ordered by the aliased id, which is toapprovefile.id.
            string sqlcmd = "select toapprovefile.id as id,vtfile.id as fid,toapprovefile.fileno as fileno,toapprovefile.leaderid,vtfile.fname as fname,vtfile.version as version,toapprovefile.state as filestate,vtfile.people as people,toapprovefile.leaderword as leaderword from vtfile,toapprovefile where (toapprovefile.state='审核退回 ' or toapprovefile.state='批准退回 ') and vtfile.filestate='审批未通过' and vtfile.loginid='" + Session["loginid"].ToString().Replace("'", "''") + "' and vtfile.fileno=toapprovefile.fileno order by id ";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            // Setting SelectCommand and then calling DataBind makes the data source run this query
            // now, and GridView paging works on the set it returns.
            SqlDataSource1.SelectCommand = sqlcmd;
            GridView1.DataBind();
            

        }
        else
        {
            Response.Redirect("../relogin.aspx");
        }
    }

    /// <summary>
    /// Reads the checker loginid of the file number and turns it into a display name through
    /// common.loginToName; getApprover below does the same for the approver column.
    /// </summary>
    protected string getChecker(object fno)//获取文件签发人
    {
        string sqlcmd = "select checker from vtfile where (fileno='" + fno.ToString().Trim().Replace("'", "''") + "')";
        string logStr = LDBcon.comClassRetStr(sqlcmd, "checker");
        return common.loginToName(logStr);

    }

    protected string getApprover(object fno)//获取文件批准人
    {
        string sqlcmd = "select approver from vtfile where (fileno='" + fno.ToString().Trim().Replace("'", "''") + "')";
        string logStr = LDBcon.comClassRetStr(sqlcmd, "approver");
        return common.loginToName(logStr);

    }

    /// <summary>
    /// Returns the trimmed uname of a loginid; the argument is converted and trimmed before it is
    /// quoted into the lookup.
    /// </summary>
    protected String GetUname(object o)
    {
        string loginid = Convert.ToString(o).Trim();
        string unameStr = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid.Replace("'", "''") + "'", "uname");

        return unameStr.Trim();
    }
    /// <summary>
    /// Returns the trimmed leaderword stored in toApprovefile for a file number.
    /// </summary>
    protected String GetEAword(object o)
    {
        string fno = Convert.ToString(o).Trim();
        return LDBcon.comClassRetStr("select leaderword from toApprovefile where   fileno='" + fno.Replace("'", "''") + "'", "leaderword").Trim();
    }

    /// <summary>
    /// Withdraws one file; the clicked button's CommandName carries the file number.
    /// </summary>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)//取消（删除）文件及记录
    {

        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        SqlConnection Con = LDBcon.getcon();
        System.Data.SqlClient.SqlTransaction myTrans = null;
        SqlCommand myCmd = null;

        // The flag records whether the transaction committed. Logging, the frame reload and the
        // rebind run only when it is true, after the connection has been closed.
        bool isdelete = false;//是否进行删除操作 的标记
        string fno = "";
        string isSaveWay = "";

        try
        {
            Con.Open();
            myTrans = Con.BeginTransaction();
            myCmd = Con.CreateCommand();
            myCmd.Transaction = myTrans;
            ImageButton imgbut = sender as ImageButton;

            fno = imgbut.CommandName.Trim();
            string fnoSql = fno.Replace("'", "''");
            //判断此文件是否在ftp上存储
            isSaveWay = LDBcon.comClassRetStr("select saveWay from vtfile where fileno='" + fnoSql + "'", "saveWay").Trim().ToLower();
            if (isSaveWay == "ftp")
            {
                string musicFileTreeID = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + fnoSql + "'", "treeid");
                string curFtpUrl = LDBcon.comClassRetStr("select ftppath from vtfile where fileno='" + fnoSql + "'", "ftppath");

                // The full FTP address is the root path of the file's tree node, passed through
                // cutftpTail, followed by the stored ftppath.
                curFtpUrl = sysftp.cutftpTail(commons.getTotalPath(musicFileTreeID, "ftp")) + curFtpUrl;//根文件夹地址+文件路径
                sysftp.FtpManager2(curFtpUrl.Trim(), "DeleteFile", Label3, "");

            }

            if (isSaveWay == "folder")
            {
                string musicFileTreeID = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + fnoSql + "'", "treeid");
                string curFtpUrl = LDBcon.comClassRetStr("select fpath from vtfile where fileno='" + fnoSql + "'", "fpath");

                curFtpUrl = sysftp.cutftpTail(commons.getTotalPath(musicFileTreeID, "folder")) + curFtpUrl;//根文件夹地址+文件路径
                // Server.MapPath turns the combined virtual path into a disk path. The physical
                // file is removed before the row deletions, outside the database transaction.
                File.Delete(Server.MapPath(curFtpUrl));

            }

            // One @fno parameter is added once and reused by all three DELETE statements, because
            // only CommandText changes between executions.
            myCmd.Parameters.AddWithValue("@fno", fno);

            myCmd.CommandText = "delete from vtfile where fileno=@fno";
            myCmd.ExecuteNonQuery();

            myCmd.CommandText = "delete from toapproveFile where fileno=@fno";
            myCmd.ExecuteNonQuery();

            myCmd.CommandText = "delete from noRightFile where fileno=@fno";
            myCmd.ExecuteNonQuery();

            isdelete = true;
            // Commit is reached only after all three deletes succeed; any exception jumps to the
            // catch, which rolls all three back and shows the failure text.
            myTrans.Commit();
        }
        catch
        {
            lbl_state.Text = "删除记录操作失败!";
            isdelete = false;
            myTrans.Rollback();
        }
        finally
        {
            Con.Close();
        }

        if (isdelete)
        {

            // The display name for the log entry is looked up by the session loginid.
            string username = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");


            string fip = "";
            fip = Request.ServerVariables["REMOTE_ADDR"];

            // The log entry records the file number and the client address taken from REMOTE_ADDR.
            BelveTia.insertvtLog(username, "删除文件记录及文件：文件编号： " + fno, "文件退回操作", DateTime.Now, fip);

            // Reloads the frame named homeLeft with appleft.aspx. Registering the script through
            // ScriptManager also covers partial postbacks.
            string tempJS = "<script>window.parent['homeLeft'].location='appleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", tempJS, false);


            lbl_state.Text = "删除记录操作成功!";
            bindGrid();
        }


    }
    /// <summary>
    /// The data source's query is set in code, so each page change has to rebind through bindGrid.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        bindGrid();
    }

    /// <summary>
    /// Forwards to sendMsg only for the two pending states; any other fstate sends nothing.
    /// </summary>
    protected void sendMsgToChecker(string logid, string fstate, string loginList, string fname)
    {
        if (fstate == "待审核文件")
        {
            sendMsg(logid, loginList, "待审核文件", fname);//发 审核人 msg
            return;
        }
        if (fstate == "待批准文件")
        {
            sendMsg(logid, loginList, "待批准文件", fname);//发批准人 msg
            return;
        }



    }

    protected void sendMsg(string logid, string loginList, string fstate, string fname)
    {

        // The separator is ';' if the list contains one, otherwise '>', otherwise '$'. Split
        // replaces the 20-element array.
        string[] loginlistArr = new string[20];
        char splitStr = '$';
        //分割符号
        if (loginList.Contains(";"))
        {
            splitStr = ';';
        }
        else if (loginList.Contains(">"))
        {
            splitStr = '>';
        }

        string msgTitle = "";
        string fstateFlag = "";//标记待处理文件的状态

        // The title and the verb in the message body follow fstate; any other value leaves both
        // empty.
        if (fstate == "待审核文件")
        {
            msgTitle = "文件审核通知";
            fstateFlag = "审核";
        }
        else if (fstate == "待批准文件")
        {
            msgTitle = "文件批准通知";
            fstateFlag = "批准";
        }

        // Example: "u1; ;u2" yields two messages, because blank entries are skipped and each
        // recipient is trimmed.
        if (splitStr == ';')
        {

            loginlistArr = loginList.Split(splitStr);

            foreach (string tmpa in loginlistArr)
            {
                if (tmpa.Trim() != "")
                {
                    email.sendSystemMsg(tmpa.Trim(), logid, msgTitle, "文件：" + fname + "已经创建成功，请您尽快" + fstateFlag + "。", DateTime.Now, 1);
                }
            }
            return;
        }



        if (splitStr == '>')
        {
            loginlistArr = loginList.Split(splitStr);
            foreach (string tmpa in loginlistArr)
            {

                if (tmpa.Trim() != "")
                {
                    if (tmpa.Trim() != "")
                    {
                        email.sendSystemMsg(tmpa.Trim(), logid, msgTitle, "文件：" + fname + "已经创建成功，请您尽快" + fstateFlag + "。", DateTime.Now, 1);
                    }

                    return;
                }
            }


            return;
        }
        //说明只有一个 审核人$批准人 
        if (loginList.Trim() != "")
        {
            email.sendSystemMsg(loginList.Trim(), logid, msgTitle, "文件：" + fname + "已经创建成功，请您尽快" + fstateFlag + "。", DateTime.Now, 1);
        }

        return;
    }

    /// <summary>
    /// ValidationGroup carries a per-row value here. Each row's first link calls px with that value
    /// URL-encoded and 1, and the second link passes 2. For example, a value of 12 gives px(12,1).
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {

        int v = GridView1.Rows.Count;
        for (int rn = 0; rn < v; rn++)
        {
            LinkButton linkBT = (LinkButton)GridView1.Rows[rn].FindControl("linkb_checkleaderwords");
            linkBT.OnClientClick = "px(" + HttpUtility.UrlEncode(linkBT.ValidationGroup.ToString().Trim()) + ",1)";

            linkBT = (LinkButton)GridView1.Rows[rn].FindControl("linkb_checkleaderwords2");
            linkBT.OnClientClick = "px(" + HttpUtility.UrlEncode(linkBT.ValidationGroup.ToString().Trim()) + ",2)";
        }
    }
}
