/*
 * On first load, forwards the browser to XSWJ.aspx, passing the incoming file and hz query values
 * unchanged. Postbacks do nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_QXSWJ : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            Response.Redirect("XSWJ.aspx?file=" + Request.QueryString["file"] + "&hz=" + Request.QueryString["hz"]);
        }
    }
}
