using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// Personal files: folders, files, sharing, comments, and turning a personal file into a document.
[Collection("site")]
public class PfileTests
{
    readonly SiteFixture site;
    public PfileTests(SiteFixture site) { this.site = site; }

    static string Top(string owner) { return Str("select folderid from pFolder where tops=1 and ownerloginid='" + owner + "'", "folderid"); }

    /// <summary>The path on disk of a web path as the pages map it from web/pfile ("../users/admin/x").</summary>
    static string Disk(string webPath) { return Path.Combine(SiteFixture.RepoRoot, "web", webPath.Replace("../", "").TrimStart('/')); }

    /// <summary>A sub-folder of admin's top folder, made through pfolder.aspx as a user does.</summary>
    internal static string NewFolder(Browser b, string name)
    {
        b.Get("/pfile/pfolder.aspx?id=" + Top("admin"));
        b.Post(null, "imgAddPfolder.x", "1", "imgAddPfolder.y", "1");
        b.Post("btncjwj", "treename", name);
        return Str("select folderid from pFolder where folderName='" + name + "' and fatherFolderId=" + Top("admin"), "folderid");
    }

    /// <summary>Adds a personal file through the folder's 新增文件 (lotAdd.aspx) and briledor's batch-add control.</summary>
    internal static string NewFile(string folderid, string fname, string content)
    {
        var b = Browser.Login();
        b.Get("/Document/lotAdd.aspx?pfile_treeid=" + folderid);
        string state = BatchControl.FromLotAdd(b, fname + ".txt", content).Single();
        Assert.StartsWith("OK ", state);
        Assert.Contains("pfiles.aspx?pg=0&id=" + folderid, b.Post("Button1").Html);
        return state.Substring(3);
    }

    internal static string IdOf(string fileno) { return Str("select id from pfile where fileno='" + fileno + "'", "id"); }

    /// <summary>The name of the control `control` in the grid row that shows `text`.</summary>
    static string InRow(Browser b, string text, string control)
    {
        string row = Regex.Split(b.Html, "<tr").First(r => r.Contains(text) && r.Contains(control));
        return Regex.Match(row, "(?:name=\"|__doPostBack\\(&#39;|__doPostBack\\(')([^\"&']*" + control + ")").Groups[1].Value;
    }

    [Fact]
    public void MenuShowsMyFoldersAndSubfoldersAreCreatedAndDeleted()
    {
        var b = Browser.Login();
        Assert.Contains("pfile/myfileLeft.aspx", b.Get("/topMenu.aspx").Html);
        b.Get("/pfile/myfileLeft.aspx");
        Assert.Contains("pfiles.aspx?id=" + Top("admin"), b.Html);
        Assert.Contains("pfolder.aspx?id=" + Top("admin"), b.Html);

        string id = NewFolder(b, "plans");
        Assert.Contains("文件夹创建成功", b.Html);
        Assert.NotEqual("", id);
        Assert.True(Directory.Exists(Disk("../users/admin/plans")));
        Assert.Contains("myfileLeft.aspx?pg=2", b.Html);
        Assert.Contains("pfiles.aspx?id=" + id, b.Get("/pfile/myfileLeft.aspx?pg=2").Html);

        b.Get("/pfile/pfolder.aspx?id=" + Top("admin"));
        string del = InRow(b, "plans", "ImageButton3");
        b.Post(null, del + ".x", "1", del + ".y", "1");
        Assert.Equal("", Str("select folderid from pFolder where folderid=" + id, "folderid"));
    }

    [Fact]
    public void FolderNameTakenInvalidOrTopFolderIsRefused()
    {
        var b = Browser.Login();
        NewFolder(b, "same");
        b.Post("btncjwj", "treename", "same");
        Assert.Contains("已存在", b.Html);
        b.Post("btncjwj", "treename", "a/b");
        Assert.Contains("无效", b.Html);
        Assert.Equal(0, Exec("select count(*) from pFolder where folderName='a/b'"));

        // the top folder is empty here too, yet stays
        b.Get("/pfile/pfolder.aspx?id=" + NewFolder(b, "empty"));
        string del = InRow(b, "empty", "ImageButton2");
        b.Post(null, del + ".x", "1", del + ".y", "1");
        Assert.Equal(0, Exec("select count(*) from pFolder where folderName='empty'"));
        Assert.NotEqual("", Top("admin"));
    }

