/*
 * Prepares the settings for opening a document. It checks the session, decrypts the fpath
 * parameter into URL, reads the file name from the table named by from, and then sets the print,
 * copy and read-only flags. When a map parameter is present, the flags come only from the mapping
 * row and the source-table checks are skipped. Otherwise the print right is looked up on the
 * file's tree node, with a different right name for each source table.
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
public partial class msDoc_openMsDoc : System.Web.UI.Page
{
    protected string URL = "";
    protected string misPrint = "0";
    protected string misSave = "0";
    protected string misNoCopy = "0";
    protected string filename = "";
    protected string misReadOnly = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        string LOGINID = "";
        // The login id is kept for the rights checks below. If the session has none, an expiry
        // message is shown, a window close is requested, and the code still continues.
        if (Session["loginid"] != null)
            LOGINID = Session["loginid"].ToString();
        else
        {
            commons.MsgBox("您的会话已经过期！");
            commons.closeWindow();
        }
        if (Request["fid"] == null)
            return;


        string fid = Request["fid"].ToString();
        if (Request["fpath"] != null)
        {
            URL = Request["fpath"].ToString().Trim();
            URL = DESHelper.DecryptDES(URL, LDBcon.crppwd);


        }
        string from = Request["from"].ToString().Trim().ToLower();
        long fidValue;
        // from is joined into SQL as a table name, so only [a-z0-9_] passes. A fid of "abc" ends
        // loading with URL set but filename still empty.
        if (!long.TryParse(fid, out fidValue) || !Regex.IsMatch(from, "^[a-z0-9_]+$"))
            return;
        filename = LDBcon.comClassRetStr("select fname from " + from + "  where id=" + fidValue, "fname");

        if (Request["map"] != null)
        {
            // Only the sentfile and lentfile mapping tables are accepted, and the name is compared
            // without regard to case.
            if (Request["map"].ToString().ToLower() == "sentfile" || Request["map"].ToString().ToLower()=="lentfile")
            {
                long mapid;
                // mapid must parse as a long and its row must have prints=1. For example, mapid=7
                // with prints=1 sets misPrint, misNoCopy and misReadOnly all to "1".
                if (long.TryParse(Request["mapid"].ToString(), out mapid) &&
                    LDBcon.checkexit("select prints from " + Request["map"].ToString() + " where id="
                    + mapid + " and prints=1"))
                    {
                        misPrint = "1";
                        misNoCopy = "1";
                        misReadOnly = "1";
                    }
            }
            // This return runs whether or not the map check passed, so a map request never reaches
            // the table-based print checks.
            return;
        }
        if (from == "attfile")
        {
            // An attachment's tree id comes from the vtfile row that shares its fileno, and it
            // needs the attPrints right.
            string treeid = LDBcon.comClassRetStr("select treeid  from vtfile,attfile where attfile.id=" + fidValue + " and attfile.fileno=vtfile.fileno ", "treeid");
            if (commons.getPowerFromLoginid(LOGINID, treeid, "attPrints"))
            {
                misPrint = "1";
                return;
            }

        }
        else if (from == "oldversion")
        {
            // Old versions are matched to vtfile by fileno in the same way and need the verPrints
            // right.
            string treeid = LDBcon.comClassRetStr("select treeid  from vtfile,oldversion where oldversion.id=" + fidValue + " and oldversion.fileno=vtfile.fileno ", "treeid");
            if (commons.getPowerFromLoginid(LOGINID, treeid, "verPrints"))
            {
                misPrint = "1";
                return;
            }
        }
        else if (from == "vtfile")
        {
            string treeid = LDBcon.comClassRetStr("select treeid  from vtfile where id=" + fidValue, "treeid");
            if (commons.getPowerFromLoginid(LOGINID, treeid, "Prints"))
            {
                misPrint = "1";
                return;
            }
                    
        }


    }


}
