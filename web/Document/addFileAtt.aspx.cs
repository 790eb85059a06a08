/*
 * Page code-behind for a form that attaches an uploaded file to an existing document, identified
 * by the fileno query value. On the first load it checks the session and the role's attAdds right
 * for the document's tree, fills the labels, and keeps the tree's ftp path in lblftppath. On
 * postback, the upload handler repeats the session and permission checks. It then stores the file
 * bytes with their metadata in attFile inside one serializable transaction. Both handlers look up
 * treeid from vtfile and roleid from vtuser in the same way, so a change to the permission rule
 * must be made in both places.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Data.SqlTypes;
using System.Data.Sql;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Win32;
using System.IO;

public partial class Document_addFileAtt : System.Web.UI.Page
{
    protected string defaultAttSaveIn = "database";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Checks and label filling run only on the first request; on postback the labels keep
        // their values from view state.
        if (!this.Page.IsPostBack)
        {
            if (Session["loginid"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                // The popup is closed by writing a script block into the response, and returning
                // here skips the rest of the setup.
                Response.Write("<script>");
                Response.Write(" window.close();");
                Response.Write("</script>");
                return;
            }
            string userid = Session["loginid"].ToString().Trim();
            // The query value is trimmed before decoding, so a request without fileno throws
            // before any lookup runs.
            string fno = HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim());
            //判断权限
            int tempTreeid = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlStr(fno) + "'", "treeid");
            lblftppath.Text = LDBcon.comClassRetStr("select ftppath from vttree where treeid=" + tempTreeid, "ftpPath");//获取ftp路径

            Radio1.Checked = true;

            try   //获取初始属性
            {
                Label1.Text = fno;
                Label2.Text = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlStr(fno) + "'", "fname");
                int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlStr(userid) + "'", "roleid");

                // The permission is the attAdds column of the vtfile_power row that matches both
                // the document's tree and the user's role.
                bool addAtts = LDBcon.comClassRetBool("select attAdds from vtfile_power where treeid=" + tempTreeid + " and roleid=" + roleid, "attAdds");
                if (addAtts == false)
                {
                    commons.MsgBox("您没有添加文件附件的权限 ！");
                    Response.Write("<script>");
                    Response.Write("window.close();");
                    Response.Write("</script>");
                }

            }
            catch
            {
            }
        }

        // This is set on every request, postbacks included, so pressing Enter submits through
        // Button1.
        Form.DefaultButton = "Button1";
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns null
    /// into an empty string; for example, O'Hara becomes O''Hara.
    /// </summary>
    protected static string sqlStr(string s)
    {
        return s == null ? "" : s.Replace("'", "''");
    }




    //添加文件附件的处理程序
    protected void BtnAtt_Click(object sender, EventArgs e)
    {
        // An empty client file name means no file was picked, so nothing happens.
        if (File1.PostedFile.FileName == "") return;

        string Loginid = "";
        if (Session["loginid"] != null)
        {
            Loginid = Session["loginid"].ToString();
        }
        else
        {
            return;
        }

        string fno = HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim());
        int tempTreeid = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlStr(fno) + "'", "treeid");

        //判断权限
        bool canAddAtt = false;
        // The permission is checked again here because the first-load check does not guard this
        // postback handler; any lookup failure counts as no right.
        try
        {
            int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlStr(Loginid.Trim()) + "'", "roleid");
            canAddAtt = LDBcon.comClassRetBool("select attAdds from vtfile_power where treeid=" + tempTreeid + " and roleid=" + roleid, "attAdds");
        }
        catch
        {
            canAddAtt = false;
        }
        if (!canAddAtt)
        {
            commons.MsgBox("您没有添加文件附件的权限 ！");
            return;
        }

        string fname = common.getFilenameFromPath(File1.PostedFile.FileName);
        string cfname = common.cutFileTail(fname);//文件名去掉后缀
        string ftype = common.FileTail(File1.PostedFile.FileName);
        // ContentLength is the upload size in bytes, which is stored in the bytes column next to
        // the content.
        int bytes = File1.PostedFile.ContentLength;

        string SaveWay = "";
        string attffname = "";
        string ftppath = "";
        string sql = "";
        //判断用户保存附件方式
        if (Radio1.Checked)
        {
            // If Radio1 is not checked, SaveWay stays empty and no case of the switch below runs.
            SaveWay = "database";
        }

        //操作数据库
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

        SqlCommand cmd = null;
        // The transaction can only begin after Open succeeds, and Serializable isolation holds the
        // insert's locks until Commit or Rollback.
        SqlTransaction trans = con.BeginTransaction(IsolationLevel.Serializable);
        Stream sr;


        switch (SaveWay)
        {
            case "database":
                // Metadata is concatenated into the statement, with DateTime.Now written in the
                // server culture's text form. The file bytes go through the @fcontents parameter,
                // so binary content never enters the SQL text.
                sql = "insert into attFile ( fileno,attfname,adder,cdate,SaveWay,ftype,bytes,fcontents ) values ('" + sqlStr(fno) + "','" + sqlStr(cfname) + "','" + sqlStr(Loginid) + "','" + DateTime.Now + "','" + SaveWay + "','" + sqlStr(ftype) + "'," + bytes + ",@fcontents )";
                try
                {
                    sr = File1.PostedFile.InputStream;
                    // The whole upload stream is read into one byte array and inserted with the
                    // statement on this connection and transaction.
                    Fileupload.insertFileToSqlBl(con, trans, sql, "@fcontents", CryptoHelp.getStreamBytes(sr));
                    sr.Close();//关闭物理文件io
                    Label3.Text = "操作结果：添加文件附件成功！";
                    Label3.Visible = true;

                    // The success text is set before Commit; if Commit throws, the catch below
                    // replaces it with the error text.
                    trans.Commit();
                }
                catch (Exception exc)
                {
                    trans.Rollback();
                    Label3.Text = "操作结果：添加文件附件出错！";
                    Label3.Visible = true;
                }
                finally
                {
                    // The connection is closed whether the insert was committed or rolled back.
                    con.Close();
                }
                break;
            case "ftp":
                attffname = consAtt(fno, fname);
                string reg = @" select fileno from attfile where  fileno='" + sqlStr(fno) + @"' and attffname='" + sqlStr(attffname) + @"'";
                if (LDBcon.checkexit(reg))
                {
                    commons.MsgBox("该文件已经存在相同文件名的附件，操作终止！");
                    return;
                }
                ftppath = lblftppath.Text;            
                if (ftppath.Trim() == "")
                {
                    commons.MsgBox("文件类别ftp路径没有设置，操作终止！");
                    return;
                }
                string attffnamepath = ftppath + "/" + attffname;
                sql = "insert into attFile ( fileno,attfname,attffname,ftppath,adder,cdate,SaveWay,ftype ) values ('" + sqlStr(fno) + "','" + sqlStr(cfname) + "','" + sqlStr(attffname) + "','" + sqlStr(attffnamepath) + "','" + sqlStr(Loginid) + "','" + System.DateTime.Now.Date + "','" + SaveWay + "','" + sqlStr(ftype) + "' )";
                try
                {
                    cmd = new SqlCommand(sql, con, trans);
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                    sr = File1.PostedFile.InputStream;
                    CryptoHelp.uploadfile(attffnamepath, sr);//上传附件文件到服务器
                    sr.Close();//关闭物理文件io
                    Label3.Text = "添加文件附件成功！";
                    Label3.Visible = true;

                    trans.Commit();
                }
                catch
                {
                    Label3.Text = "添加文件文附件出错，操作停止。";
                    Label3.Visible = true;
                    trans.Rollback();
                }
                finally
                {
                    con.Close();
                }
                break;
        }

    }


    //generate unique attffname
    protected string consAtt(string flno, string attfname)
    {
        // Joins the document number and the file name with -Att-, so fileno F01 and plan.doc give
        // F01-Att-plan.doc.
        return flno + "-Att-" + attfname;
    }




    protected void Button2_Click(object sender, EventArgs e)
    {
        // Closes the popup by writing a script block into the response.
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");

    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        // Hides the result message shown after an upload.
        Label3.Visible = false;
    }
}
