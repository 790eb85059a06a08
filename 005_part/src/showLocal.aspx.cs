/*
 * Shows the server's desktop folders and drives as a folder tree and sends the chosen path back to
 * the window that opened the page. Page_Load builds the top levels on the first request.
 * TreeView1_TreeNodeExpanded fills the drive nodes when the "my computer" node opens.
 * TreeView1_TreeNodePopulate loads deeper folders one level at a time. The drive handlers find
 * drive nodes by index, so they need the drive nodes to sit in the same order as fso.Drives lists
 * them. A selection writes a script that hands the node's path to the parent window and closes it.
 */
using System;
using System.Data.SqlClient;
using System.IO;

using Scripting;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class showLocal : System.Web.UI.Page
{
    /// <summary>
    /// Shared FileSystemObject for all handlers. A new page object is built for each request, so
    /// this field and the scratch fields below never carry values from one postback to the next.
    /// </summary>
    public FileSystemObject fso = new FileSystemObjectClass();
    //磁盘驱动器
    public string[] drivers;
    public Drives drvs;
    public Folder fldr;
    public Folders fldrs;
    public Scripting.File fl;
    public Files fls;
    public TreeNode nd;

    public string[] SourcePath;
    public string destinePath;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            nd = new TreeNode("桌面", "0", "");
            nd.Text = "桌面";
            // The desktop node's value is its real path. That value is not "0", so expanding this
            // node is not ruled out by the value checks in TreeView1_TreeNodePopulate.
            nd.Value = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory).ToString();
            this.TreeView1.Nodes.Add(nd);
            //创建节点 我的电脑
            nd = new TreeNode("我的电脑", "1", "images/ico/monitor.gif");
            nd.Text = "我的电脑";
            // "My computer" has value "1", which TreeView1_TreeNodeExpanded uses to recognise it
            // and TreeView1_TreeNodePopulate uses to skip it.
            this.TreeView1.Nodes[0].ChildNodes.Add(nd);

            Folder desktopFolder = fso.GetFolder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
            fldrs = desktopFolder.SubFolders;
            foreach (Folder fldr in fldrs)
            {
                nd = new TreeNode(fldr.Name, "", "images/ico/folder.gif");
                nd.Value = fldr.Path;
                nd.PopulateOnDemand = true;
                // Desktop subfolders are added next to "my computer" under the desktop node. Their
                // value is the full folder path, which TreeView1_TreeNodePopulate reads when they
                // open.
                this.TreeView1.Nodes[0].ChildNodes.Add(nd);
            }


            drvs = fso.Drives;
            //循环创建节点
            int j = 0;
            string myico = "";
            foreach (Drive d in drvs)
            {
                // No case handles the other drive types, so such a drive keeps the icon of the
                // drive before it, or "" when it is listed first.
                switch (d.DriveType)//获取驱动器的图标
                {
                    case DriveTypeConst.CDRom: myico = "images/ico/cd.gif"; break;
                    case DriveTypeConst.RamDisk: myico = "images/ico/floppy.gif"; break;
                    case DriveTypeConst.Removable: myico = "images/ico/drive.gif"; break;
                    case DriveTypeConst.Remote: myico = "images/ico/drive.gif"; break;
                    case DriveTypeConst.Fixed: myico = "images/ico/drive.gif"; break;
                }


                if (d.DriveType == DriveTypeConst.Fixed)
                {
                    nd = new TreeNode(d.VolumeName + "(" + d.Path + ")", "2", myico);
                    this.TreeView1.Nodes[0].ChildNodes[0].ChildNodes.Add(nd);
                }
                else {
                    nd = new TreeNode(d.Path, "2", myico);
                    this.TreeView1.Nodes[0].ChildNodes[0].ChildNodes.Add(nd);
                }
                // Every drive node's text is then set back to the bare drive path.
                // TreeView1_TreeNodeExpanded builds child paths from this text.
                this.TreeView1.Nodes[0].ChildNodes[0].ChildNodes[j].Text=d.Path.ToString();
                j++;
            }
        }
    }
    protected void TreeView1_TreeNodeExpanded(object sender, TreeNodeEventArgs e)
    {
        int j = 0; //节点序号
        // Only the "my computer" node, value "1", triggers a reload.
        if (e.Node.Value == "1")//如果这是我的电脑节点则赋值为其所有的子节点
        {
        drvs = fso.Drives;
        foreach (Drive d in drvs)//遍历磁盘
        {
            //如果能访问磁盘路径
            if (d.DriveType != DriveTypeConst.Removable && d.IsReady)
            {
                // Earlier children are cleared first, so expanding the node again does not add the
                // folders twice.
                this.TreeView1.Nodes[0].ChildNodes[0].ChildNodes[j].ChildNodes.Clear();
                fldrs = d.RootFolder.SubFolders;//获取当前节点所有的子节点
                foreach (Folder fldr in fldrs)//遍历子节点
                {
                    //新建子节点
                    nd = new TreeNode(fldr.Name, "", "images/ico/folder.gif");
                    // A child's path is the drive node's text plus "/" plus the folder name.
                    nd.Value = this.TreeView1.Nodes[0].ChildNodes[0].ChildNodes[j].Text + "/" +
                        fldr.Name;
                    nd.PopulateOnDemand = true;
                    this.TreeView1.Nodes[0].ChildNodes[0].ChildNodes[j].ChildNodes.Add(nd);
                }
            }
            // j advances for every drive, including the skipped ones, so it stays on the node
            // index that belongs to each drive.
            j = j + 1;
        }
        }
    }
    protected void TreeView1_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        int j = 0; //节点序号
        // Values "0", "1" and "2" mark fixed nodes, the desktop root, "my computer" and drives,
        // which do not list folders here. Any other value is a folder path.
        if (e.Node.Value != "0")
        {
            if (e.Node.Value != "1")
            {
                if (e.Node.Value != "2")
                {
                    fldrs = fso.GetFolder(e.Node.Value).SubFolders;
                    foreach (Folder fldr in fldrs)
                    {
                        TreeNode newNode;
                        newNode = new TreeNode(fldr.Name, "", "images/ico/folder.gif");
                        newNode.PopulateOnDemand = true;
                        e.Node.ChildNodes.Add(newNode);
                        // The value is set by index after the node is added. Because j starts at
                        // zero, this assumes the node had no children before it was populated.
                        e.Node.ChildNodes[j].Value = e.Node.Value + "/" + fldr.Name;
                        j++;

                    }
                }
            }
        }
    }
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
        String script = "<script>\r\n";
        // The selected path is URL-encoded before it goes into the script string and becomes the
        // parent window's returnValue.
        script = script + "window.parent.returnValue='" + Server.UrlEncode(this.TreeView1.SelectedNode.Value) + "'\r\n";
        script += "window.parent.close()\r\n";
        script += "</script>\r\n";
        // Registering under a fixed key adds the script block to a response only once.
        if (!this.IsClientScriptBlockRegistered("clientScript"))
        {
            RegisterClientScriptBlock("clientScript", script);//传值给客户端        
        }
        }
    }
}
