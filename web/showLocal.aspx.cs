/*
 * Builds a tree of folders on the web server's own file system through the COM
 * Scripting.FileSystemObject, so the user can pick a path. First load adds a desktop root holding
 * a computer node, with one child per drive, plus the desktop's subfolders. Deeper folders load
 * lazily in TreeNodePopulate, and expanding the computer node lists the top-level folders of
 * ready, non-removable drives. Folder nodes carry their full path as their value, while the
 * computer and drive nodes carry markers. Selecting a node sends its URL-encoded value to the
 * parent window and closes it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Scripting;
public partial class showLocal : System.Web.UI.Page
{ 
    
    public Scripting.FileSystemObject fso = new FileSystemObjectClass();
    public string[] drivers;
    /// <summary>
    /// These COM fields serve as scratch variables for the handlers; nothing carries over between
    /// requests, because the page object is recreated each time.
    /// </summary>
    public Scripting.Drives drvs;
    public Scripting.Folder fldr;
    public Scripting.Folders fldrs;
    public Scripting.File fl;
    public Scripting.Files fls;
    public TreeNode nd;
    public string[] SourcePath;//源路径
    public string destinePath;//目标路径

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The root's value is replaced by the desktop path just below, so the "0" passed here
            // is not kept.
            nd = new TreeNode("桌面", "0", "");		//桌面节点
            nd.Text = "桌面";
            nd.Value = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory).ToString();
            TreeView1.Nodes.Add(nd);

            // The computer node keeps the value "1", which TreeView1_TreeNodeExpanded uses to
            // recognise it.
            nd = new TreeNode("我的电脑", "1", "./images/ico/monitor.gif");//加入我的电脑
            nd.Text = "我的电脑";
            TreeView1.Nodes[0].ChildNodes.Add(nd);
            //遍历文件夹
            Scripting.Folder oFolder = fso.GetFolder(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            fldrs = oFolder.SubFolders;
            // Desktop subfolders sit beside the computer node under the root and load their own
            // children on demand.
            foreach (Folder fd in fldrs)
            {
                nd = new TreeNode(fd.Name, "", "./images/ico/folder.gif");
                nd.Value = fd.Path;
                // PopulateOnDemand makes the TreeView raise TreeNodePopulate the first time the
                // node is expanded.
                nd.PopulateOnDemand = true;
                TreeView1.Nodes[0].ChildNodes.Add(nd);
            }
            
            drvs = fso.Drives;
            int y = 0;
            string imgstr = "";
            foreach (Drive drv in drvs)
            {
                // Drive types not listed in the switch reuse imgstr from the previous drive.
                switch (drv.DriveType)
                {
                    case Scripting.DriveTypeConst.CDRom: imgstr = "./images/ico/cd.gif"; break;
                    case Scripting.DriveTypeConst.RamDisk: imgstr = "./images/ico/floppy.gif"; break;
                    case Scripting.DriveTypeConst.Removable: imgstr = "./images/ico/drive.gif"; break;
                    case Scripting.DriveTypeConst.Remote: imgstr = "./images/ico/drive.gif"; break;
                    case Scripting.DriveTypeConst.Fixed: imgstr = "./images/ico/drive.gif"; break;
                    
                }

                // Fixed drives get the value "3" and show their volume name and path; other drives
                // get the value "2".
                if (drv.DriveType == Scripting.DriveTypeConst.Fixed)
                {
                    nd = new TreeNode(drv.VolumeName + "(" + drv.Path + ")", "3", imgstr);//加入磁盘驱动器
                    TreeView1.Nodes[0].ChildNodes[0].ChildNodes.Add(nd);
                }
                else
                {
                    nd = new TreeNode(drv.Path, "2", imgstr);//加入磁盘驱动器
                    TreeView1.Nodes[0].ChildNodes[0].ChildNodes.Add(nd);
                }
                // The text is overwritten with the drive path alone, and the expand handler builds
                // child paths from it; y is the index of the node just added.
                TreeView1.Nodes[0].ChildNodes[0].ChildNodes[y].Text = drv.Path.ToString();
                y++;
            }

        }

    }
    /// <summary>
    /// Walks the drives in the same order as Page_Load, so index i lines up with the node created
    /// for each drive.
    /// </summary>
    protected void TreeView1_TreeNodeExpanded(object sender, TreeNodeEventArgs e)
    {
        int i = 0;


        if (e.Node.Value == "1")
        {
            drvs = fso.Drives;
            foreach (Drive d in drvs)
            {
                // A drive gets folders only when it is ready, not removable, and still has no
                // children, so expanding again adds nothing twice.
                if (d.DriveType != DriveTypeConst.Removable && d.IsReady == true && TreeView1.Nodes[0].ChildNodes[0].ChildNodes[i].ChildNodes.Count == 0)
                {
                    fldrs = d.RootFolder.SubFolders;
                    int j = 0;
                    foreach (Folder fd in fldrs)
                    {
                        nd = new TreeNode(fd.Name, "", "../images/ico/folder.gif");
                        // A path is the drive node's text plus "/" plus the folder name, e.g. "C:"
                        // and "Windows" give "C:/Windows".
                        nd.Value = TreeView1.Nodes[0].ChildNodes[0].ChildNodes[i].Text + "/" + fd.Name;
                        nd.PopulateOnDemand = true;
                        TreeView1.Nodes[0].ChildNodes[0].ChildNodes[i].ChildNodes.Add(nd);
                        j++;
                    }
                }
                i++;
            }
        }
    }
    protected void TreeView1_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        int i = 0;

        


        // The markers "0", "1" and "2" are not paths, so only nodes whose value is a path are
        // passed to GetFolder.
        if (!(e.Node.Value == "0" | e.Node.Value == "1" | e.Node.Value == "2"))
        {
            fldrs = fso.GetFolder(e.Node.Value).SubFolders;
            TreeNode node;
            
            foreach (Folder fd in fldrs)
            {

                
                node = new TreeNode(fd.Name, "", "images/ico/folder.gif");
                node.PopulateOnDemand = true;
                e.Node.ChildNodes.Add(node);
                // Each child's value extends the parent's path, e.g. "C:/Windows" becomes
                // "C:/Windows/System32". i matches the index of the node just added, since a
                // populate-on-demand node starts with no children.
                e.Node.ChildNodes[i].Value = e.Node.Value + "/" + fd.Name;
                i++;
            }
        }
    }
    /// <summary>
    /// Returns the chosen path to the opening window through window.parent.returnValue and then
    /// closes it; because the value is URL-encoded, the receiving script must decode it.
    /// </summary>
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            string v;
            v = "<script>\r\n";
            v += "window.parent.returnValue='" + Server.UrlEncode(TreeView1.SelectedNode.Value) + "'\r\n";
            v += "window.parent.close()\r\n";
            v += "</script>\r\n";
            // The registration check keeps the script block from being added twice in one request.
            if (!IsClientScriptBlockRegistered("clientScript"))
            {
                RegisterClientScriptBlock("clientScript", v);
            }
        }
    }
}
