/*
 * Saves a posted upload to a server path named in the form, only for a logged-in session and only
 * inside folderFiles or users; failures are written back as text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using TCWebFileClass;

public partial class msDoc_saveInfo : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        GetFormInfo();

    }

    public void GetFormInfo()
    {
        if (Session["loginid"] == null)
        {
            Response.Write("您的会话已经过期,请重新登录!");
            return;
        }
        try
        {
            // A missing fileUrl or uploadfile field throws here or at SaveAs, and the catch below
            // writes that exception's message.
            string fileUrl = Request.Form["fileUrl"].ToString().Trim();
            System.Web.HttpPostedFile file = Request.Files["uploadfile"];

            //只保存到文件夹存储(folderFiles)和用户文件夹(users)之内
            string savePath = System.IO.Path.GetFullPath(Server.MapPath(fileUrl));
            // GetFullPath has already collapsed any "..", and the appended separator stops a
            // sibling like folderFiles2 from passing.
            if (!savePath.StartsWith(Server.MapPath("~/folderFiles") + System.IO.Path.DirectorySeparatorChar) && !savePath.StartsWith(Server.MapPath("~/users") + System.IO.Path.DirectorySeparatorChar))
            {
                Response.Write("文件路径错误");
                return;
            }
            file.SaveAs(savePath);
        }
        catch (System.Exception ex)
        {
            Response.Write(ex.Message);
        }
    }
}
