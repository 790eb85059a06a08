/*
 * Sets up a read-only document view. After the session check it only decrypts the fpath parameter
 * into URL with the shared key. All flags keep their defaults, so printing stays off and misNoCopy
 * stays "1".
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
public partial class msDoc_readOnlyDoc : System.Web.UI.Page
{
    protected string URL = "";
    protected string misPrint = "0";
    protected string misSave = "0";
    protected string misNoCopy = "1";
    protected string filename = "";
    protected string misReadOnly = "0";
    protected void Page_Load(object sender, EventArgs e)
    {

        // If the session has no login id, an expiry message is shown and a window close is
        // requested, but execution goes on.
        if (Session["loginid"] != null)
            Session["loginid"].ToString();
        else
        {
            commons.MsgBox("您的会话已经过期！");
            commons.closeWindow();
        }
        // Without a fid loading stops here, and URL stays empty even if fpath was sent.
        if (Request["fid"] == null)
            return;


        string fid = Request["fid"].ToString();
        string from = Request["from"].ToString();
        if (Request["fpath"] != null)
        {
            URL = Request["fpath"].ToString().Trim();
            URL = DESHelper.DecryptDES(URL, LDBcon.crppwd);


        }

    }

        
}
