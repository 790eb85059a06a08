/*
 * On first load, copies values into hidden fields for client-side script to read: the session
 * login ID, a connection string encrypted with LDBcon.crppwd, that same key, and the tree ID from
 * the query string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class pfile_createpfile : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login or an id parameter, the page renders with these fields left unset.
        if (Session["LoginID"]== null || Request.QueryString["id"] == null) return;

        if (!IsPostBack)
        {
            int roleid;
            roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + Session["loginid"].ToString().Replace("'", "''") + "'","roleid");

            log.Value = Session["LoginID"].ToString().Trim();
            // The next assignment sends the key used here, so client code can decrypt this value.
            sqlcon.Value = DESHelper.EncryptDES(LDBcon.getSqlConstr(), LDBcon.crppwd);
            pwd.Value = LDBcon.crppwd;
            treeid.Value =Request.QueryString["id"].ToString().Trim();
        }
    }
}
