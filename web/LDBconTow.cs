/*
 * Builds SQL text listing the vttree nodes a role may see, and runs queries to fill DropDownList,
 * HtmlSelect or DataTable results. The getstring builders only return strings. A page passes them
 * as sqlstr to a bind method or getTbl, which opens a connection from LDBcon.getcon, executes the
 * text and closes the connection in finally. A role named db_owner gets unfiltered queries. Other
 * roles are limited by vtfile_power flags and, in some builders, by being a node's adder or
 * fileAdministrator. The binders append an empty item that stands for no selection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public class LDBconTow
{

    public LDBconTow()
    {
    }
    /// <summary>
    /// Trims the text, parses it as a signed 64-bit integer in the invariant culture and prints it
    /// back, so " 42 " gives 42 and "+7" gives 7. Null, empty, "12a" or an out-of-range value gives
    /// the literal NULL. A filter such as fathertreeid=NULL is not true for any row under standard
    /// null comparison, so the query returns nothing instead of failing.
    /// </summary>
    private static string sqlNum(string s)
    {
        long n;
        return long.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)
            ? n.ToString(CultureInfo.InvariantCulture) : "NULL";
    }
    /// <summary>
    /// Reads the role name from vtrole and lower-cases it, so DB_Owner also gets every row. Other
    /// roles see nodes under K0, nodes the login added or administers, and nodes with reads=1 for
    /// the role. roleid is an int and adds only digits. loginid goes through commons.sqlQuote, so
    /// O'Neil becomes O''Neil.
    /// </summary>
    public static string getstring(int roleid, string loginid)
    {
        string rolename = LDBcon.comClassRetStr("select rolename from vtrole where roleid=" + roleid, "rolename").ToLower();
        string k0_treeid = LDBcon.comClassRetStr("select treeid from vttree where fathertreename='K0'", "treeid");
        if (rolename == "db_owner")
        {
            return "select distinct fatherTreeName,fatherTreeid,treeName,treeid,orderid from vttree  order by orderid";
        }
        else
        {
            return "select distinct fatherTreeName,fatherTreeid,treeName,treeid,orderid from vttree where fathertreename='K0' or " +
            "(vtTree.adder='" + commons.sqlQuote(loginid) + "') or (vtTree.fileAdministrator='" + commons.sqlQuote(loginid) + "') or treeid in (select treeid from vtfile_power where " +
                       "roleid=" + roleid + " and reads=1)" + " order by orderid";
        }
    }
    /// <summary>
    /// rolename is compared exactly as passed, so callers must lower-case it first, as getstring
    /// does; "DB_OWNER" lands in the filtered branch. A treeid of "15" yields fathertreeid=15, and
    /// non-numeric text yields fathertreeid=NULL.
    /// </summary>
    public static string getstring2(int roleid, string loginid, string treeid, string rolename)
    {
        if (rolename == "db_owner")
        {
            return "select distinct treeid,treeName,orderid from vttree where " +
                       "fathertreeid=" + sqlNum(treeid) + "" + "  order by orderid";
        }
        // The outer parentheses keep the fathertreeid test over all three alternatives. Without
        // them it would bind only to the adder test, and the other two alternatives would match
        // nodes under any parent.
        return "select distinct treeid,treeName,orderid from vttree where  " +
                   "fathertreeid= " + sqlNum(treeid) + "" + " and ((vtTree.adder='" + commons.sqlQuote(loginid) + "') or (vtTree.fileAdministrator='" + commons.sqlQuote(loginid) + "') or treeid in (select treeid from vtfile_power where " +
                   "roleid=" + roleid + " and reads=1)) order by orderid";
    }
    /// <summary>
    /// Unfiltered children of K0; with no order by clause, row order is left to the database.
    /// </summary>
    public static string getstring_top()
    {
        string strsql = "select distinct treeid,treeName,orderid from vttree where fathertreename='K0' ";
        return strsql;
    }
    /// <summary>
    /// Shaped like getstring2, but non-owners are limited only by lends=1, with no adder or
    /// fileAdministrator alternatives. rolename must again arrive lower-cased.
    /// </summary>
    public static string getstring_lend2(int roleid, string treeid, string rolename)
    {
        if (rolename == "db_owner")
        {
            return "select distinct treeid,treeName,orderid from vttree where " +
                       "fathertreeid=" + sqlNum(treeid) + " order by orderid ";
        }
        return "select distinct treeid,treeName,orderid from vttree where fathertreeid=" + sqlNum(treeid) +
            " and treeid in (select treeid from vtfile_power where " +
                   "roleid=" + roleid + " and lends=1 )" + " order by orderid";
    }
    /// <summary>
    /// Like getstring without the adder and fileAdministrator clauses: only a K0 parent or reads=1
    /// makes a node visible.
    /// </summary>
    public static string getstring_reads(int roleid)
    {
        string rolename = LDBcon.comClassRetStr("select rolename from vtrole where roleid=" + roleid, "rolename").ToLower();
        if (rolename == "db_owner")
        {
            return "select distinct fatherTreeName,fatherTreeid,treeName,treeid,orderid from vttree order by orderid ";
        }
        else
        {
            return "select distinct fatherTreeName,fatherTreeid,treeName,treeid,orderid from vttree where fathertreename='K0' " +
                    "  or treeid in (select treeid from vtfile_power where " +
                       "roleid=" + roleid + " and reads=1)" + " order by orderid";
        }
    }
    /// <summary>
    /// Children of treeid limited to reads=1, with the same exact-case db_owner test as getstring2.
    /// </summary>
    public static string getstring_reads2(int roleid, string treeid, string rolename)
    {
        if (rolename == "db_owner")
        {
            return "select distinct treeid,treeName,orderid from vttree where  " +
                       "fathertreeid=" + sqlNum(treeid) + "  order by orderid ";
        }
        return "select distinct treeid,treeName,orderid from vttree where fathertreeid=" + sqlNum(treeid) +
                   "  and " +
                   " treeid in (select treeid from vtfile_power where " +
                   "roleid=" + roleid + " and reads=1) order by orderid";

    }
    /// <summary>
    /// 绑定下拉列表
    /// </summary>
    /// <param name="dl">下拉列表 </param>
    /// <param name="bindname">要绑定的字段名称</param>
    /// <param name="values">要绑定的值字段 </param>
    /// <param name="selectedtext">下拉列表的显示的字符串</param>
    /// <param name="sqlstr">查询字符串</param>
    public static void dropdownlistBind3(DropDownList dl, string bindname, string values, string selectedtext, string sqlstr)
    {
        // Binds bindname as text and values as value, then selects the first item whose trimmed
        // text equals selectedtext, case-sensitively. If nothing matches, or selectedtext is
        // empty, a blank item is appended and selected; after a match no blank item is added. A
        // null selectedtext passes the emptiness test but equals no text, so it acts as no match.
        SqlConnection con = LDBcon.getcon();
        // Open sits before the try, so a connection failure reaches the caller. Later errors, such
        // as an unknown bindname column, are caught and ignored, leaving the list as far as it
        // got.
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            SqlDataReader dr;
            dr = cmd.ExecuteReader();
            dl.DataTextField = bindname;
            dl.DataValueField = values;
            dl.DataSource = dr;
            dl.DataBind();
            Boolean flag = false;
            if (selectedtext != "")
            {
                for (int i = 0; i < dl.Items.Count; i++)
                {

                    if (dl.Items[i].Text.Trim() == selectedtext)
                    {

                        dl.Items[i].Selected = true;

                        flag = true;
                        break;
                    }
                }
            }
            if (flag == false)
            {
                dl.Items.Add("");
                // FindByText takes the first item with empty text, so a bound row with empty text
                // would be selected instead of the appended one.
                dl.Items.FindByText("").Selected = true;
            }
            dr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
    }
    ///   <summary>   
    /// 把查询结果做为一个datatable返回
    ///   </summary>   
    ///   <param name="sqlstr">要执行的sql语句</param>   
    ///   <returns>返回一个datatable</returns>
    public static DataTable getTbl(string sqlstr)
    {
        // Because the connection is opened here, Fill leaves it open and the finally block closes
        // it. Query errors are rethrown unchanged after that, and the result is the DataSet table
        // named "table".
        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlDataAdapter adapter = new SqlDataAdapter();
        DataSet ds = new DataSet();
        try
        {
            adapter.SelectCommand = new SqlCommand();
            adapter.SelectCommand.Connection = con;
            adapter.SelectCommand.CommandText = sqlstr;
            adapter.SelectCommand.CommandType = CommandType.Text;
            adapter.Fill(ds, "table");
        }
        catch { throw; }
        finally
        {
            con.Close();
        }
        return ds.Tables["table"];
    }
    public static DataTable getlist(string proc, int id, string procid)
    {

        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlDataAdapter adapter = new SqlDataAdapter();
        DataSet ds = new DataSet();
        try
        {
            adapter.SelectCommand = new SqlCommand();
            adapter.SelectCommand.Connection = con;
            adapter.SelectCommand.CommandText = proc;
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter iPageSize = new SqlParameter(procid, SqlDbType.Int);
            iPageSize.Direction = ParameterDirection.Input;
            iPageSize.Value = Convert.ToInt32(id);
            adapter.SelectCommand.Parameters.Add(iPageSize);
            adapter.Fill(ds, "table");
        }
        catch { throw; }
        finally
        {
            con.Close();
        }
        return ds.Tables["table"];

    }

    #region 绑定dropdown
    /// <summary>
    /// 绑定dropdown
    /// </summary>
    /// <param name="dl">dropdown</param>
    /// <param name="name">dropdown名称</param>
    public static void droplistInsert(DropDownList dl, string name)
    {
        // name is sent as a parameter, with null becoming an empty string. Without DataValueField,
        // each item's value equals its nameValue text. No blank item is added, nothing is
        // selected, and errors after Open are ignored.
        string sqlstr = "select * from dataDetails where dataName=@dataName";
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@dataName", name ?? "");
            SqlDataReader dr;
            dr = cmd.ExecuteReader();
            dl.DataTextField = "nameValue";
            dl.DataSource = dr;
            dl.DataBind();
            dr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
    }

    #endregion

    /// <summary>
    /// 绑定下拉列表
    /// </summary>
    /// <param name="dl">下拉列表 </param>
    /// <param name="bindname">要绑定的字段名称</param>
    /// <param name="values">要绑定的值字段 </param>
    /// <param name="selectedtext">下拉列表的显示的字符串</param>
    /// <param name="sqlstr">查询字符串</param>
    public static void dropdownlistBind(DropDownList dl, string bindname, string values, string selectedtext, string sqlstr)
    {
        // Unlike dropdownlistBind3, this matches on trimmed value and always appends a blank item,
        // selected only when nothing matched. selectedtext.Trim() runs after DataBind inside the
        // try, so a null selectedtext throws, is caught, and leaves the list without the blank
        // item. A padded selectedtext " 5 " passes the check but never equals the value "5".
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            SqlDataReader dr;
            dr = cmd.ExecuteReader();
            dl.DataTextField = bindname;
            dl.DataValueField = values;
            dl.DataSource = dr;
            dl.DataBind();
            Boolean flag = false;
            if (selectedtext.Trim() != "")
            {
                for (int i = 0; i < dl.Items.Count; i++)
                {
                    if (dl.Items[i].Value.Trim() == selectedtext)
                    {

                        dl.Items[i].Selected = true;

                        flag = true;
                        break;
                    }
                }
            }
            if (flag == false)
            {
                dl.Items.Add("");
                dl.Items.FindByText("").Selected = true;
            }
            else
            {
                dl.Items.Add("");
            }
            dr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Same steps as the DropDownList overload, applied to an HtmlSelect.
    /// </summary>
    public static void dropdownlistBind(HtmlSelect dl, string bindname, string values, string selectedtext, string sqlstr)
    {
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            SqlDataReader dr;
            dr = cmd.ExecuteReader();
            dl.DataTextField = bindname;
            dl.DataValueField = values;
            dl.DataSource = dr;
            dl.DataBind();
            Boolean flag = false;
            if (selectedtext.Trim() != "")
            {
                for (int i = 0; i < dl.Items.Count; i++)
                {
                    if (dl.Items[i].Value.Trim() == selectedtext)
                    {

                        dl.Items[i].Selected = true;

                        flag = true;
                        break;
                    }
                }
            }
            if (flag == false)
            {
                dl.Items.Add("");
                dl.Items.FindByText("").Selected = true;
            }
            else
            {
                dl.Items.Add("");
            }
            dr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
    }
    /// <summary>
    /// 绑定下拉列表
    /// </summary>
    /// <param name="dl">下拉列表 </param>
    /// <param name="bindname">要绑定的字段名称</param>
    /// <param name="selectedtext">下拉列表的显示的字符串</param>
    /// <param name="sqlstr">查询字符串</param>
    public static void dropdownlistBind2(DropDownList dl, string bindname, string selectedtext, string sqlstr, int p)
    {
        // Text-only binding, so values equal texts; matching is on trimmed text. A blank item is
        // always appended but is selected only when nothing matched and p is 1. With p = 0 and no
        // match, nothing is marked selected and the list shows its first bound row.
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {

            SqlCommand cmd = new SqlCommand(sqlstr, con);
            cmd.CommandType = CommandType.Text;
            SqlDataReader dr;
            dr = cmd.ExecuteReader();
            dl.DataTextField = bindname;
            dl.DataSource = dr;
            dl.DataBind();
            Boolean flag = false;
            if (selectedtext != "")
            {
                for (int i = 0; i < dl.Items.Count; i++)
                {
                    if (dl.Items[i].Text.Trim() == selectedtext)
                    {
                        dl.Items[i].Selected = true;
                        flag = true;
                        break;
                    }
                }
            }
            if (flag == false && p == 1)
            {
                dl.Items.Add("");
                dl.Items.FindByText("").Selected = true;
            }
            else
            {
                dl.Items.Add("");

            }
            dr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
    }
}
