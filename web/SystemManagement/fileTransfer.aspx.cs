using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

public partial class SystemManagement_fileTransfer : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string loginname = "";
        if (Session["loginid"]== null)
        {
            this.lbl_state.Text = "提示：您的会话已经过期！";
            return;
        }
        loginname = Session["loginid"].ToString().Trim();
        if (!this.IsPostBack)
        {
            Label myLbl;
            string treeid = "";

            if ( Request["treeid"].ToString().Trim() == "")
            {
                treeid = "";
                commons.MsgBox("提示：请首先选择文件类别！");
                Response.Write("<script> window.close(); </script>");
                return;
             }
            else
            {
                treeid = Request.QueryString["treeid"].ToString().Trim();
            }

            string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginname + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            if (!document.checkRight(loginname, "vtRole", "filemove") && rolename != "db_owner")
            {
                commons.MsgBox("提示：您没有执行文件转移的权限，不能执行此操作！");
                Response.Write("<script> window.close(); </script>");
            }
            else
            {
                this.grid1Bind();


                int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginname + "'", "roleid");
                string fpath = LDBconTow.getstring_top();
                LDBcon.selectFileFolder(this.TreeView1, fpath, "K0","authedFile", roleid, rolename);
                this.TreeView1.Nodes[0].ShowCheckBox = false;
            }
            myLbl = this.lbl_treename;
            using (SqlConnection treeCon = LDBcon.getcon())
            {
                SqlCommand treeCmd = new SqlCommand("select treename from vttree where treeid=@treeid", treeCon);
                treeCmd.Parameters.AddWithValue("@treeid", treeid);
                treeCon.Open();
                myLbl.Text = Convert.ToString(treeCmd.ExecuteScalar());
            }
        }
    }
   
    protected void grid1Bind()
    {
        string treeid = Request.QueryString["treeid"].ToString().Trim();
        string srcCmd = "";
        SqlDataSource1.SelectParameters.Clear();
        if (treeid != "")
        {
            srcCmd = "SELECT [fileno], [fname], [id],[version],[filestate],[people],[cdate] FROM [vtFile] WHERE ([treeid] = @treeid)   and filestate='已归档文件' order by [id] desc";
            SqlDataSource1.SelectParameters.Add("treeid", treeid);
        }
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = srcCmd;
        this.GridView1.DataSource = SqlDataSource1;
        this.GridView1.DataBind();

    }
    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + Convert.ToString(o) + "'", "Uname");
    }

    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkid = sender as CheckBox;
        if (chkid.Checked)
        {
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                CheckBox chk_id2 = this.GridView1.Rows[i].FindControl("chk_id") as CheckBox;
                chk_id2.Checked = true;
            }

        }
        else
        {
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                CheckBox chk_id2 = this.GridView1.Rows[i].FindControl("chk_id") as CheckBox;
                chk_id2.Checked = false;
            }
        }


    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        string loginname = "";
        if (Session["loginid"] == null)
        {
            this.lbl_state.Text = "提示：您的会话已经过期！";
            return;
        }
        loginname = Session["loginid"].ToString().Trim();
        this.Button2.Enabled = false;
        this.lbl_state.Text = "";
        bool myExit = false;
        string fid = "";
        string tosaveway = "";
        string ftpcmd = "";
        ArrayList alist = new ArrayList();
        SqlConnection myCon = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader myReader = null;
        //收集fid 
        for (int i = 0; i < this.GridView1.Rows.Count; i++)
        {
            CheckBox ckTmp = this.GridView1.Rows[i].FindControl("chk_id") as CheckBox;

            if (ckTmp.Checked )
            {
                myExit = true;
                alist.Add(ckTmp.ValidationGroup);
            }
        }
        if (myExit == false)
        {
            this.lbl_state.Text = "提示：请选择要转移的文件！";
            Button2.Enabled = true;
            return;
        }
        if (this.TreeView1.SelectedNode == null)
        {
            this.lbl_state.Text = "提示：请选择文件类别！";
            Button2.Enabled = true;
            return;
        }
        string fromTreeId = Request.QueryString["treeid"].ToString().Trim();
        string fromTreeName = this.lbl_treename.Text.Trim();
        string toTreeId = "";
        string toTreeName = "";
        string fromPath = "";
        string toPath = "";
        string fromTreePath = "";
        string toTreePath = "";
        string filefpath = "";
        string fileftppath = "";
        if (fromTreeId == this.TreeView1.SelectedNode.Value)
        {
            this.lbl_state.Text = "提示：你选择的文件类别是当前文件类别，请重新选择！";
            Button2.Enabled = true;
            return;
        }
        toTreeId = this.TreeView1.SelectedNode.Value.Trim();
        toTreeName = this.TreeView1.SelectedNode.Text.Trim();
        try
        {
            myCon.Open();

            for (int k = 0; k < alist.Count; k++)
            {
                fid = alist[k].ToString().Trim();
                if (fid != "")
                {
                    //get saveway  tosaveway
                    tosaveway = LDBcon.comClassRetStr("select saveway from vtfile where id=" + fid, "saveway").ToLower();
                    if (tosaveway == "database")
                    {
                        //do nothing
                    }
                    else if (tosaveway == "ftp")
                    {
                        ftpcmd = "select ftppath  from vtfile where id=" + fid;
                        fileftppath = LDBcon.comClassRetStr(ftpcmd, "ftppath");
                        fromTreePath = getTreePath(fromTreeId, "ftp");
                        fromPath = fromTreePath + fileftppath;
                        toTreePath = getTreePath(toTreeId, "ftp");
                        toPath = toTreePath + fileftppath;

                        fromPath = sysftp.cutFtpHead(fromPath);
                        toPath = sysftp.cutFtpHead(toPath);

                        if (System.IO.File.Exists(Server.MapPath(fromPath)))
                        {
                            System.IO.File.Move(Server.MapPath(fromPath), Server.MapPath(toPath));
                        }
                        else
                        {
                            lbl_state.Text = "提示：文件不存在!";
                            return;
                        }
                        if (!System.IO.File.Exists(Server.MapPath(toPath)))
                        {
                            lbl_state.Text = "提示：文件转移出错!";
                            return;
                        }

                        //转移历史版文件
                        ftpcmd = "select oldversion.ftppath  from vtfile,oldversion where vtfile.id=" + fid + " and  vtfile.fileno=oldversion.fileno";
                        cmd = new SqlCommand(ftpcmd, myCon);
                        myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {
                            if (myReader["ftppath"].ToString().Trim() != "")
                            {
                                fromPath = fromTreePath + myReader["ftppath"].ToString().Trim();
                                toPath = toTreePath + myReader["ftppath"].ToString().Trim();

                                fromPath = sysftp.cutFtpHead(fromPath);
                                toPath = sysftp.cutFtpHead(toPath);

                                System.IO.File.Move(Server.MapPath(fromPath), Server.MapPath(toPath));
                            }
                        }
                        myReader.Close();
                    }
                    else if (tosaveway.ToLower() == "folder")
                    {
                        ftpcmd = "select fpath  from vtfile where id=" + fid;
                        filefpath = LDBcon.comClassRetStr(ftpcmd, "fpath");
                        fromTreePath = getTreePath(fromTreeId, "folder");
                        fromPath = fromTreePath + filefpath;
                        toTreePath = getTreePath(toTreeId, "folder");
                        toPath = toTreePath + filefpath;
                        //如果文件存在移动文件到新目录
                        if (System.IO.File.Exists(Server.MapPath(fromPath)))
                        {
                            System.IO.File.Move(Server.MapPath(fromPath), Server.MapPath(toPath));
                        }
                        else
                        {
                            lbl_state.Text = "提示：文件不存在!";
                            return;
                        }
                        if (!System.IO.File.Exists(Server.MapPath(toPath)))
                        {
                            lbl_state.Text = "提示：文件转移出错!";
                            return;
                        }
                        //转移历史版文件
                        ftpcmd = "select oldversion.fpath  from vtfile,oldversion where vtfile.id=" + fid + " and  vtfile.fileno=oldversion.fileno";
                        cmd = new SqlCommand(ftpcmd, myCon);
                        myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {
                            if (myReader["fpath"].ToString().Trim() != "")
                            {
                                fromPath = fromTreePath + myReader["fpath"].ToString().Trim();
                                toPath = toTreePath + myReader["fpath"].ToString().Trim();

                                System.IO.File.Move(Server.MapPath(fromPath), Server.MapPath(toPath));
                            }
                        }
                        myReader.Close();
                    }
                    //更新转移后的树节点和树节点名称
                    ftpcmd = "update vtfile set treeid=@treeid,treename=@treename where id=@id";
                    cmd = new SqlCommand(ftpcmd, myCon);
                    cmd.Parameters.AddWithValue("@treeid", toTreeId);
                    cmd.Parameters.AddWithValue("@treename", toTreeName);
                    cmd.Parameters.AddWithValue("@id", fid);
                    cmd.ExecuteNonQuery();

                }
            }
            this.lbl_state.Text = alist.Count + "份文件从：" + fromTreeName + " 转移至类别：" + toTreeName;
            string ipaddress = "";
            ipaddress = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginname + "'", "uname"), lbl_state.Text, "文件转移操作", DateTime.Now, ipaddress);
            //更新文件列表
            this.grid1Bind();
        }
        catch (Exception ee)
        {
            this.lbl_state.Text = ee.Message;
        }
        finally
        {
            myCon.Close();
        }       
        Button2.Enabled = true;
    }
    protected string getTreePath(string tree_id,string whichPath) //whichPath= folder,ftp
    {
        string vpath = "";
        try
        {
            vpath = sysftp.cutftpTail(commons.getTotalPath(tree_id, whichPath));
        }
        catch
        {
            throw;
        }
        return vpath; 
    }
}
