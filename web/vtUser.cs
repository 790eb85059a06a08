/*
 * Plain data holder for one user, with three private strings exposed through the Loginid, Uname
 * and Dept properties without any checks.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// vtUser 的摘要说明
/// </summary>
public class vtUser
{
    private string loginid; 
    private string uname;
    private string dept;

    public string Loginid
    {
        get { return loginid; }
        set { loginid = value; }
    }

    public string Uname
    {
        get { return uname; }
        set { uname = value; }
    }

    public string Dept
    {
        get { return dept; }
        set { dept = value; }
    }

    /// <summary>
    /// All three fields stay null until set.
    /// </summary>
    public vtUser()
    {
    }
}
