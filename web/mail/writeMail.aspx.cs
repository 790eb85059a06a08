/*
 * Composes a message to users picked from a paged grid of all vtUser rows and inserts one msg row
 * per picked login id. The picked ids live in ViewState["uid"], which is created on first load and
 * rewritten by the checkbox handlers. Those handlers also rebuild TextBox1 as each picked user's
 * name in parentheses. GridView1_DataBound re-checks picked rows after every bind. Button1_Click
 * checks topic and content, optionally stores one uploaded file through Fileupload.FileToSqlBlob
 * and links its id to every inserted row, then clears the form and selection and reloads the
 * parent window's homeLeft frame.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

public partial class SystemManagement_Default : System.Web.UI.Page
{
    /// <summary>
    /// The login check runs on every request, postbacks included, and the selection list is created
    /// only on first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        if (!this.IsPostBack)
        {
            List<string> wjlj = new List<string>();
            this.ViewState["uid"] = wjlj;
            grid1Bind();
        }
    }
    protected void grid1Bind()
    {
        // Lists every user with no filter; the grid handles paging.
        string qry = "SELECT [Uid], [loginId], [Uname] FROM [vtUser]";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = qry;
        GridView1.DataBind();
    }
    /// <summary>
    /// An empty topic or content stops before any insert and leaves the form and selection as they
    /// were.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Write("../relogin.aspx");
            return;
        }
        string senderId = Session["loginid"].ToString();
        if (TextBox2.Text.Trim() == "")
        {
            Label2.Text = "主题不能为空！";
            Label2.Visible = true;
            return;
        }
        if (TextBox3.Text.Trim() == "")
        {
            Label2.Text = "内容不能为空！";
            Label2.Visible = true;
            return;
        }
        try
        {
            if (FileUpload1.HasFile)
            {
             string filename=   FileUpload1.PostedFile.FileName.Trim();
             // Single quotes are doubled because string.Format places these values inside quoted
             // SQL literals.
             string topic = TextBox2.Text.Trim().Replace("'", "''");
             string contents = TextBox3.Text.Trim().Replace("'", "''");
             string urgent = CheckBox1.Checked ? "1" : "0";
             List<string> receiverIds = this.ViewState["uid"] as List<string>;
             string receiverId = "";
                Stream fs= FileUpload1.PostedFile.InputStream;
                // The returned string is used as the attachment id and goes unquoted into the
                // insert. A null or empty result throws into the catch, so nothing is sent.
                String att = Fileupload.FileToSqlBlob(filename,fs);
                if (fs != null)
                {
                    fs = null;
                }
                
                if (att != null && att != "")
                {
                // All recipients share the same attachment id, so one stored file serves every
                // copy.
                for (int i = 0; i < receiverIds.Count; i++)
                {
                    receiverId = receiverIds[i];
                    // Blank ids are skipped. With no recipients picked, nothing is inserted, yet
                    // the success text is still shown.
                    if (receiverId.Trim() != "")
                    {
                        string qry = "insert into msg (receiverId,senderId,topic,contents,cdate,urgent,attId,toDO) values ('{0}','{1}','{2}','{3}','{4}','{5}',{6},{7})";
                        LDBcon.executeQry(string.Format(qry, new object[] { receiverId, senderId, topic, contents, DateTime.Now.ToString(), urgent,att,0}));
                    }
                }
            }
                else
                {
                    throw new Exception();
                }
            }
            else
            {
                string topic = TextBox2.Text.Trim().Replace("'", "''");
                string contents = TextBox3.Text.Trim().Replace("'", "''");
                string urgent = CheckBox1.Checked ? "1" : "0";
                List<string> receiverIds = this.ViewState["uid"] as List<string>;
                string receiverId = "";

                for (int i = 0; i < receiverIds.Count; i++)
                {
                    receiverId = receiverIds[i];
                    if (receiverId.Trim() != "")
                    {
                        string qry = "insert into msg (receiverId,senderId,topic,contents,cdate,urgent,toDo) values ('{0}','{1}','{2}','{3}','{4}','{5}',{6})";
                        LDBcon.executeQry(string.Format(qry, new object[] { receiverId, senderId, topic, contents, DateTime.Now.ToString(), urgent,0 }));
                    }
                }
            }
           Label2.Text = "发送成功！";
        }
        catch (Exception)
        {
            // Any failure shows the failure text, including one partway through the loop. Rows
            // inserted before the failure stay.
            Label2.Text = "发送失败！";
        }
        // The form and selection are cleared whether sending succeeded or failed, and the script
        // reloads the left frame with a=1.
        grid1Bind();
        TextBox1.Text = "";
        TextBox2.Text = "";
        TextBox3.Text = "";
        CheckBox1.Checked = false;
        this.ViewState["uid"] = new List<string>();
        string msg = "<script>window.parent['homeLeft'].location='./myMailleft.aspx?a=1'</script>";
        Response.Write(msg);
    }
    /// <summary>
    /// Adds or removes one user's login id, held in the checkbox's ValidationGroup. It then
    /// rebuilds the recipient text from the whole list in pick order: picking users named A then B
    /// gives "(A)(B)". Each name costs one vtUser lookup.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        Label2.Text = "";
        CheckBox box = sender as CheckBox;
        List<string> uids = this.ViewState["uid"] as List<string>;
        if (box.Checked)
        {
            if (!uids.Contains(box.ValidationGroup))
            {
                uids.Add(box.ValidationGroup);
            }
            if (uids.Count != 0)
            {
                string emails = "";
                for (int k = 0; k < uids.Count; k++)
                {
                    emails = emails + "(" + LDBcon.comClassRetStr("select Uname from vtuser where loginid='" + uids[k] + "'", "Uname").Trim() + ")";
                }
                TextBox1.Text = emails;
            }
            else
            {
                TextBox1.Text = "";
            }
        }
        else
        {
            if (uids.Contains(box.ValidationGroup))
            {
                uids.Remove(box.ValidationGroup);
            }
            if (uids.Count != 0)
            {
                string emails = "";
                for (int k = 0; k < uids.Count; k++)
                {
                    emails = emails + "(" + LDBcon.comClassRetStr("select Uname from vtuser where loginid='" + uids[k] + "'", "Uname").Trim() + ")";
                }
                TextBox1.Text = emails;
            }
            else
            {
                TextBox1.Text = "";
            }
        }
        this.ViewState["uid"] = uids;
    }
    /// <summary>
    /// Select-all for the current page. Checkbox state changes only for rows whose membership
    /// changes, and picks on other pages are kept.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label2.Text = "";
        CheckBox box = sender as CheckBox;
        List<string> uids = this.ViewState["uid"] as List<string>;
        if (box.Checked)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cb = GridView1.Rows[i].Cells[3].FindControl("CheckBox3") as CheckBox;
                if (!uids.Contains(cb.ValidationGroup))
                {
                    uids.Add(cb.ValidationGroup);
                    cb.Checked = true;
                }
            }
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cb = GridView1.Rows[i].Cells[3].FindControl("CheckBox3") as CheckBox;
                if (uids.Contains(cb.ValidationGroup))
                {
                    uids.Remove(cb.ValidationGroup);
                    cb.Checked = false;
                }
            }
        }
        if (uids.Count != 0)
        {
            string emails = "";
            for (int k = 0; k < uids.Count; k++)
            {
                emails = emails + "(" + LDBcon.comClassRetStr("select Uname from vtuser where loginid='" + uids[k] + "'", "Uname").Trim() + ")";
            }
            TextBox1.Text = emails;
        }
        else { TextBox1.Text = ""; }
        this.ViewState["uid"] = uids;
    }
    /// <summary>
    /// Re-checks rows for picked users after every bind, so picks persist across page changes.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> uids = this.ViewState["uid"] as List<string>;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox cb = GridView1.Rows[i].Cells[3].FindControl("CheckBox3") as CheckBox;
            if (uids.Contains(cb.ValidationGroup))
            {
                cb.Checked = true;
            }
        }
    }
    /// <summary>
    /// Sets the new page before rebinding so that grid1Bind shows it.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
}
