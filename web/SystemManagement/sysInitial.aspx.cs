/*
 * Resets the system by clearing chosen tables and related upload folders. Every request checks the
 * session and the sysMgt right or the db_owner role. The first load shows the root tree name and,
 * in a trial build, disables the button. On click, each ticked checkbox adds one table name to a
 * list, and Checkbox30 renames the root tree node at once. The sendgroup table is emptied and,
 * depending on the boxes, upload directories on disk are wiped. The list then goes to
 * sysInitialDAL.sysInitalAll, and a success result is logged.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections.Generic;

public partial class SystemManagement_sysInitial : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // This check runs on every request, postbacks included, so the click handler is also
        // covered.
        if (Session["loginID"] == null)
        {
            
            Response.Redirect("../relogin.aspx");
            return;
        }

        //权限管理
        string loginid = Session["loginID"].ToString();
        string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        // Same rule as the data dictionary page: the sysMgt right, or a role named db_owner in any
        // case.
        if (document.checkRight(loginid, "vtRole", "sysMgt") == false && rolename != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }

        if (!IsPostBack)
        {
            // The root tree node is the vttree row whose fatherTreeName is "K0". Its name is shown
            // so it can be edited and saved through Checkbox30.
            sys_treeName.Text = LDBcon.comClassRetStr("select treename from vttree where fatherTreeName='K0'", "treename");

            if (LDBcon.ver_flag == "trial")
            {
                //此为试用版，限制装载数据和初始化数据
                Button1.Enabled = false;
                Button1.ToolTip = "试用版不允许进行初始化操作";
            }
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        //装载
        if (LDBcon.ver_flag == "trial")
        {
            //此为试用版，限制装载数据和初始化数据
            Button1.Enabled = false;
            lbl1.Text = "试用版不允许进行初始化操作";
            return;
        }
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        
        string loginid = Session["loginid"].ToString();

        // Table names are collected in checkbox order and cleared in one call to
        // sysInitialDAL.sysInitalAll.
        List<string> tablelist = new List<string>();

        //文件     
        if (Checkbox2.Checked)
        {            
            tablelist.Add("vtfile");
        }

        //文件树
        if (Checkbox3.Checked)
        {
            tablelist.Add("vttree");
        }

        //文件树权限
        if (Checkbox4.Checked)
        {
            tablelist.Add("vtfile_power"); 
        }

        //角色
        if (Checkbox5.Checked)
        {
            tablelist.Add("vtrole");
        }

        //用户
        if (Checkbox6.Checked)
        {
            tablelist.Add("vtuser");
        }

        //文件活动记录
        if (Checkbox8.Checked)
        {
            tablelist.Add("attfile");
        }

        //文件申请
        if (Checkbox10.Checked)
        {
            tablelist.Add("fileapp");
        }

        //个人文件夹
        if (Checkbox11.Checked)
        {
            tablelist.Add("pfolder");
        }

        //个人文件
        if (Checkbox12.Checked)
        {
            tablelist.Add("pfile");
        }

        //外部邮件地址
        if (Checkbox13.Checked)
        {
            tablelist.Add("emailAddr");
        }

        //邮件
        if (Checkbox14.Checked)
        {
            tablelist.Add("email");
        }

        //邮件附件
        if (Checkbox15.Checked)
        {
            tablelist.Add("emailAttachment");
        }

        //Ftp用户
        if (Checkbox16.Checked)
        {
            tablelist.Add("ftplogin");
        }

        //旧版本文件
        if (Checkbox18.Checked)
        {
            tablelist.Add("oldversion");
        }
        //相关文件
        if (Checkbox19.Checked)
        {
            tablelist.Add("related");
        }
        //文件传阅
        if (Checkbox20.Checked)
        {
            tablelist.Add("toTree");
        }
        //短信
        if (Checkbox21.Checked)
        {
            tablelist.Add("msg");
        }
        //短信附件
        if (Checkbox22.Checked)
        {
            tablelist.Add("msgAttachs");
        }
        //内部通知
        if (Checkbox23.Checked)
        {
            tablelist.Add("notice");
        }
        //文件发送
        if (Checkbox24.Checked)
        {
            tablelist.Add("sentfile");
        }

        //系统日志
        if (Checkbox25.Checked)
        {
            tablelist.Add("vtlog");
        }
        //接收文件
        if (Checkbox26.Checked)
        {
            tablelist.Add("lentfile");
        }
        //待批准文件
        if (Checkbox27.Checked)
        {
            tablelist.Add("toapprovefile");
        }

        //文件夹权限
        if (Checkbox28.Checked)
        {
            tablelist.Add("pfolderpower");
        }

        //多文件
        if (Checkbox29.Checked)
        {
            tablelist.Add("pl_pfile");
        }

        //BOM
        if (Checkbox31.Checked)
        {
            tablelist.Add("bom");
        }


        //其他 查看无权文件表
        if (Checkbox32.Checked)
        {
            tablelist.Add("noRightFile");
        }


        //其他--操作人收文(收原始文件的)
        if (Checkbox33.Checked)
        {
            tablelist.Add("user_adds");
        }




        //公司名称
        if (Checkbox30.Checked)
        {
            if (sys_treeName.Text.Trim() != "")
            {
                // Quotes in the new name are doubled before being put into the update statement.
                LDBcon.executeQry("update vttree set treename='" + sys_treeName.Text.Trim().Replace("'", "''") + "' where fatherTreeName='K0'");
            }
        }



        // Any file system error is swallowed. It skips the remaining folder deletes in this block,
        // but the table clear below still runs.
        try
        {
            //为了避免传输删除表造成无法删除文件，首先删除该表中的数据
            LDBcon.executeQry("delete from sendgroup");            

            //清空历史数据
            if (Checkbox11.Checked)
            {
                //删除个人文件夹中的文件               
                DirectoryInfo DirectoryInfo1 = new DirectoryInfo(Server.MapPath("~/users"));
                DeletePath(DirectoryInfo1);
            }
            // Clearing the file tree (Checkbox3) also empties ~/ftpFiles and ~/folderFiles
            // completely.
            if (Checkbox3.Checked)
            {
                //删除ftp文件夹中的文件
                DirectoryInfo DirectoryInfo2 = new DirectoryInfo(Server.MapPath("~/ftpFiles"));
                DeletePath2(DirectoryInfo2);

                //删除文件夹文件
                DirectoryInfo DirectoryInfo3 = new DirectoryInfo(Server.MapPath("~/folderFiles"));
                DeletePath2(DirectoryInfo3);
            }

        }
        catch
        {
        }  



        // Only the DAL result decides the message and whether a log entry is written.
        Boolean bol = sysInitialDAL.sysInitalAll(tablelist);
        if (bol == true)
        {
            lbl1.Text = "初始化成功！";
            string name = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");
            string ip = "";
            ip = Request.ServerVariables["REMOTE_ADDR"];

            BelveTia.insertvtLog(name, "初始化数据 ", "数据初始化操作", DateTime.Now, ip);
        }
        else
        {
            lbl1.Text = "初始化失败！";
        }


    }


    /// <summary>
    /// 删除个人文件夹中的文件
    /// </summary>
    /// <param name="path"></param>
    void DeletePath(DirectoryInfo path)
    {
        // Works depth first. A subfolder is deleted only after its contents, and the admin test
        // applies at every depth, not just the top level.
        foreach (DirectoryInfo di in path.GetDirectories())
        {
            if (di.ToString().ToLower() != "admin")//将admin文件夹保留
            {
                DeletePath(di);
                // DirectoryInfo.Delete without the recursive flag needs an empty folder, which the
                // recursive call has just produced.
                di.Delete();//里面是空的则删除该文件夹
            }
            else
            {
                // The admin folder is emptied but kept.
                DeletePath(di);
            }
        }
        // Files in the current folder are removed last; the folder passed in is never deleted
        // itself.
        foreach (FileInfo fi in path.GetFiles())
        {
            fi.Delete();//删除非空文件夹中的文件
        }
    }

    /// <summary>
    /// 删除ftp文件夹中的文件
    /// </summary>
    /// <param name="path"></param>
    void DeletePath2(DirectoryInfo path)
    {
        // Same depth-first wipe as DeletePath, with no folder kept; only the starting folder
        // survives, emptied.
        foreach (DirectoryInfo di in path.GetDirectories())
        {
            DeletePath2(di);
            di.Delete();//里面是空的则删除该文件夹
        }
        foreach (FileInfo fi in path.GetFiles())
        {
            fi.Delete();//删除非空文件夹中的文件
        }
    }
}
