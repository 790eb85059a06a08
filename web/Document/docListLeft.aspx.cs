/*
 * Builds the document category tree for the logged-in user on the first request only. It looks up
 * the user's role id, then the role name lowercased, and takes a string from
 * LDBconTow.getstring_top. All of these go to LDBcon.get22 along with TreeView1 and the literal
 * arguments shown.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Document_OperationDocuments : System.Web.UI.Page
{

    protected string tree_loginid = "";  
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            // Without a session login the page returns before any lookup, so the tree stays empty.
            if (Session["loginid"] == null)
            { return; }
            this.tree_loginid = Session["loginid"].ToString().Trim();
            // A failure in any lookup or in get22 is swallowed, so the page still renders with
            // whatever the tree held at that point.
            try
            {
                int tree_roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + this.tree_loginid + "'", "RoleID");
                string docClassDeep = LDBconTow.getstring_top();
                string CheckAuthority_roleName = LDBcon.comClassRetStr("select rolename from vtrole where  roleid= " + tree_roleid, "rolename").ToLower();
                LDBcon.get22(TreeView1, docClassDeep,"K0", "docList.aspx", "homeRight", tree_roleid, tree_loginid, CheckAuthority_roleName);
            }
            catch { }
        }
    }
}