    [Fact]
    public void FilesAddedOnTheUploadPageAreListedAndOpen()
    {
        var b = Browser.Login();
        string folder = NewFolder(b, "inbox");
        b.Get("/pfile/createpfile.aspx?id=" + folder);
        var f = b.Fields().ToDictionary(k => k.Key, k => k.Value);
        Assert.Equal("admin", f["log"]);
        Assert.Equal(LDBcon.getSqlConstr(), DESHelper.DecryptDES(f["sqlcon"], f["pwd"]));
        Assert.Contains(".Cstc(v(\"sqlcon\"), v(\"log\"), v(\"pwd\"), v(\"treeid\"), \"notDel\", \"\", \"pfile\")", b.Html);
        var states = BatchControl.Add(new[] { f["sqlcon"], f["log"], f["pwd"], f["treeid"], "notDel", "", "pfile" }, "minutes.txt", "meeting minutes", "agenda.txt", "items");
        Assert.All(states, s => Assert.StartsWith("OK ", s));

        string list = b.Get("/pfile/pfiles.aspx?id=" + folder).Html;
        Assert.Contains("lotAdd.aspx?pfile_treeid=" + folder, list);
        // another user given the folder's address is refused its list
        AddUser("pfother");
        var other = Browser.Login("pfother", "pw").Get("/pfile/pfiles.aspx?id=" + folder);
        Assert.EndsWith("NoAuthority.aspx", other.Url.AbsolutePath);
        Assert.DoesNotContain("minutes", other.Html);
        foreach (var file in new[] { new[] { "minutes", "meeting minutes" }, new[] { "agenda", "items" } })
        {
            string id = Str("select id from pfile where fname='" + file[0] + "' and folderno=" + folder, "id");
            Assert.Contains(">" + file[0] + "<", list);
            Assert.Contains("openDoc.aspx?from=pfile&amp;shared=no&amp;id=" + id + "\"", list);
            b.Get("/Document/openDoc.aspx?from=pfile&shared=no&id=" + id);
            Assert.Contains("notOpen/openByCtrl.aspx", b.Url.ToString());
            Assert.Equal(file[1], File.ReadAllText(Disk("../users/admin/sysConfig.txt")));
        }
    }

    [Fact]
    public void PersonalFileOpensFromTheFtpServer()
    {
        var b = Browser.Login();
        string folder = NewFolder(b, "ftpfiles");
        // a folder kept on the FTP server (no page offers this save way; new folders are 'folder')
        Exec("update pFolder set saveWay='ftp' where folderid=@f", "@f", Convert.ToInt32(folder));
        string fileno = NewFile(folder, "onftp", "kept on ftp");
        Assert.Equal("ftp://127.0.0.1:2121/users/admin/ftpfiles/onftp.txt", Str("select ftpPath from pfile where fileno='" + fileno + "'", "ftpPath"));
        Assert.DoesNotContain("kept on ftp", File.ReadAllText(Path.Combine(site.FtpRoot, "users/admin/ftpfiles/onftp.txt")));

        b.Get("/pfile/openPfile.aspx?fileno=" + fileno);
        Assert.Contains("notOpen/openByCtrl.aspx", b.Url.ToString());
        Assert.Equal("kept on ftp", File.ReadAllText(Disk("../users/admin/sysPConfig.tmp")));
        // another user given the file's address is refused it
        AddUser("pfftp");
        Assert.Contains("您没有打开此文件的权限", Browser.Login("pfftp", "pw").Get("/pfile/openPfile.aspx?fileno=" + fileno).Html);

        // a type set to open directly reaches the browser as a download
        b.Get("/SystemManagement/setFtype.aspx").Post("Button1", "Text1", "txt", "DropDownList1", "0-直接打开");
        try { Assert.Equal("kept on ftp", System.Text.Encoding.UTF8.GetString(b.Download("/pfile/openPfile.aspx?fileno=" + fileno))); }
        finally { Exec("delete from ftype where ftype='txt'"); }
    }

    [Fact]
    public void FilesAreExportedAndDeletedWithTheirComments()
    {
        var b = Browser.Login();
        string folder = NewFolder(b, "old");
        string gone = NewFile(folder, "draft", "x"), kept = NewFile(folder, "final", "y");
        Exec("insert into pl_pfile (fileno,loginid,views) values (@n,'admin','note')", "@n", gone);

        b.Get("/pfile/pfiles.aspx?id=" + folder);
        b.Post(null, "toexcel.x", "1", "toexcel.y", "1");
        Assert.Contains("draft", b.Html);
        Assert.Contains("final", b.Html);

        b.Get("/pfile/pfiles.aspx?id=" + folder);
        b.Post(null, InRow(b, "draft", "CheckBox2"), "on", "ImageButton2.x", "1", "ImageButton2.y", "1");
        Assert.Equal("", IdOf(gone));
        Assert.NotEqual("", IdOf(kept));
        Assert.Equal(0, Exec("select count(*) from pl_pfile where fileno=@n", "@n", gone));
        Assert.False(File.Exists(Disk("../users/admin/old/draft.txt")));
        Assert.DoesNotContain("draft", b.Html);
    }

