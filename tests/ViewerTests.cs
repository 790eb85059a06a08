using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// <summary>Viewer pages (notOpen, msDoc): the parameters each page hands its control, and saveInfo.</summary>
[Collection("site")]
public class ViewerTests
{
    readonly SiteFixture site;
    public ViewerTests(SiteFixture site) { this.site = site; }

    /// <summary>The value the page hands its control under name (a &lt;param&gt; of its object tag).</summary>
    static string Param(Browser b, string name)
    {
        var m = Regex.Match(b.Html, "<param name=\"" + name + "\" value=\"([^\"]*)\"");
        Assert.True(m.Success, "no param " + name + " at " + b.Url);
        return WebUtility.HtmlDecode(m.Groups[1].Value);
    }

    static string Web(string path) { return Path.Combine(SiteFixture.RepoRoot, "web", path); }

    /// <summary>
    /// A user whose own role has only the given rights on the top category: the role row as addRole stores it,
    /// the rights ticked on addRoleQX.aspx, the user as addUser.aspx inserts one (its licence check refuses here).
    /// </summary>
    static Browser UserWithRights(string loginid, params string[] rights)
    {
        string role = loginid + "角色";
        Exec("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values (@r,'',0,0,0,0,0,0)", "@r", role);
        int roleid = LDBcon.comClassRetInt("select roleid from vtRole where rolename='" + role + "'", "roleid");
        var a = Browser.Login().Get("/SystemManagement/addRoleQX.aspx?id=" + roleid);
        a.PostBack("TreeView1", Regex.Match(WebUtility.HtmlDecode(a.Html), "__doPostBack\\('TreeView1','([^']*)'").Groups[1].Value);
        var ticks = new System.Collections.Generic.List<string>();
        foreach (string r in rights) { ticks.Add("chk_" + r); ticks.Add("on"); }
        a.Post("Button1", ticks.ToArray());
        Assert.Contains("操作成功！", a.Html);
        AddUser(loginid, roleid: roleid, uname: loginid, approverYes: 0);
        return Browser.Login(loginid, "pw");
    }

    /// <summary>Office documents (.doc) open in the Office control, as set on setFtype.aspx.</summary>
    static void DocOpensInOfficeControl()
    {
        Browser.Login().Get("/SystemManagement/setFtype.aspx").Post("Button1", "Text1", "doc", "DropDownList1", "1-Office控件打开");
    }

    [Fact]
    public void DocumentOpensInTheViewerWithTheUsersPrintAndSaveRightsAndSwitchesToItsBom()
    {
        var admin = Browser.Login();
        int id = DocsTests.AddDocument(admin, "VW-TXT", "plan.txt", Encoding.UTF8.GetBytes("viewer text"));
        admin.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("/notOpen/openByCtrl.aspx", admin.Url.AbsolutePath);
        Assert.Equal("../users/admin/sysConfig.txt", Param(admin, "URL"));
        Assert.Equal("viewer text", Encoding.UTF8.GetString(admin.Download(Param(admin, "URL"))));
        Assert.Equal("1", Param(admin, "misPrint"));
        Assert.Equal("1", Param(admin, "misSave"));
        Assert.Contains("href=\"noBom.aspx\"", admin.Html);
        Assert.Contains("没有BOM", admin.Get("noBom.aspx").Html);

        // a BOM row as addBom.aspx stores it: the switch leads to it
        Exec("insert into bom (fileno,bname,adder,saveWay,ftype,bytes,fcontents) values ('VW-TXT','plan-bom','admin','database','txt',3,@c)", "@c", new byte[] { 1, 2, 3 });
        string bom = LDBcon.comClassRetStr("select id from bom where fileno='VW-TXT'", "id");
        admin.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("href=\"../Document/openDoc.aspx?from=Bom&amp;id=" + bom + "\"", admin.Html);

        // download without print: save allowed, print not
        var user = UserWithRights("vwsave", "reads", "download");
        user.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Equal("../users/vwsave/sysConfig.txt", Param(user, "URL"));
        Assert.Equal("0", Param(user, "misPrint"));
        Assert.Equal("1", Param(user, "misSave"));
    }

    [Fact]
    public void PersonalFileOpensFromFtpInTheViewerWithFullRights()
    {
        string folder = LDBcon.comClassRetStr("select folderid from pFolder where tops=1 and ownerloginid='admin'", "folderid");
        string local = Path.GetTempFileName(), url = "ftp://127.0.0.1:2121/ftpFiles/VW-P1.txt";
        File.WriteAllText(local, "personal text");
        CryptoHelp.uploadfile2("vtftp", "vtftp", url, new FileStream(local, FileMode.Open));
        Exec("insert into pfile (fileno,fname,folderno,ftype,bytes,version,saveWay,ftpPath) values ('VW-P1','notes',@d,'txt',13,'1.0','ftp',@u)", "@d", int.Parse(folder), "@u", url);

        var b = Browser.Login().Get("/pfile/openPfile.aspx?fileno=VW-P1");
        Assert.Contains("/notOpen/openByCtrl.aspx", b.Url.AbsolutePath);
        Assert.Equal("/users/admin/sysPConfig.tmp", Param(b, "URL"));
        Assert.Equal("personal text", Encoding.UTF8.GetString(b.Download(Param(b, "URL"))));
        Assert.Equal("1", Param(b, "misPrint"));
        Assert.Equal("1", Param(b, "misSave"));
        Assert.Contains("href=\"noBom.aspx\"", b.Html);
    }

