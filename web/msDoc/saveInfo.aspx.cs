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
        try
        {
            string fileUrl = Request.Form["fileUrl"].ToString().Trim();
            System.Web.HttpPostedFile file = Request.Files["uploadfile"];

            // fileUrl is resolved as a virtual path under the site root. A missing field or upload
            // throws, and the message is written as the response.
            file.SaveAs(Server.MapPath(fileUrl));
        }
        catch (System.Exception ex)
        {
            Response.Write(ex.Message);
        }
    }
}
