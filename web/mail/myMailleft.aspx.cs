using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_myMailleft : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        int aindex = 0;
        if (Request["a"] != null)
        {
            aindex = Convert.ToInt32(Request["a"]);
            this.Accordion1.SelectedIndex = aindex;
        }
    }
    protected string getRead()
    {
        if (Session["loginid"] != null)
        {
            string str = LDBcon.comClassRetStr("select count(*) as count from msg where reads=0 and  receiverId='" + Session["loginid"].ToString().Trim() + "' and del=0", "count");
            return str;
        }
        else
        {
            return "";
        }
    }
    protected string getUnread()
    {
        if (Session["loginid"] != null)
        {
            string str = LDBcon.comClassRetStr("select count(*) as num from msg where reads=1 and  receiverId='" + Session["loginid"].ToString().Trim() + "' and del=0", "num");
            return str;
        }
        else
        {
            return "";
        }
    }
    protected string getBin()
    {
        if (Session["loginid"] != null)
        {
            string str = LDBcon.comClassRetStr("select count(*) as num from msg where  receiverId='" + Session["loginid"].ToString().Trim() + "' and del=1", "num");
            return str;
        }
        else
        {
            return "";
        }
    }
    protected string getToDo()
    {
        if (Session["loginid"] != null)
        {
            string str = LDBcon.comClassRetStr("select count(*) as num from msg where  receiverId='" + Session["loginid"].ToString().Trim() + "' and del=0 and toDo=1", "num");
            return str;
        }
        else
        {
            return "";
        }
    }
}
