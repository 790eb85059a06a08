/*
 * Builds an HTML history of the approval decisions on one file and leaves it in str for the page
 * to render. Page_Load turns the request's id into a fileapp fileno and fills the two labels with
 * it and the vtfile name. It then reads the fileapp rows for that fileno whose lenderstate matches
 * the request's type and whose state is one of four outcomes, oldest first, and appends one table
 * per row. For a hand-off it also names the approver on the row whose from_id points back to it. A
 * placeholder table is used when nothing was appended.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class myApp_checkLeaderWords : System.Web.UI.Page
{
    /// <summary>
    /// Accumulated markup; the final check relies on it still being empty when no row was appended.
    /// </summary>
    protected string str="";
    protected string fileno = "";
    protected string fname = "";
    protected void Page_Load(object sender, EventArgs e)
    {
         //取出fileno的值
        int appId;
        // A non-numeric id makes TryParse leave appId at 0, so the lookup runs with id=0.
        int.TryParse(HttpUtility.UrlDecode(Request["id"].ToString().Trim()), out appId);
        fileno = LDBcon.comClassRetStr("select fileno from fileapp where id=" + appId, "fileno");
        fname = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + fileno + "'", "fname");
        lbl_fileno.Text = fileno;
        lbl_fname.Text = fname;

        string type = Request["type"].ToString().Trim();
        string tilt_name = "";
        string agree = "";
        string notagree = "";
        string toother = "";
        string complete = "";
        string time_name = "";
        string state_name = "";
        string leaderReason_name = "";

        // Both branches set identical labels, and only the lenderstate in the later query differs;
        // any other type leaves the labels and CommandText empty, so ExecuteReader throws, the
        // empty catch absorbs it and the placeholder is shown.
        if (type == "1")//修改文件
        {
            tilt_name = "批准人：";
            agree = "同意";
            notagree = "不同意";
            toother = "转他人";
            complete = "完成";
            time_name = "批准日期：";
            state_name = "批准结果：";
            leaderReason_name = "批准意见：";
        }
        else if (type == "2")//销毁文件
        {
            tilt_name = "批准人：";
            agree = "同意";
            notagree = "不同意";
            toother = "转他人";
            complete = "完成";
            time_name = "批准日期：";
            state_name = "批准结果：";
            leaderReason_name = "批准意见：";
        }
        SqlConnection conn = LDBcon.getcon();
        SqlCommand sqlcmd = conn.CreateCommand();
        SqlDataReader reader;
        string tmp_id = "";
        string tmp_from_id = "";

        if (type == "1")
        {
            // The four state values come from the labels set above, so rows in any other state are
            // left out; order by adate lists the history oldest first.
            sqlcmd.CommandText = "select * from fileapp where lenderstate='修改' and  fileno=@fileno and (state='" + agree + "' or state='" + notagree + "' or state='" + toother + "' or state='" + complete + "')  order by adate ";
        }
        else if (type == "2")
        {
            sqlcmd.CommandText = "select * from fileapp where lenderstate='销毁' and  fileno=@fileno and (state='" + agree + "' or state='" + notagree + "' or state='" + toother + "' or state='" + complete + "')  order by adate ";
        }
        // fileno is bound as a parameter, and ?? substitutes an empty string if the lookup
        // returned null.
        sqlcmd.Parameters.AddWithValue("@fileno", fileno ?? "");

        try
        {
            conn.Open();
            reader = sqlcmd.ExecuteReader();
            while (reader.Read())
            {
                str += " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td style='width: 86px;'>" + tilt_name + "</td><td >";
                str += LDBcon.comClassRetStr("select uname from vtuser where loginid='" + reader["approverid"].ToString().Trim() + "'", "uname");
                str += "</td></tr><tr><td style='width: 86px; '>" + time_name + "</td><td> ";
                str += reader["adate"].ToString();
                str += " </td></tr><tr><td style='width: 86px; '>" + state_name + "</td><td>";
                // A '完成' row is displayed with the same result text as a '同意' row.
                if (reader["state"].ToString().Trim() == "完成")
                {
                    str += "同意";
                }
                else
                {
                    str += reader["state"].ToString().Trim();
                }
                // For a hand-off row the next approver is the approverid on the row whose from_id
                // equals this row's id, shown as ( current approver -> next approver ).
                if (reader["state"].ToString().Trim() == toother)
                {
                    tmp_id = reader["id"].ToString().Trim();
                    tmp_from_id = LDBcon.comClassRetStr("select approverid from fileapp where from_id=" + tmp_id, "approverid");
                    str += "( " + LDBcon.comClassRetStr("select uname from vtuser where loginid='" + reader["approverid"].ToString().Trim() + "'", "uname") + " -> " + LDBcon.comClassRetStr("select uname from vtuser where loginid='" + tmp_from_id + "'", "uname") + " ) ";
                }
                str += "</td></tr><tr><td style='width: 86px;   border-bottom: black 1px dashed;'>" + leaderReason_name + "</td><td  style=' border-bottom: black 1px dashed;'>&nbsp;";
                // The reason is HTML-encoded, so markup typed into it appears as text.
                str += HttpUtility.HtmlEncode(reader["leaderReason"].ToString());
                str += "</td></tr></table>";
            }
            reader.Close();
        }
        catch
        {

        }
        finally
        {
            // In finally, so the connection is closed both after success and after an exception
            // swallowed by the catch.
            conn.Close();
        }
        // Still empty only when no row matched or the query failed; both cases show the
        // placeholder.
        if (str == "")
        {
            str += " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td >------暂无数据------</td></tr></table>";
        }
    }
}
