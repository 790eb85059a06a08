/*
 * Prepares the batch-upload popup by choosing one of three modes from the query string and writing
 * that mode's settings into the hidden fields Hidden1 to Hidden7, which are sent to the browser.
 * treeid adds files to a category after the trial count, empty-id and add-right checks. fileno
 * adds versions to an existing file. pfile_treeid adds files to personal space unless
 * checkPersonalSpace reports it full. The first key present wins, in that order, and Button1_Click
 * tests the same keys in the same order to refresh the opener and close the window.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Document_lotAdd : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Every mode needs the login id, so an expired session shows a message and closes the
        // window before any field is set.
        if (Session["loginid"] == null)
        {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            commons.closeWindow();
            return;
        }
        string loginid = Session["loginid"].ToString().Trim();
        string treeid = "";
        // In every mode Hidden1 carries the connection string encrypted with this key, and Hidden3
        // carries the key.
        string conStr = LDBcon.getSqlConstr();
        string datakeypws = LDBcon.crppwd;
        if (Request["treeid"] != null)
        {
            treeid = Request["treeid"].ToString().Trim();


            // The row-count check runs only in category mode and only when ver_flag is the literal
            // trial.
            if (LDBcon.ver_flag == "trial")
            {
                checkFileNum();
                
            }

            // An empty treeid closes the window. A non-empty one goes through Convert.ToInt32,
            // which throws on non-numeric text, and must pass the add right check for this login
            // and category.
            if (treeid.Trim() == "")
            {
                commons.MsgBox("请首先选择文件类别");
                commons.closeWindow();
                return;
            }
            else if (!document.checkFileRight(loginid, Convert.ToInt32(treeid),"adds"))
            {
                commons.MsgBox("您没有添加文件的权限，操作终止!");
                commons.closeWindow();
                return;
            }

            string isdelLocal = "";
            string addFileState = "";
            // DelLocalAfterLotsAdd is compared case-insensitively with true; any other value gives
            // notDel.
            if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "DelLocalAfterLotsAdd").ToLower() == "true")
            { isdelLocal = "del"; }
            else
            { isdelLocal = "notDel"; }

            addFileState = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "defaultFileState").Trim();

            Hidden1.Value = DESHelper.EncryptDES(conStr, datakeypws);
            Hidden2.Value = loginid;
            Hidden3.Value = datakeypws;
            Hidden4.Value = treeid;
            Hidden5.Value = isdelLocal;
            Hidden6.Value = addFileState;
            // Hidden7 names the mode: vtfile here, oldversion and pfile in the other branches.
            Hidden7.Value = "vtfile";
        }
        else if (Request["fileno"] != null)
        {   // 添加旧文件多版本入口 fileno 即是旧文件的文件编号
            // Hidden4 carries the URL-decoded file number instead of a category id.
            string fileno = System.Web.HttpUtility.UrlDecode(Request["fileno"].ToString().Trim());
            Hidden1.Value = DESHelper.EncryptDES(conStr, datakeypws);
            Hidden2.Value = loginid;
            Hidden3.Value = datakeypws;
            Hidden4.Value = fileno;
            Hidden5.Value = "notDel";        // 新增旧文件版本的文件不自动删除
            Hidden6.Value = "";
            Hidden7.Value = "oldversion";     // 添加旧文件 标志

        }
        else if (Request["pfile_treeid"] != null  )
        { // 添加个人空间文件
            // Uploads are refused only when checkPersonalSpace returns true, so users without a
            // quota pass.
            if(checkPersonalSpace(loginid))
            {
                commons.MsgBox("您的个人空间已满，不能继续添加文件!");
                commons.closeWindow();
                return;
            }
            Hidden1.Value = DESHelper.EncryptDES(conStr, datakeypws);
            Hidden2.Value = loginid;
            Hidden3.Value = datakeypws;
            Hidden4.Value = Request["pfile_treeid"].ToString().Trim();//pfile_treeid
            Hidden5.Value = "notDel";
            Hidden6.Value = "";
            Hidden7.Value = "pfile";
        }
        Form.DefaultButton = "Button1";

    }

    /// <summary>
    /// 检查个人空间是否已满
    /// </summary>
    /// <param name="logid"></param>
    /// <returns></returns>
    protected bool checkPersonalSpace(string logid)
    {
        // Compares the quota in pspace, scaled by 1,000,000, with the byte size of
        // ../users/<logid>. An empty pspace returns false. Example: pspace 50 gives 50,000,000. A
        // directory of 50,000,001 bytes returns true, while exactly 50,000,000 returns false
        // because the test is strict.
        string pspace=LDBcon.comClassRetStr("select pspace from vtuser where loginid='"+logid+"'","pspace");
        int pspaceBS=0; //个人空间的字节大小
        int puserLength=0; //个人空间已经占用的大小
        if (pspace == "")
        { 
            return false;  // 您没有个人空间
        }
        else
        {
            pspaceBS=Convert.ToInt32(pspace)*1000000;  // 把 M 转换成 Byte
            puserLength=Convert.ToInt32(commons.GetDirectoryLength(Server.MapPath("../users/"+logid)));
            if (pspaceBS < puserLength)
            {
                return true; //个人空间已满
            }
            else
            {
                return false;
            }
        }
    }




    protected void Button1_Click(object sender, EventArgs e)
    {
        // Each branch writes a script that closes the popup. The category and personal-space
        // branches first reload the opener's list for the same id, URL-encoded.
        if (Request["treeid"] != null)
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='./docList.aspx?id=" + HttpUtility.UrlEncode(Request["treeid"].ToString().Trim()) + "';");
            Response.Write("window.close();");
            Response.Write("</script>");
        }
        else if (Request["fileno"] != null)
        {
            string fnewid = LDBcon.comClassRetStr("select id from vtfile where fileno='" + System.Web.HttpUtility.UrlDecode(Request["fileno"].ToString()).Replace("'", "''") + "'", "id");
            Response.Write("<script>");
            Response.Write("window.close();");
            Response.Write("</script>");
        }
        else if (Request["pfile_treeid"] != null)
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../pfile/pfiles.aspx?pg=0&id=" + HttpUtility.UrlEncode(Request["pfile_treeid"].ToString().Trim()) + "';");
            Response.Write("window.close();");
            Response.Write("</script>");

        }


    }
    protected void checkFileNum() {
        // Counts every vtfile row. Above 900 the message and a window-closing script are written;
        // exactly 900 passes.
        int cou=LDBcon.comClassRetInt("select count(*) as count from vtfile ","count");
        if (cou > 900)
        {
            commons.MsgBox("文件数已经超过试用版规定的数目，请首先删除多出文件！");
            Response.Write("<script>");
            Response.Write("window.close();");
            Response.Write("</script>");


        
        
        }
    
    }
}
