/*
 * Adds a named entry to the dataDic table from a popup window. Button1_Click rejects an empty or
 * already used name and inserts the name with its description. It then writes an audit log entry
 * under the user's display name and address, reloads the opener so its list shows the new entry,
 * and clears the form for the next one.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_addDicName : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // An expired session leaves the page showing a message, with Button1 disabled.
        if (Session["loginID"] == null)
        {
            lblState.Text = "您的会话已经过期！";
            lblState.Visible = true;
            Button1.Enabled = false;
            return;
        }

        this.TextBox1.Focus();
        // Making Button1 the default lets Enter submit the form.
        this.Form.DefaultButton = "Button1";
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (this.TextBox1.Text.Trim() == "")
        {
            lblState.Text = "枚举名称不能为空！";
            lblState.Visible = true;
            return;
        }
        if(Session["loginid"]==null)
        {
            lblState.Text="你的回话已经过期！";
            lblState.Visible=true;
            return;
        }
        string loginid= Session["loginid"].ToString();

        string mstr;
        mstr = "select * from dataDic where dataname='" + TextBox1.Text.Trim().Replace("'", "''") + "'";
        
        // A name already in dataDic stops the add, so each name is stored once.
        if (LDBcon.checkexit(mstr))
        {
            lblState.Text = "  状态提示：枚举名称已经存在！";
            lblState.Visible = true;
            return;
        }
        bool fb;
        string username;
        string hostName;
        mstr = "insert into dataDic (dataname,datadescription) values ('" + TextBox1.Text.Trim().Replace("'", "''") + "','" + TextBox3.Text.Trim().Replace("'", "''") + "')";
        fb = LDBcon.executeQryBool(mstr);
        // A failed insert stops before anything is logged or the opener reloaded.
        if (fb == false)
        {
            lblState.Text = "  状态提示：添加失败！";
            lblState.Visible = true;
            return;
        }
        //获得中文姓名
        username = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");
        hostName = "";
        hostName  = Request.ServerVariables["REMOTE_ADDR"] ;
        BelveTia.insertvtLog(username, "添加枚举值: " + TextBox1.Text.Trim() + "", "数据字典操作", System.DateTime.Now, hostName);
        // Reloading the opening window shows the new entry in the list that opened this popup.
        Response.Write("<script>window.opener.location.reload();</script>");
        lblState.Text = "  状态提示：添加成功！";
        lblState.Visible = true;
        this.TextBox3.Text = "";
        this.TextBox1.Text = "";
        this.TextBox1.Focus();
        
        
    }
    protected void TextBox1_TextChanged(object sender, EventArgs e)
    {
        lblState.Text = "";
    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        this.TextBox3.Text = "";
        this.TextBox1.Text = "";
        this.TextBox1.Focus();
    }
}