    [Fact]
    public void SharedFolderIsSeenFromTheColleaguesLoginUntilUnshared()
    {
        // A second user, inserted as addUser's SQL does it (addUser itself refuses: licence check).
        AddUser("zhang", "zhang1", dept: "技术部", uname: "张三", approverYes: 0);
        var b = Browser.Login();
        string folder = NewFolder(b, "team");
        NewFile(folder, "roadmap", "q3");
        NewFile(Top("admin"), "private", "p");

        b.Get("/pfile/shared.aspx?id=" + folder);
        b.Post(null, "ImageButton2.x", "1", "ImageButton2.y", "1");
        b.Post("Button5", InRow(b, ">zhang<", "chk_uid"), "on");
        Assert.Equal(1, Exec("select count(*) from pFolderPower where folderid=@f and ownerloginid='admin' and loginid='zhang'", "@f", folder));
        Assert.Contains("张三", b.Html);

        var z = Browser.Login("zhang", "zhang1");
        z.Get("/pfile/myfileLeft.aspx");
        Assert.Contains("value=\"admin\"", z.Html);
        z.PostBack("DropDownList1", "", "DropDownList1", "admin");
        Assert.Contains("myshare.aspx?id=" + folder, z.Html);
        Assert.Contains("roadmap", z.Get("/pfile/myshare.aspx?id=" + folder).Html);
        Assert.DoesNotContain("private", z.Get("/pfile/myshare.aspx?id=" + Top("admin")).Html);

        b.PostBack(InRow(b, "张三", "LinkButton2"));
        Assert.Equal(0, Exec("select count(*) from pFolderPower where folderid=@f", "@f", folder));
        Assert.DoesNotContain("roadmap", z.Get("/pfile/myshare.aspx?id=" + folder).Html);
    }

    [Fact]
    public void FileIsCommentedAndCommentsAreRead()
    {
        var b = Browser.Login();
        string fileno = NewFile(NewFolder(b, "talk"), "proposal", "text");
        b.Get("/pfile/tjpl.aspx?id=" + fileno);
        Assert.Contains("proposal", b.Html);
        b.Post("Button1", "TextBox1", "");
        Assert.Equal(0, Exec("select count(*) from pl_pfile where fileno=@n", "@n", fileno));
        b.Post("Button1", "TextBox1", "looks good");
        Assert.Contains("评论成功", b.Html);
        Assert.Equal(1, Exec("select count(*) from pl_pfile where fileno=@n and loginid='admin'", "@n", fileno));

        b.Get("/pfile/plpfile.aspx?id=" + fileno);
        Assert.Contains("looks good", b.Html);
        Assert.Contains("admin", b.Html);
        Assert.DoesNotContain("暂无评论", b.Html);
    }

    [Fact]
    public void PersonalFileBecomesAControlledDocument()
    {
        var b = Browser.Login();
        string folder = NewFolder(b, "todoc");
        string id = IdOf(NewFile(folder, "spec", "specification body"));
        b.Get("/Document/pfileToDoc.aspx?id=" + id);
        Assert.Contains("value=\"spec\"", b.Html);

        b.Post("Button3");
        Assert.Contains("请选择文件分类", b.Html);

        b.PostBack("TreeView1", "sel|0");
        Assert.Equal("文件类别", b.Fields().First(f => f.Key.EndsWith("txtTreeName")).Value);
        b.PostBack("chk_fileno", "", "chk_fileno", "on");
        b.Post("Button3", "TextBox9", "DOC-1", "saveway", "Radio1", "dpdfilestate", "临时文件");
        Assert.Contains("文件成功创建", b.Html);
        Assert.Equal("database", Str("select saveway from vtfile where fileno='DOC-1'", "saveway").Trim());
        Assert.Equal("spec", Str("select fname from vtfile where fileno='DOC-1'", "fname"));
        Assert.Equal("specification body".Length.ToString(), Str("select bytes from vtfile where fileno='DOC-1'", "bytes"));
    }
}
