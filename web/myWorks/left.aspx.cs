/*
 * Builds the side navigation for the logged-in user and supplies the pending-item counts shown
 * beside its entries. On first load it resolves the user's role id and role name and passes them,
 * with the tree control and a root id, to LDBcon.get22. On every request a numeric "a" query value
 * picks the open accordion pane. getApp runs one count query per item type through queryValue.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class myWorks_left : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        if (!IsPostBack)
        {
            string lgid = Session["loginid"].ToString().Trim();
            object roleValue = queryValue("select roleid from vtUser where loginid=@loginid", lgid);
            // A missing user row gives null and a NULL roleid gives DBNull. Both fall back to role
            // 0, and so does any database error, because queryValue returns null then.
            int roleid = (roleValue == null || roleValue == DBNull.Value) ? 0 : Convert.ToInt32(roleValue);
            string rolename = LDBcon.comClassRetStr("select rolename from vtrole where  roleid= " + roleid, "rolename").ToLower();
            string rootid = LDBconTow.getstring_top();
            LDBcon.get22(treeV_sendFile, rootid, "K0", "sendFile.aspx", "homeRight", roleid, lgid, rolename);
        }
        // This runs on postbacks too. toApproveDelete reloads this page as left.aspx?a=1 to open
        // the second pane, and a non-numeric value makes Convert.ToInt32 throw.
        if (Request["a"] != null)
        {
            int index = Convert.ToInt32(Request.QueryString["a"].Trim());
            Accordion1.SelectedIndex = index;
        }
    }
    private static object queryValue(string sql, string loginid)
    {
        SqlConnection conn = LDBcon.getcon();
        try
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@loginid", loginid);
            conn.Open();
            return cmd.ExecuteScalar();
        }
        catch
        {
            return null;
        }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// 获取公文审批待解决数量
    /// </summary>
    /// <param name="apptype"></param>
    /// <returns></returns>
    public string getApp(string apptype)
    {
        if (Session["loginid"] == null)
            return "";
        string loginid = Session["loginid"].ToString();
        string _num = "";
        // Each key maps to one COUNT query filtered by the user's login id. For example, "delApp"
        // counts pending destruction requests awaiting this user, which are the same rows
        // toApproveDelete lists.
        switch (apptype)
        {
            case "createChe":
                _num = Convert.ToString(queryValue("select count(toApproveFile.id) as countid from toApproveFile where ((leaderid=@loginid and toapproveFile.state='待审') )", loginid));
                break;
            case "createApp":
                _num = Convert.ToString(queryValue("select count(toApproveFile.id) as countid from toApproveFile where ((leaderid=@loginid and toapproveFile.state='待批') )", loginid));
                break;
            case "updateApp":
                _num = Convert.ToString(queryValue("select count(fileapp.id) as countid from fileapp,vtfile where  fileapp.approverid=@loginid and (fileapp.state='待批') and fileapp.lenderState='修改' and (fileapp.fileno=vtfile.fileno)", loginid));
                break;
            case "delApp":
                _num = Convert.ToString(queryValue("select count(id) as countid from fileapp where approverid=@loginid and (state='待批') and lenderState='销毁'", loginid));
                break;
            case "lendApp":
                _num = Convert.ToString(queryValue("select count(id) as countid from lentFile where  approverid=@loginid and (state='待批') ", loginid));
                break;
            case "meToSend":
                _num = Convert.ToString(queryValue("select count(id) as countid from vtfile where  sender=@loginid and filestate='待发送文件'", loginid));
                break;
            // fileForMe1 and fileForMe2 differ only in the read flag. Both skip withdrawn files
            // and files whose end date has passed.
            case "fileForMe1":
                _num = Convert.ToString(queryValue("select count(id) as countid from sentFile  where reads='未读' and  withDrawal=0 and (edate is null or edate > '" + System.DateTime.Now + "') and   receiver=@loginid", loginid));
                break;
            case "fileForMe2":
                _num = Convert.ToString(queryValue("select count(id) as countid from sentFile  where reads='已读' and  withDrawal=0 and (edate is null or edate > '" + System.DateTime.Now + "') and   receiver=@loginid", loginid));
                break;
        }
        // An unknown apptype leaves _num empty, and Convert.ToString of a null result is also
        // empty, so both show as "0".
        if (_num == "")
            _num = "0";
        
        return _num;
    }
}
