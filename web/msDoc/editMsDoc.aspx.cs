/*
 * Sets up a document edit view. It reads the file id and source table from the request, looks up
 * the user's name and the file's name, and decrypts the fpath parameter into URL with DESHelper
 * and the shared key LDBcon.crppwd. It sets misPrint to "1" when printing is allowed. Each early
 * return leaves the remaining fields at their defaults.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using TCWebFileClass;
public partial class msDoc_editMsDoc : System.Web.UI.Page
{
    protected string URL = "";
    protected string misPrint = "0";
    protected string misSave = "0";
    protected string misNoCopy = "1";
    protected string filename = "";
    protected string misReadOnly = "1";
    protected string fid = "";
    protected string tblName = "";
    protected string uname = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a fid nothing is looked up, so every field keeps its default, such as
        // misReadOnly "1".
        if (Request["fid"] == null)
            return;

        fid = Request["fid"].ToString();

        string LOGINID = "";
        // With no login id in the session, loading ends before the path is decrypted, so URL stays
        // empty.
        if (Session["loginid"] != null)
        {
            LOGINID = Session["loginid"].ToString();
            uname = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + LOGINID.Replace("'", "''") + "'", "uname");
        }
        else
            return;
        
        if (Request["fpath"] != null)
        {
            URL = Request["fpath"].ToString().Trim();
            URL = DESHelper.DecryptDES(URL, LDBcon.crppwd);


        }
        tblName = Request["from"].ToString().ToLower();

        long fidValue;
        // tblName is joined into SQL as a table name, so only lowercase letters, digits and
        // underscores pass, as in "vtfile". A fid such as "12a" also stops here, after URL has
        // been set.
        if (!long.TryParse(fid, out fidValue) || !Regex.IsMatch(tblName, "^[a-z0-9_]+$"))
            return;
        filename = LDBcon.comClassRetStr("select fname from " + tblName + "  where id=" + fidValue, "fname");
        if (tblName == "vtfile")
        {
            string treeId = LDBcon.comClassRetStr("select treeid from vtfile where id=" + fidValue, "treeid");
            // The print right is checked on the file's tree node under the "prints" right.
            if (commons.getPowerFromLoginid(LOGINID, treeId, "prints"))
            {
                misPrint = "1";
                return;
            }

        }
        else if (tblName == "pfile" &&
            Request["shared"] != null && Request["shared"].ToString() == "no")
        {
            misPrint = "1";
        }


    }

}
