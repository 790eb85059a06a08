/*
 * Lets a user attach one BOM file to the document named by the "fileno" query value. On first load
 * the page shows the document number and name. It then looks up the role of the session's login
 * and the document's tree node, and reads the "Adds" flag for that pair; when the flag is false it
 * shows a message and writes a script that closes the window. The upload handler repeats the
 * session and permission checks and refuses when a bom row already exists for the number.
 * Otherwise it inserts the posted file's bytes into the bom table inside a serializable
 * transaction, committing on success and rolling back on any exception.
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

public class Document_addBom : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.HtmlControls.HtmlInputFile File1;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Button Button3;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected string defaultAttSaveIn = "database";

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil; null is returned unchanged.
    /// </summary>
    protected static string sqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Session["loginid"] == null)
            {
                Label3.Text = "您的会话已经过期！";
                Label3.Visible = true;
                return;
            }

            string loginid = Session["loginid"].ToString().Trim();
            string fileno = HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim());
            // The document's tree node id, which together with the role id selects the
            // vtfile_power row below.
            int parentNodeNumber = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlText(fileno) + "'", "treeid");

            Radio1.Checked = true;
            // Any failing lookup is swallowed by the empty catch, so the labels may stay partly
            // filled and no permission message is shown.
            try
            {
                Label1.Text = fileno;
                Label2.Text = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlText(fileno) + "'", "fname");

                int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlText(loginid) + "'", "roleid");
                bool res = LDBcon.comClassRetBool("select Adds from vtfile_power where treeid=" + parentNodeNumber + " and roleid=" + roleid, "Adds");
                if (res == false)
                {
                    commons.MsgBox("您没有添加BOM表文件的权限 ！");
                    Response.Write("<script>");
                    Response.Write("window.close();");
                    Response.Write("</script>");
                }
            }
            catch { }
        }

        // Set on every request, including postbacks, so pressing Enter in the form submits through
        // Button1.
        this.Form.DefaultButton = "Button1";
    }


    /// <summary>
    /// Checks run in a fixed order (file chosen, session alive, no existing BOM, add permission),
    /// and each failure writes to Label3 and returns before any connection is opened.
    /// </summary>
    protected void BtnAtt_Click(object sender, EventArgs e)//添加BOM文件
    {
        if (File1.PostedFile.FileName == "")
        {
            Label3.Text = "请选择BOM文件！";
            Label3.Visible = true;
            return;
        }

        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            Label3.Text = "您的会话已经过期！";
            Label3.Visible = true;
            return;
        }

        string fileno = HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim());

        // A non-empty id means a bom row already exists for this number, so each document keeps at
        // most one BOM file.
        if (LDBcon.comClassRetStr("select id from bom where fileno='" + sqlText(fileno) + "'", "id") != "")
        {
            Label3.Text = "BOM文件已经存在，不能再次添加！";
            Label3.Visible = true;
            return;
        }

        int treeidd = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlText(fileno) + "'", "treeid");
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlText(loginid.Trim()) + "'", "roleid");
        if (!LDBcon.comClassRetBool("select Adds from vtfile_power where treeid=" + treeidd + " and roleid=" + roleid, "Adds"))
        {
            Label3.Text = "您没有添加BOM表文件的权限 ！";
            Label3.Visible = true;
            return;
        }


        string bname = common.getFilenameFromPath(File1.PostedFile.FileName);
        string bnameWithoutTail = common.cutFileTail(bname);
        string ftype = common.FileTail(File1.PostedFile.FileName);
        int bytes = File1.PostedFile.ContentLength;

        // Written to the SaveWay column; a "database" value tells the opening page to read the
        // content back from the fcontents column.
        string saveWay = "database";
        string sel = "";
        //连接数据库
        SqlConnection con = LDBcon.getcon();
        try
        {
            con.Open();
        }
        catch
        {
            commons.MsgBox("数据库连接错误，操作终止！");
            return;
        }

        
        // The single insert runs under a serializable transaction, so a failed write is rolled
        // back rather than left half stored.
        SqlTransaction tran = con.BeginTransaction(IsolationLevel.Serializable);
        //获得附件的文件名作为标题来使用
        sel = "insert into bom (fileno, bname,adder,cdate,SaveWay,ftype,bytes ,fcontents) values ('" + sqlText(fileno) + "','" + sqlText(bnameWithoutTail) + "','" + sqlText(loginid) + "','" + DateTime.Now + "','" + saveWay + "','" + sqlText(ftype) + "'," + bytes + ",@fcontents )";

        // Metadata is spliced into the insert as quoted literals with quotes doubled, while the
        // file bytes travel only through the @fcontents parameter.
        try
        {
            System.IO.Stream MyStream;

            try
            {
                MyStream = File1.PostedFile.InputStream;
                // The whole upload is read into a byte array, and the insert runs on this
                // connection within the open transaction.
                Fileupload.insertFileToSqlBl(con, tran, sel, "@fcontents", CryptoHelp.getStreamBytes(MyStream));
                if (MyStream != null)
                {
                    MyStream.Close();
                    MyStream = null;
                }

                Label3.Text = "操作结果：添加BOM表文件成功！";
                Label3.Visible = true;
                // The success text is set before Commit; if Commit throws, the catch rolls back
                // and replaces it with the error text.
                tran.Commit();
            }
            catch (Exception)
            {
                tran.Rollback();
                Label3.Text = "操作结果：添加BOM表文件出错！";
                Label3.Visible = true;
            }
        }

        finally { con.Close(); }
    }

    /// <summary>
    /// Ends the dialog by writing a script that closes the browser window.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");
    }
    /// <summary>
    /// Hides the result or error message shown in Label3.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        Label3.Visible = false;
    }

}
