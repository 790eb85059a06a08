/*
 * Manages the GIF icons in the images/filetype folder. It lists the files, accepts uploads and
 * deletes by name. picPath resolves every name given by the user and rejects any name that does
 * not land directly in that folder. The list is bound again after a change.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.IO;

public partial class SystemManagement_filePic : System.Web.UI.Page
{
    protected string ppath = "../images/filetype/";

    private string picPath(string name)
    {
        // Both sides are fully resolved and trailing separators are removed so they can be
        // compared as plain text.
        string baseDir = Path.GetFullPath(Server.MapPath(ppath)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string full = Path.GetFullPath(Path.Combine(baseDir, name));
        // The file must sit directly in the icon folder, with case ignored. "a.gif" passes, while
        // "..\a.gif" and "sub\a.gif" give null.
        if (!string.Equals(Path.GetDirectoryName(full), baseDir, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        return full;
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            showItems();
        }
    }
    protected void showItems()//显示目录清单
    {

        // Keys are file names and values are the image URLs relative to this page. A Hashtable
        // does not keep a set order.
        Hashtable ht = new Hashtable();
        string fname = "";
        try
        {
            string[] files = Directory.GetFiles(Server.MapPath(ppath));
            foreach (string f in files)
            {
                fname = Path.GetFileName(f);
                if (fname.ToLower() != "thumbs.db")
                    ht.Add(fname, ppath + fname);//显示文件名
            }
        }
        catch { }

        DataList1.DataSource = ht;
        DataList1.DataBind();

    }

    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        if (File1.PostedFile.FileName == "")
        {
            return;
        }
        string vl = File1.PostedFile.FileName;
        // Only the part after the last backslash is kept, since some browsers send the client's
        // full path.
        string fname = vl.Substring(vl.LastIndexOf('\\')+1);

        // The extension is the text after the last dot. A name without a dot makes the whole name
        // the extension, which then fails the gif check. The check ignores case.
        string ftype=fname.Substring(fname.LastIndexOf('.')+1);
        if (ftype.ToLower() != "gif")
	    {
            this.lblstate.Text="图片必须是gif格式！";
            return;
	    }
        try
        {
            string target = picPath(fname);
            if (target == null)
            {
                this.lblstate.Text="添加图片失败！";
                return;
            }
            // A file with the same name is deleted first, so the upload replaces it.
            if(System.IO.File.Exists(target))
            {
                System.IO.File.Delete(target);
            }
            File1.PostedFile.SaveAs(target);
            this.lblstate.Text="成功添加！";
        }
        catch
        {
            this.lblstate.Text="添加图片失败！";
        }

        showItems();
    }
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        System.Web.UI.WebControls.LinkButton LinkButton1 = sender as System.Web.UI.WebControls.LinkButton;
        // The link's text is the file name. It is copied into txt_pname for Button2_Click to
        // delete.
        this.txt_pname.Text = LinkButton1.Text;
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        try
        {
            if (this.txt_pname.Text == "")
            {
                return;
            }
            string target = picPath(this.txt_pname.Text);
            // Nothing happens, and no message is shown, when the name resolves outside the folder
            // or the file no longer exists.
            if (target != null && System.IO.File.Exists(target))
            {
                System.IO.File.Delete(target);
                this.lblstate.Text = "成功删除：" + txt_pname.Text;
                this.txt_pname.Text = "";
                showItems();
            }
        }
        catch {
            this.lblstate.Text = "删除失败：" +this.txt_pname.Text;
        
        }
        
    }
}
