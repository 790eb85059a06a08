using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SystemManagement_sysFtp : System.Web.UI.Page
{
    protected const string ftpDefaultPath = "/ftpFiles";
    protected const string DefaultFolder = "../folderFiles";
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        if (!IsPostBack)
        {
            //判断画面访问权限
            string loginname = Session["loginid"].ToString();
            string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginname + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            if (!document.checkRight(loginname, "vtRole", "ftpMgt"))
            {
                if (rolename != "db_owner")
                {
                    Response.Redirect("../NoAuthority.aspx");
                }

            }
            this.Panel1.Visible = false;
            this.lblState.Text = "";
            int roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + loginname + "'", "roleid");
            //判断是否有添加ftp记录权限
            if (LDBcon.checkexit("select ftpMgt from vtrole where ftpMgt=1 and roleid=" + roleid) || loginname == "admin")
            {
                this.ImageButton2.Enabled = true;
                this.ImageButton2.ToolTip = "创建ftp";
            }
            this.gridBind();
        }
    }
    protected void gridBind()
    {
        string strcmd = "SELECT  [ftpname] as ftp名称 , [ftppath] as ftp路径 ,[ftplogin] as 登陆名 , [ftpDefault] as 默认ftp  FROM [ftpLogin] ";
        this.SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        this.SqlDataSource1.SelectCommand = strcmd;
        this.GridView1.DataBind();
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        this.Panel1.Visible = false;
    }
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        this.Panel1.Visible = true;
        this.txtftpname.Text = "";
        this.txtlogin.Text = "";
        this.txtpwd.Text = "";
        this.Label7.Visible = false;
    }

    protected bool checkExitFtp()     //检查ftp的名称和ftp路径是否重复
    {
        string ftppath = sysftp.cutftpTail("ftp://" + this.txtftppath.Text.Trim());
        string strCmd = "select ftpname from ftplogin where ftpname='" + this.txtftpname.Text.Trim().Replace("'", "''") + "' or ftppath='" + ftppath.Replace("'", "''") + "'";
        if (LDBcon.checkexit(strCmd))
        {
            return true;
        }
        return false;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {

        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginid"].ToString();
        if (this.txtftpname.Text.Trim()=="")
        {
            this.Label7.Visible = true;
            this.Label7.Text = "ftp服务器名称不能为空";
            return;
        }
        if (this.txtftppath.Text.Trim() == "")
        {
            this.Label7.Visible = true;
            this.Label7.Text = "ftp服务器ip路径不能为空";
            return;
        }
        if (this.txtlogin.Text.Trim() == "")
        {
            this.Label7.Visible = true;
            this.Label7.Text = "ftp服务器登陆名称不能为空";
            return;
        }
        if (this.txtpwd.Text.Trim() == "")
        {
            this.Label7.Visible = true;
            this.Label7.Text = "ftp服务器登陆密码不能为空";
            return;
        }
        if (checkExitFtp())
        {
            this.Label7.Text = "该ftp名称或路径已经存在！";
            this.Label7.Visible = true;
            return;
        }
        string myftppath = sysftp.cutftpTail("ftp://" + this.txtftppath.Text.Trim());
        myftppath = myftppath.Replace("\\", "/");
        string strCmd = "";
        SqlConnection myCon = LDBcon.getcon();
        myCon.Open();
        SqlCommand cmd;
        SqlTransaction tran = myCon.BeginTransaction(System.Data.IsolationLevel.Serializable);
        try
        {

            if (this.radioDefault.Checked)  //设为默认
            {
                //取消原default标记

                if (LDBcon.checkexit("select ftpname from ftplogin where ftpDefault=1"))
                {
                    strCmd = "update ftplogin set ftpDefault=0 where ftpDefault=1";
                    cmd = new SqlCommand(strCmd, myCon, tran);
                    cmd.ExecuteNonQuery();
                }
                //标记现在选择为默认
                strCmd = "insert into ftplogin (ftpname,ftppath,ftplogin,ftppwd,cdate,cloginid,ftpDefault) values (@ftpname,@ftppath,@ftplogin,@ftppwd,@cdate,@cloginid,1 )";
            }
            else
            {
                strCmd = "insert into ftplogin (ftpname,ftppath,ftplogin,ftppwd,cdate,cloginid,ftpDefault) values (@ftpname,@ftppath,@ftplogin,@ftppwd,@cdate,@cloginid,0 )";
            }
            cmd = new SqlCommand(strCmd, myCon, tran);
            cmd.Parameters.AddWithValue("@ftpname", this.txtftpname.Text.Trim());
            cmd.Parameters.AddWithValue("@ftppath", myftppath);
            cmd.Parameters.AddWithValue("@ftplogin", this.txtlogin.Text.Trim());
            cmd.Parameters.AddWithValue("@ftppwd", this.txtpwd.Text.Trim());
            cmd.Parameters.AddWithValue("@cdate", System.DateTime.Now.Date.ToString());
            cmd.Parameters.AddWithValue("@cloginid", loginid);
            cmd.ExecuteNonQuery();

            if (this.radioDefault.Checked)  //设为默认
            {
                strCmd = "update vttree set  ftppath=@ftppath,fpath='../folderFiles' where fatherTreeName='K0'";
                cmd = new SqlCommand(strCmd, myCon, tran);
                cmd.Parameters.AddWithValue("@ftppath", myftppath + "/ftpFiles");
                cmd.ExecuteNonQuery();
            }
            tran.Commit();
            this.Label7.Visible = true;
            this.Label7.Text = "成功添加ftp记录！";
        }
        catch
        {
            tran.Rollback();
            this.Label7.Text = "添加ftp记录失败，请检查系统数据连接！";
        }
        finally
        {
            myCon.Close();
        }
        this.gridBind();
        this.Panel1.Visible = false;
    }
    protected void GridView1_DataBound(object sender, EventArgs e)
    {

    }
    protected void SqlDataSource1_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {

    }
    protected void delImage_Click(object sender, ImageClickEventArgs e)
    {

        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginid"].ToString();
        ImageButton imgBtn = sender as ImageButton;
        string ftpname = imgBtn.CommandName.Trim();
        string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname");
        try
        {

            string strCmd = "delete from ftplogin where ftpname='" + ftpname.Replace("'", "''") + "'";
            LDBcon.executeQry(strCmd);
            string ipaddress = "";
            ipaddress = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(uname, "删除ftp记录：ftp名称： " + ftpname, "系统ftp设置操作", System.DateTime.Now, ipaddress);
        }
        catch
        {
            this.lblState.Text = "状态提示:删除操作错误，操作停止！";
        }
        this.gridBind();
    }

    protected void Button3_Click(object sender, EventArgs e)
    {
        Button btn = (Button)sender;
        string ftpname = btn.CommandName.Trim();
        string ftppath="";
        try
        {
            LDBcon.executeQry("update ftplogin set ftpDefault=0 where ftpDefault=1");
            LDBcon.executeQry("update ftplogin set ftpDefault=1 where ftpname='" + ftpname.Replace("'", "''") + "'");
            ftppath = LDBcon.comClassRetStr("select ftppath from ftplogin where ftpname='" + ftpname.Replace("'", "''") + "'","ftppath");
            ftppath = sysftp.cutftpTail(ftppath) + ftpDefaultPath;
            ftppath = "update vttree  set ftppath ='" + ftppath.Replace("'", "''") + "' where fatherTreeName='K0'";
            LDBcon.executeQry(ftppath);
        }
        catch
        {
        }
        this.gridBind();
    }
    protected void img_refresh_Click(object sender, ImageClickEventArgs e)
    {
        this.gridBind();
        string strS = "<Script>window.parent['homeLeft'].location='../sysLeft.aspx?tyu=1'</Script>";
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", strS, false); 
    }
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        this.txtftpname.Text = "";
        this.txtftppath.Text = "";
        this.txtlogin.Text = "";
        this.txtpwd.Text = "";
        this.radioDefault.Checked = false;

    }
}
