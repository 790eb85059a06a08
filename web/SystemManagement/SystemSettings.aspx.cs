/*
 * Shows and edits the settings stored as child elements of the configuration root in vtConfig.xml,
 * one folder above this page. Page_Load first requires a logged-in session and either the sysMgt
 * right or the db_owner role. On the first request it then calls Bing, which copies each known
 * element into its text box, drop-down or check box. Button1_Click reloads the same file, writes
 * the control values back into the elements that already exist, saves the whole document and
 * reports the result in lblState. The file is read afresh on each call, so no XML state is kept
 * between requests.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class SystemManagement_SystemSettings : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing login sends the user to the relogin page before the session value is read
        // below.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginID"].ToString();
        // The role name is lowercased so the db_owner test below matches whatever casing the role
        // table stores. Single quotes in the login are doubled so they stay inside the SQL
        // literal.
        string role_name = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower(); 
        // Access needs either the sysMgt right on vtRole or the db_owner role; failing both
        // redirects to the no-authority page.
        if (document.checkRight(loginid, "vtRole", "sysMgt") == false && role_name != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        // Binding only on the first request keeps values the user has entered from being
        // overwritten by the file contents before Button1_Click reads them.
        if (!IsPostBack)
        {
            Bing();
        }
    }
    //绑定数据到控件
    public void Bing()
    {
        try
        {
            // Each recognised element is copied into its control. Unrecognised elements are
            // skipped, and controls whose element is absent keep their markup defaults.
            XmlDocument doc = new XmlDocument();
            doc.Load(Server.MapPath("../vtConfig.xml"));
            // If the document has no configuration root, SelectSingleNode returns null, reading
            // ChildNodes throws, and the catch below passes the exception on.
            XmlNodeList Nodes = doc.SelectSingleNode("configuration").ChildNodes;
            foreach (XmlNode node in Nodes)
            {
                // Names are trimmed and lowercased before comparing, so techEmail, TECHEMAIL and
                // techemail all fill TxtMail.
                if (node.Name.Trim().ToLower() == "techemail")
                {
                    this.TxtMail.Text = node.InnerText.Trim();
                }
                else if (node.Name.Trim().ToLower() == "techpass")
                {
                    this.TxtPwd.Text = node.InnerText.Trim();
                }
                else if (node.Name.Trim().ToLower() == "smtp")
                {
                    this.TxtSmtp.Text = node.InnerText.Trim();
                }
                else if (node.Name.Trim().ToLower() == "pop3")
                {
                    this.TxtPop3.Text = node.InnerText.Trim();
                }
                else if (node.Name.Trim().ToLower() == "backupvirtual")
                {
                    this.TxtBackUpRoot.Text = node.InnerText.Trim();
                }
                else if (node.Name.Trim().ToLower() == "filesavein")
                {
                    // FindByValue returns null when the stored text matches no list value, and the
                    // assignment then throws. The stored value must therefore be one of the items
                    // declared for DropDownList1; the same holds for DropDownList2 and
                    // DropDownList3.
                    this.DropDownList1.Items.FindByValue(node.InnerText.Trim()).Selected = true;
                }
                else if (node.Name.Trim().ToLower() == "attsavein")
                {
                    this.DropDownList2.Items.FindByValue(node.InnerText.Trim()).Selected = true;
                }
                else if (node.Name.Trim().ToLower() == "assentafterea")
                {
                    // Only the exact text true, after trimming, ticks the box; True, 1 or an empty
                    // element all leave it unticked. The remaining check boxes follow the same
                    // rule.
                    this.CheckBox1.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "asonfileaftercheck")
                {
                    this.chk_toCheck.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "saveoldver")
                {
                    this.chk_saveOldVer.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "changeverwhenupdate")
                {
                    this.CheckBox2.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "eaafterupdate")
                {
                    this.CheckBox3.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "lockinchecker")
                {
                    this.CheckBox14.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "lockineapeople")
                {
                    this.CheckBox5.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "lockinupdateeapeople")
                {
                    this.CheckBox6.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "lockindeleapeople")
                {
                    this.CheckBox7.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "lockinlendeapeople")
                {
                    this.CheckBox8.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "fileadminmgttree")
                {
                    this.chk_mgtTree.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "dellocalafterlotsadd")
                {
                    this.CheckBox11.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "singlefileright")
                {
                    this.chk_singleFile.Checked = ((node.InnerText.Trim() == "true") ? true : false);
                }
                else if (node.Name.Trim().ToLower() == "defaultfilestate")
                {
                    this.DropDownList3.Items.FindByValue(node.InnerText.Trim()).Selected = true;
                }
                else if (node.Name.Trim().ToLower() == "serverip")
                {
                    // Unlike the entries above, the server values are copied without trimming, so
                    // any surrounding whitespace in the element reaches the text boxes.
                    this.txt_ip.Text = node.InnerText;
                }
                else if (node.Name.Trim().ToLower() == "serversa")
                {
                    txt_sa.Text = node.InnerText;
                }
                else if (node.Name.Trim().ToLower() == "serverpwd")
                {
                    txt_sa_pwd.Text = node.InnerText;
                }
                else if (node.Name.Trim().ToLower() == "pspace")
                {
                    // txt_pspace is an HTML input, so its content is set through Value rather than
                    // Text.
                    txt_pspace.Value = node.InnerText;
                }
            }
        }
        catch (Exception ex)
        {
            throw;
        }

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // The file is reloaded here rather than reusing what Bing read, so the edit applies to the
        // current contents. Only elements that already exist are updated; no new elements are
        // created.
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Server.MapPath("../vtConfig.xml"));
            XmlNodeList Nodes = doc.SelectSingleNode("configuration").ChildNodes;
            foreach (XmlNode node in Nodes)
            {
                // Most names here are compared with their exact casing, unlike in Bing, so an
                // element is rewritten only when its tag matches the spelling in the branch.
                // saveoldver, asonfileaftercheck and fileadminmgttree are compared lowercased.
                if (node.Name.Trim() == "techEmail")
                {
                    node.InnerText = this.TxtMail.Text;
                }
                else if (node.Name.Trim() == "techPass")
                {
                    // A blank password box keeps the stored techPass value, so the password need
                    // not be retyped to save other settings.
                    if (this.TxtPwd.Text.Trim() != "")
                    {
                        node.InnerText = this.TxtPwd.Text.Trim();
                    }
                }
                else if (node.Name.Trim() == "smtp")
                {
                    node.InnerText = this.TxtSmtp.Text;
                }
                else if (node.Name.Trim() == "pop3")
                {
                    node.InnerText = this.TxtPop3.Text;
                }
                else if (node.Name.Trim() == "backUpVirtual")
                {
                    node.InnerText = this.TxtBackUpRoot.Text;
                }

                // This starts a second, separate if chain, and a third starts at the
                // fileadminmgttree test. Each element is tested against all three chains, but the
                // names differ, so at most one branch writes to it.
                if (node.Name.Trim() == "fileSaveIn")
                {
                    // An empty selection writes an empty element; any other selection writes its
                    // trimmed value.
                    if (this.DropDownList1.SelectedValue.Trim() != "")
                    {
                        node.InnerText = this.DropDownList1.SelectedValue.Trim();
                    }
                    else
                    {
                        node.InnerText = "";
                    }
                }
                else if (node.Name.Trim() == "attSaveIn")
                {
                    node.InnerText = this.DropDownList2.SelectedValue.Trim();
                }
                else if (node.Name.Trim() == "asSentAfterEA")
                {
                    // Check boxes are stored as the lowercase words true or false, the exact form
                    // Bing tests for when reading them back.
                    node.InnerText = ((this.CheckBox1.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "ChangeVerWhenUpdate")
                {
                    node.InnerText = ((this.CheckBox2.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "EAafterUpdate")
                {
                    node.InnerText = ((this.CheckBox3.Checked == true) ? "true" : "false");
                }
                
                else if (node.Name.Trim().ToLower() == "saveoldver")
                {
                    node.InnerText = ((this.chk_saveOldVer.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim().ToLower() == "asonfileaftercheck")
                {
                    node.InnerText = ((this.chk_toCheck.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "LockInEApeople")
                {
                    node.InnerText = ((this.CheckBox5.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "LockInUpdateEApeople")
                {
                    node.InnerText = ((this.CheckBox6.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "LockInDelEApeople")
                {
                    node.InnerText = ((this.CheckBox7.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "LockInLendEApeople")
                {
                    node.InnerText = ((this.CheckBox8.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "DelLocalAfterLotsAdd")
                {
                    node.InnerText = ((this.CheckBox11.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "singleFileRight")
                {
                    node.InnerText = ((this.chk_singleFile.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "defaultFileState")
                {
                    node.InnerText = DropDownList3.SelectedValue.Trim();
                }
                if (node.Name.Trim().ToLower() == "fileadminmgttree")
                {
                    node.InnerText = ((this.chk_mgtTree.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "LockInChecker")
                {
                    node.InnerText = ((this.CheckBox14.Checked == true) ? "true" : "false");
                }
                else if (node.Name.Trim() == "serverIp")
                {
                    node.InnerText = this.txt_ip.Text.Trim();
                }
                else if (node.Name.Trim() == "serverSa")
                {
                    node.InnerText =this.txt_sa.Text.Trim();

                }
                else if (node.Name.Trim() == "serverPwd")
                {
                    // As with techPass, a blank box leaves the stored serverPwd unchanged.
                    if (txt_sa_pwd.Text.Trim() != "")
                    {
                        node.InnerText = this.txt_sa_pwd.Text.Trim();
                    }
                }
                else if (node.Name.Trim() == "pspace")
                {
                    // An empty pspace box is saved as 0 rather than as an empty element. For
                    // example, a cleared box writes 0, while 500 is written as given.
                    if (txt_pspace.Value.Trim() == "")
                    {
                        node.InnerText = "0";
                    }
                    else
                    {
                        node.InnerText = txt_pspace.Value.Trim();
                    }
                }
            }
            // The whole document is written back over the same file only after every element has
            // been visited. An exception in any earlier step skips the save and leaves the file
            // unchanged.
            doc.Save(Server.MapPath("../vtConfig.xml"));
            this.lblState.Text = "成功更新数据！";
        }
        catch (Exception ex)
        {
            // Any failure, whether in loading, from a missing root or in writing, is shown as its
            // message in lblState rather than thrown.
            this.lblState.Text = ex.Message;
        }
    }
}
