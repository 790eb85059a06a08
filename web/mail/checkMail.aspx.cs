/*
 * Shows one received message in a DetailsView and marks it read. On the first request Page_Load
 * gets the id from GetMsgId, sets reads to 1 if it was 0, and binds the view through gridBind. The
 * Get* helpers format bound values for the view's markup. The link button handlers look up the
 * message's attachment id and write a script that opens an attachment page in a new window.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
public partial class mail_checkMail : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string id = GetMsgId();
            // A non-empty result means a row with reads=0 exists, so the update runs only for
            // unread messages.
            string b = LDBcon.comClassRetStr("select reads from msg where id =" + id + " and reads=0", "reads");
            if (b != "")
            {
                LDBcon.executeQry("update msg set reads=1 where id= " + id);
            }
            gridBind();
        }
    }
    protected string GetMsgId()
    {
        long msgId;
        // The session check comes before the count query, so short-circuiting stops ToString from
        // being called on a missing login id.
        if (long.TryParse((Request.QueryString["id"] ?? "").Trim(), out msgId) && Session["loginid"] != null
            && Convert.ToInt32(DBHelper.GetScalar("select count(*) from msg where id=@id and receiverid=@loginid", new SqlParameter("@id", msgId), new SqlParameter("@loginid", Session["loginid"].ToString()))) > 0)
        {
            return msgId.ToString();
        }
        // The text "0" is returned when parsing fails or the user is not the receiver, and queries
        // built from it still get numeric text.
        return "0";
    }
    protected void gridBind()
    {
        // Because the id comes from GetMsgId, the WHERE clause always compares against numeric
        // text.
        string select = "SELECT [id], [attId], [topic], [contents], [cdate], [reads], [urgent], [senderId] FROM [msg] WHERE ([id] =" + GetMsgId() + ")";
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = select;
        DetailsView1.DataBind();
    }

    protected void LinkButton2_Click(object sender, EventArgs e)
    {
        // The message id is read from the Label2 control in the view's first row.
        Label l1 = DetailsView1.Rows[0].FindControl("Label2") as Label;
        string attid = LDBcon.comClassRetStr("select attid from msg where id=" + l1.Text, "attid").Trim();

        if (attid != "")
        {
            Response.Write("<script>");
            Response.Write(" window.open('../Document/openDoc.aspx?from=msgAttachs&id=" + attid + "','','');");
            Response.Write("</script>");
        }
        else
        {
            // Row 8 holds Label5, which is shown when the message has no attachment id.
            Label l3 = DetailsView1.Rows[8].FindControl("Label5") as Label;
            l3.Visible = true;
        }
    }
    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + Convert.ToString(o) + "'", "Uname");
    }
    protected string Getattname(object o)
    {
        return LDBcon.comClassRetStr("select attname from msgAttachs where id=" + Convert.ToString(o), "attname");
    }
    protected string Getattname2(object o)
    {
        // The fixed label is returned only when an attachment row exists, so messages without one
        // get empty link text.
        bool a = LDBcon.checkexit("select attname from msgAttachs where id=" + Convert.ToString(o));
        if (a)
        {
            return "下载";
        }
        else
        {
            return "";
        }
    }
    protected string Getimg(object o)
    {
        // The boolean bound value picks one of two image file names.
        string str = Convert.ToBoolean(o) ? "yd.gif" : "wd.gif";
        return str;
    }
    protected string Getimg1(object o)
    {
        string str = Convert.ToBoolean(o) ? "db.gif" : "wb.gif";
        return str;
    }
    protected string Getjj(object o)
    {
        string str = Convert.ToBoolean(o) ? "紧急" : "普通";
        return str;
    }
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        // Unlike LinkButton2, the id here comes from the query string through GetMsgId, and the
        // download page opens in a fixed-size popup.
        string attid = LDBcon.comClassRetStr("select attid from msg where id=" + GetMsgId(), "attid").Trim();
        Response.Write("<script>");
        Response.Write(" window.open('../myapp/downfile.aspx?tblName=msgAttachs&id=" + attid + "','','width=571,height=150,top=260,left=300');");
        Response.Write("</script>");
    }
}