    [Fact]
    public void OfficeDocumentOpensForEditingOrReadOnly()
    {
        DocOpensInOfficeControl();
        var admin = Browser.Login();
        int id = DocsTests.AddDocument(admin, "VW-DOC", "memo.doc", Encoding.UTF8.GetBytes("memo v1"), "folder");
        admin.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("/msDoc/editMsDoc.aspx", admin.Url.AbsolutePath);
        Assert.Equal("../folderFiles/VW-DOC-memo.doc", Param(admin, "URL"));
        Assert.Equal("memo", Param(admin, "filename"));
        Assert.Equal("1", Param(admin, "misPrint"));
        Assert.Equal("admin", Param(admin, "uname"));

        // without the Office edit and print rights: opened in the viewer page, print not allowed
        var user = UserWithRights("vwread", "reads");
        user.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("/msDoc/openMsDoc.aspx", user.Url.AbsolutePath);
        Assert.Equal("../folderFiles/VW-DOC-memo.doc", Param(user, "URL"));
        Assert.Equal("memo", Param(user, "filename"));
        Assert.Equal("0", Param(user, "misPrint"));

        // a document waiting for its change is read-only even for an editor
        LDBcon.executeQry("update vtfile set filestate='待修改文件' where id=" + id);
        admin.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("/msDoc/readOnlyDoc.aspx", admin.Url.AbsolutePath);
        Assert.Equal("../folderFiles/VW-DOC-memo.doc", Param(admin, "URL"));
    }

    [Fact]
    public void EditedDocumentIsSavedBackThroughSaveInfo()
    {
        DocOpensInOfficeControl();
        var b = Browser.Login();
        int id = DocsTests.AddDocument(b, "VW-EDIT", "report.doc", Encoding.UTF8.GetBytes("report v1"), "folder");
        string stored = Web("folderFiles/VW-EDIT-report.doc");
        b.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("/msDoc/editMsDoc.aspx", b.Url.AbsolutePath);

        // posted without the file: the page says what went wrong and the document stays
        string editor = b.Html;
        b.PostFields(b.Fields());
        Assert.EndsWith("/msDoc/saveInfo.aspx", b.Url.AbsolutePath);
        Assert.NotEqual("", b.Html.Trim());
        Assert.Equal("report v1", File.ReadAllText(stored));

        // saved after the session has ended: the document stays
        var ended = new Browser { Html = editor, Url = b.Url };
        ended.Upload(null, "uploadfile", "report.doc", Encoding.UTF8.GetBytes("report v2, no session"));
        Assert.Equal("report v1", File.ReadAllText(stored));

        b.Html = editor;
        b.Upload(null, "uploadfile", "report.doc", Encoding.UTF8.GetBytes("report v2, edited"));
        Assert.Equal("", b.Html.Trim());
        Assert.Equal("report v2, edited", File.ReadAllText(stored));
        b.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Equal("report v2, edited", Encoding.UTF8.GetString(b.Download(Param(b, "URL"))));
    }

    [Fact]
    public void SentDocumentOpensWithTheRightsGivenWhenSent()
    {
        var admin = Browser.Login();
        int id = DocsTests.AddDocument(admin, "VW-SENT", "sent.txt");
        var user = UserWithRights("vwsent");
        Exec("insert into sentfile (fileno,fname,sender,receiver,prints,downloads) values ('VW-SENT','sent','admin','vwsent',1,0)");
        string sent = LDBcon.comClassRetStr("select id from sentfile where fileno='VW-SENT'", "id");
        user.Get("/Document/openDoc.aspx?from=vtfile&id=" + id + "&map=sentfile&mapid=" + sent);
        Assert.Contains("/notOpen/openByCtrl.aspx", user.Url.AbsolutePath);
        Assert.Equal("1", Param(user, "misPrint"));
        Assert.Equal("0", Param(user, "misSave"));
        // the same document opened outside the sending: the role has no rights
        user.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Equal("0", Param(user, "misPrint"));
    }

    [Fact]
    public void WithoutASessionTheViewerGrantsNothingAndTheEditorGetsNoDocument()
    {
        string fpath = WebUtility.UrlEncode(DESHelper.EncryptDES("../users/admin/sysConfig.txt", LDBcon.crppwd));
        var b = new Browser().Get("/notOpen/openByCtrl.aspx?from=vtfile&id=1&fpath=" + fpath);
        Assert.Contains("会话已经过期", b.Html);
        Assert.Equal("0", Param(b, "misPrint"));
        Assert.Equal("0", Param(b, "misSave"));
        b.Get("/msDoc/editMsDoc.aspx?from=vtfile&fid=1&fpath=" + fpath);
        Assert.Equal("", Param(b, "URL"));
    }
}
