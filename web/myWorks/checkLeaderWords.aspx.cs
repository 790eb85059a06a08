/*
 * Shows the recorded review or approval decisions for one file as a single HTML string. Page_Load
 * turns the numeric id in the query string into a fileno and looks up the file name. It picks
 * label wording from the type parameter, then reads matching toapprovefile rows in udate order and
 * appends one table per row to str. queryValue handles each single-value lookup on its own
 * short-lived connection.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
public partial class myWorks_checkLeaderWords : System.Web.UI.Page
{
    /// <summary>
    /// Holds the HTML for all decision rows; it starts empty so the check after the read loop can
    /// put in a no-data table instead.
    /// </summary>
    protected string str = "";
    protected string fileno = "";
    protected string fname = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // The fileno parameter carries a vtfile id, not a fileno; if the parameter is missing,
        // ToString throws before anything else runs.
        string rawId = HttpUtility.UrlDecode(Request["fileno"].ToString().Trim());
        long fileId;
        // The id is placed in the SQL text only after long.TryParse succeeds, so it is digits
        // only; a non-numeric value leaves fileno empty and the later queries run with that empty
        // value.
        fileno = long.TryParse(rawId, out fileId) ? LDBcon.comClassRetStr("select fileno from vtfile where id=" + fileId, "fileno") : "";
        fname = queryValue("select fname from vtfile where fileno=@fileno", "fname", "@fileno", fileno);
        lbl_fileno.Text = fileno;
        lbl_fname.Text = fname;
        string type = Request["type"].ToString().Trim();
        string temstr1 = "";
        string temstr2 = "";
        string temstr3 = "";
        string temstrpz = "";
        string uperson = "";
        string upstate = "";
        string upword = "";
        // Type 1 selects review wording and type 2 approval wording; any other value leaves all
        // labels empty, so the three state parameters below are empty strings.
        if (type == "1")
        {
            //审核
            temstr1 = "审核人：";
            temstr2 = "审核同意";
            temstr3 = "审核退回";
            temstrpz = "审核转他人";
            uperson = "审核日期：";
            upstate = "审核结果：";
            upword = "审核意见：";
        }
        else if (type == "2")
        {
            //批准
            temstr1 = "批准人：";
            temstr2 = "批准同意";
            temstr3 = "批准退回";
            temstrpz = "批准转他人";
            uperson = "批准日期：";
            upstate = "批准结果：";
            upword = "批准意见：";
        }
        SqlConnection _sqlConn = LDBcon.getcon();
        SqlCommand _sqlComm = _sqlConn.CreateCommand();
        string id="";
        string _nextloginid="";
        // The three state parameters limit rows to the agree, return and forward outcomes of the
        // chosen kind, and udate ordering lists them oldest first.
        _sqlComm.CommandText = "select * from toapprovefile where  fileno=@fileno and (state=@state1 or state=@state2 or state=@state3)  order by udate ";
        _sqlComm.Parameters.AddWithValue("@fileno", fileno);
        _sqlComm.Parameters.AddWithValue("@state1", temstr2);
        _sqlComm.Parameters.AddWithValue("@state2", temstr3);
        _sqlComm.Parameters.AddWithValue("@state3", temstrpz);
        try
        {
            _sqlConn.Open();
            SqlDataReader _sqlData = _sqlComm.ExecuteReader();
            while (_sqlData.Read())
            {
                str = str + " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td style='width: 86px;'>" + temstr1 + "</td><td >";
                // leaderid is shown as the user's display name, and all database text is
                // HTML-encoded before it is added to the markup.
                str = str + HttpUtility.HtmlEncode(queryValue("select uname from vtuser where loginid=@loginid", "uname", "@loginid", _sqlData["leaderid"].ToString().Trim()));
                str = str + "</td></tr><tr><td style='width: 86px; '>" + uperson + "</td><td> ";
                str = str + HttpUtility.HtmlEncode(_sqlData["udate"].ToString());
                str = str + " </td></tr><tr><td style='width: 86px; '>" + upstate + "</td><td>";

                str = str + HttpUtility.HtmlEncode(_sqlData["state"].ToString().Trim());
                // Forwarded rows get a "from -> to" note. The next handler is the leaderid of the
                // row whose from_id equals this row's id; if no such row exists, queryValue
                // returns an empty string and the target is blank. Both forward literals are
                // tested whatever the type is.
                if (_sqlData["state"].ToString().Trim() == "审核转他人" || _sqlData["state"].ToString().Trim() == "批准转他人")
                {
                    id = _sqlData["id"].ToString().Trim();
                    _nextloginid =queryValue("select leaderid from toapprovefile where from_id=@id","leaderid", "@id", id);
                    str = str + "( " + HttpUtility.HtmlEncode(queryValue("select uname from vtuser where loginid=@loginid", "uname", "@loginid", _sqlData["leaderid"].ToString().Trim())) + " -> " + HttpUtility.HtmlEncode(queryValue("select uname from vtuser where loginid=@loginid", "uname", "@loginid", _nextloginid)) + " ) ";
                
                }
                str = str + "</td></tr><tr><td style='width: 86px;   border-bottom: black 1px dashed;'>" + upword + "</td><td  style=' border-bottom: black 1px dashed;'>&nbsp;";
                str = str + HttpUtility.HtmlEncode(_sqlData["leaderword"].ToString());
                str = str + "</td></tr></table>";
            }
            _sqlData.Close();

        }
        catch
        {

        }
        finally
        {
            // The finally closes the connection even when reading fails; a failure partway through
            // keeps the rows already appended to str.
            _sqlConn.Close();
        }
        // No matching rows, or a failure before the first row, leaves str empty, so a single
        // placeholder table is shown instead.
        if (str == "")
        {
            str = str + " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td >------暂无数据------</td></tr></table>";
        }
    }
    /// <summary>
    /// Binds one parameter, runs the query and returns the named column of the first row as text.
    /// No row, a DBNull value (Convert.ToString gives an empty string) or any exception all produce
    /// an empty string.
    /// </summary>
    private static string queryValue(string cmdText, string column, string paramName, object value)
    {
        SqlConnection con = LDBcon.getcon();
        try
        {
            SqlCommand cmd = new SqlCommand(cmdText, con);
            cmd.Parameters.AddWithValue(paramName, value);
            con.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                if (dr.Read())
                {
                    return Convert.ToString(dr[column]);
                }
            }
        }
        catch
        {
        }
        finally
        {
            // The finally also runs when the return inside the reader block exits early, so the
            // connection is closed in every case.
            con.Close();
        }
        return "";
    }
}
