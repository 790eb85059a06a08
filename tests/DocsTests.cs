using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// <summary>Document pages: category tree, list, search, export, add, open, properties, delete.</summary>
[Collection("site")]
public class DocsTests
{
    readonly SiteFixture site;
    public DocsTests(SiteFixture site) { this.site = site; }

    /// <summary>The fresh install's root category (fatherTreeName='K0').</summary>
    public static int RootTree { get { return LDBcon.comClassRetInt("select treeid from vttree where fatherTreeName='K0'", "treeid"); } }

    /// <summary>
    /// Adds one document through Document/CreateFile.aspx as a user does: ticks 手工编号 (chk_fileno) and types
    /// the number, picks the checker and approver in the chooser (btn_checker/btn_approver, tick the user,
    /// btn_set), ticks the denied users, then uploads the file with 保存方式 (database, ftp, folder) and
    /// 文件状态 (临时文件, 待审核文件, 待批准文件, 待发送文件) and clicks 创建 (Button3).
    /// Returns the new vtfile id. treeid 0 means the root category.
    /// </summary>
    public static int AddDocument(Browser b, string fileno, string fileName = "doc.txt", byte[] content = null,
        string saveWay = "database", string state = "临时文件", string checker = null, string approver = null,
        int treeid = 0, params string[] deniedUsers)
    {
        b.Get("/Document/CreateFile.aspx?treeid=" + (treeid == 0 ? RootTree : treeid));
        b.PostBack("chk_fileno", "", "chk_fileno", "on");
        if (checker != null) ChooseUser(b, "btn_checker", checker);
        if (approver != null) ChooseUser(b, "btn_approver", approver);
        var fields = new System.Collections.Generic.List<string> { "TextBox9", fileno, "saveway", saveWay, "dpdfilestate", state };
        foreach (string u in deniedUsers) { fields.Add(CheckBoxFor(b, "CheckBox1", u)); fields.Add("on"); }
        b.Upload("Button3", "FileUpload1", fileName, content ?? Encoding.UTF8.GetBytes("content of " + fileno), fields.ToArray());
        Assert.True(b.Html.Contains("文件成功创建"), "CreateFile says: " + Regex.Match(b.Html, "id=\"lblState\"[^>]*>([^<]*)").Groups[1].Value);
        return LDBcon.comClassRetInt("select id from vtfile where fileno='" + fileno.Replace("'", "''") + "'", "id");
    }

    /// <summary>Opens the checker/approver chooser with button, ticks loginid, and sets it (btn_set).</summary>
    public static void ChooseUser(Browser b, string button, string loginid)
    {
        b.Post(button);
        string box = CheckBoxFor(b, "chk_selectUser", loginid);
        b.PostBack(box, "", box, "on");
        b.Post("btn_set");
    }

    /// <summary>The posted name of the DataList check box (id) whose tooltip is loginid.</summary>
    public static string CheckBoxFor(Browser b, string id, string loginid)
    {
        var m = Regex.Match(b.Html, "title=\"" + Regex.Escape(loginid) + "\"[^>]*>\\s*<input[^>]*name=\"([^\"]*" + id + ")\"");
        Assert.True(m.Success, "no " + id + " for " + loginid);
        return m.Groups[1].Value;
    }

    [Fact]
    public void BrowseByCategorySearchAndExport()
    {
        var b = Browser.Login();
        Assert.Contains("Document/docListLeft.aspx", b.Get("/topMenu.aspx").Html);
        b.Get("/Document/docListLeft.aspx");
        Assert.Contains("docList.aspx?id=" + RootTree, b.Html);
        AddDocument(b, "BR-001", "browse.txt");
        b.Get("/Document/docList.aspx?id=" + RootTree);
        Assert.Contains("BR-001", b.Html);
        Assert.Contains("docpage2.aspx?id=", b.Html);

        b.ClickImage("ImageButton1");
        b.Post("btnSubmit", "dpdKeywords", "fname", "txtKeyword", "brow");
        Assert.Contains("查询结果", b.Html);
        Assert.Contains("BR-001", b.Html);

        // the spreadsheet: an HTML table with Excel's text format on each cell
        b.ClickImage("imgBtn_toexcel");
        Assert.Contains("<td STYLE='MSO-NUMBER-FORMAT:\\@'>BR-001</td>", b.Html);
    }

    static string Field(Browser b, string name) { return b.Fields().First(f => f.Key.EndsWith(name)).Value; }

    /// <summary>The postback argument of the TreeView1 node showing text.</summary>
    static string Node(Browser b, string text)
    {
        return Regex.Match(System.Net.WebUtility.HtmlDecode(b.Html), "__doPostBack\\('TreeView1','([^']*)'\\)[^>]*>" + text + "<").Groups[1].Value;
    }

    /// <summary>A category added under the root on folderMgt.aspx (settings: its field/value pairs), given
    /// every right of db_owner on addRoleQX.aspx; returns its treeid.</summary>
    internal static int NewCategory(Browser b, string name, string folder, params string[] settings)
    {
        b.Get("/SystemManagement/folderMgt.aspx?id=" + RootTree).Post("btn_save", new[] { "txt_treeName", name, "txt_folder", folder }.Concat(settings).ToArray());
        b.Get("/SystemManagement/addRoleQX.aspx?id=" + Str("select roleid from vtRole where rolename='db_owner'", "roleid"));
        b.PostBack("TreeView1", Node(b, name));
        b.Post("Button1", Regex.Matches(b.Html, "name=\"(chk_(?!allXX)\\w+)\"").Cast<Match>().SelectMany(m => new[] { m.Groups[1].Value, "on" }).ToArray());
        return LDBcon.comClassRetInt("select treeid from vttree where treeName='" + name + "'", "treeid");
    }

    [Fact]
    public void AddCategoryFromTheDocumentList()
    {
        AddUser("cchk");
        AddUser("capp");
        string folder = "ht" + Guid.NewGuid().ToString("N").Substring(0, 6);
        var b = Browser.Login().Get("/Document/docList.aspx?id=" + RootTree);
        Assert.Contains("addtree('" + RootTree + "')", System.Net.WebUtility.HtmlDecode(b.Html));
        b.Get("/SystemManagement/folderMgt.aspx?id=" + RootTree).Post("btn_save", "txt_treeName", "合同类");
        Assert.Contains("请输入文件夹名称", b.Html);
        int id = NewCategory(b, "合同类", folder, "txt_fc", "HT-$getid(3)$", "txt_intnum", "007", "dpd_checker", "cchk",
            "dpd_approver", "capp", "dpd_sender", "admin", "dpd_lendapprover", "capp", "dpd_updateapprover", "cchk", "dpd_delapprover", "capp");
        Assert.Equal(RootTree.ToString(), Str("select fatherTreeid from vttree where treeid=" + id, "fatherTreeid"));
        Assert.Contains("docList.aspx?id=" + id, b.Get("/Document/docListLeft.aspx").Html);

        // its documents are stored in its own folder and FTP directory, under the root's
        AddDocument(b, "HT-F", "f.txt", null, "folder", treeid: id);
        AddDocument(b, "HT-P", "p.txt", null, "ftp", treeid: id);
        Assert.True(File.Exists(Path.Combine(SiteFixture.RepoRoot, "web/folderFiles", folder, "HT-F-f.txt")));
        Assert.True(File.Exists(Path.Combine(site.FtpRoot, "ftpFiles", folder, "HT-P-p.txt")));
        // numbered by its rule, and a personal file made a document there gets its people
        Assert.Equal("HT-008", Field(b.Get("/Document/CreateFile.aspx?treeid=" + id), "TextBox9"));
        b.Get("/Document/pfileToDoc.aspx?id=" + PfileTests.IdOf(PfileTests.NewFile(PfileTests.NewFolder(b, "合同草稿"), "draft", "d")));
        b.PostBack("TreeView1", Node(b, "合同类"));
        Assert.Equal("HT-008", Field(b, "TextBox9"));
        Assert.Equal(new[] { "cchk", "capp", "admin", "capp", "cchk", "capp" },
            new[] { "txt_checker", "txt_approver", "dpdsend", "dpdlend", "dpdupdate", "dpdDel" }.Select(n => Field(b, n)));
        Assert.Equal("HT-008", Field(b.Post("Button1"), "TextBox9"));

        // an archived document of the root saved the folder way is moved into it
        int moved = AddDocument(b, "HT-M", "m.txt", null, "folder");
        LDBcon.executeQry("update vtFile set fileState='已归档文件' where id=" + moved);
        b.Get("/SystemManagement/fileTransfer.aspx?treeid=" + RootTree);
        string chk = Regex.Match(b.Html, "name=\"([^\"]*chk_id)\"[^>]*>\\s*</td><td>HT-M<").Groups[1].Value;
        b.PostBack("TreeView1", Node(b, "合同类"));
        b.Post("Button2", chk, "on");
        Assert.Contains("转移至类别：合同类", b.Html);
        Assert.True(File.Exists(Path.Combine(SiteFixture.RepoRoot, "web/folderFiles", folder, "HT-M-m.txt")));

        // numbers taken by hand are skipped, and the counter keeps its width past 009
        AddDocument(b, "HT-008", treeid: id);
        AddDocument(b, "HT-009", treeid: id);
        Assert.Equal("HT-010", Field(b.Get("/Document/CreateFile.aspx?treeid=" + id), "TextBox9"));
    }

    [Fact]
    public void AddDocumentWithCheckerDeniedUserAndNotification()
    {
        AddUser("dchk");
        AddUser("ddeny");
        var b = Browser.Login();
        byte[] body = Encoding.UTF8.GetBytes("第一版内容");
        int id = AddDocument(b, "AD-001", "plan.txt", body, "database", "待审核文件", "dchk", "admin", 0, "ddeny");

        Assert.Equal("plan", Str("select fname from vtfile where id=" + id, "fname"));
        Assert.Equal("待审核文件", Str("select filestate from vtfile where id=" + id, "filestate"));
        Assert.Equal("dchk", Str("select checker from vtfile where id=" + id, "checker"));
        Assert.Equal("txt", Str("select ftype from vtfile where id=" + id, "ftype"));
        Assert.Equal("database", Str("select saveWay from vtfile where id=" + id, "saveWay"));
        Assert.Equal("待审", Str("select state from toapproveFile where fileno='AD-001' and leaderid='dchk'", "state"));
        Assert.Equal("ddeny", Str("select forbidLoginid from noRightFile where fileno='AD-001'", "forbidLoginid"));
        Assert.Equal("文件审核通知", Str("select topic from msg where receiverid='dchk'", "topic"));
        b.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Equal(body, File.ReadAllBytes(Path.Combine(SiteFixture.RepoRoot, "web/users/admin/sysConfig.txt")));
        // without a login the page stops before it copies the document anywhere
        string shared = Path.Combine(SiteFixture.RepoRoot, "web/users/sysConfig.txt");
        File.Delete(shared);
        Assert.Contains("会话已经过期", new Browser().Get("/Document/openDoc.aspx?from=vtfile&id=" + id).Html);
        Assert.False(File.Exists(shared));
    }

    [Fact]
    public void AddRefusesMissingNumberMissingCheckerAndDuplicateNumber()
    {
        var b = Browser.Login();
        b.Get("/Document/CreateFile.aspx?treeid=" + RootTree);
        b.Upload("Button3", "FileUpload1", "x.txt", new byte[] { 1 });
        Assert.Contains("请输入文件编号", b.Html);

        b.PostBack("chk_fileno", "", "chk_fileno", "on");
        b.Upload("Button3", "FileUpload1", "x.txt", new byte[] { 1 }, "TextBox9", "RF-001", "dpdfilestate", "待审核文件");
        Assert.Contains("请选择审核人", b.Html);
        Assert.False(LDBcon.checkexit("select id from vtfile where fileno='RF-001'"));

        AddDocument(b, "RF-002");
        b.Get("/Document/CreateFile.aspx?treeid=" + RootTree);
        b.PostBack("chk_fileno", "", "chk_fileno", "on");
        b.Upload("Button3", "FileUpload1", "y.txt", new byte[] { 2 }, "TextBox9", "RF-002", "dpdfilestate", "临时文件");
        Assert.Contains("文件编号已存在", b.Html);
        Assert.Equal(1, LDBcon.comClassRetInt("select count(*) as n from vtfile where fileno='RF-002'", "n"));
    }

    [Fact]
    public void OpenDocumentSavedInFolderAndOnFtp()
    {
        // the top category stores into web/folderFiles and the FTP server's ftpFiles, as the fresh install sets it
        var b = Browser.Login();
        string copy = Path.Combine(SiteFixture.RepoRoot, "web/users/admin/sysConfig.txt");
        foreach (string way in new[] { "folder", "ftp" })
        {
            byte[] body = Encoding.UTF8.GetBytes("saved by " + way);
            int id = AddDocument(b, "OP-" + way, way + ".txt", body, way);
            Assert.Equal("/OP-" + way + "-" + way + ".txt", Str("select " + (way == "ftp" ? "ftppath" : "fpath") + " as p from vtfile where id=" + id, "p"));
            b.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
            Assert.Contains("notOpen/openByCtrl.aspx", b.Url.ToString());
            Assert.Equal(body, File.ReadAllBytes(copy));
        }
        Assert.True(File.Exists(Path.Combine(SiteFixture.RepoRoot, "web/folderFiles/OP-folder-folder.txt")));
        // the FTP copy is stored encrypted
        byte[] onFtp = File.ReadAllBytes(Path.Combine(site.FtpRoot, "ftpFiles/OP-ftp-ftp.txt"));
        Assert.DoesNotContain("saved by ftp", Encoding.UTF8.GetString(onFtp));
    }

    [Fact]
    public void EditPropertiesAndSendTemporaryDocumentIntoApproval()
    {
        AddUser("echk");
        var b = Browser.Login();
        int id = AddDocument(b, "ED-001");
        b.Get("/Document/docpage2.aspx?id=" + id);
        Assert.Contains("ED-001", b.Html);
        b.Get("changeDocP.aspx?id=" + id);
        Assert.Contains("ED-001", b.Html);
        b.Post("Button1", "chk_goCheck", "on", "txt_note", "第二稿");
        Assert.Contains("没有设置文件审核人", b.Html);
        Assert.Equal("临时文件", Str("select filestate from vtfile where id=" + id, "filestate"));

        ChooseUser(b, "btn_checker", "echk");
        b.Post("Button1", "chk_goCheck", "on", "txt_note", "第二稿", "txbkeyword", "计划", "dpdDel", "admin");
        Assert.True(b.Html.Contains("文件属性修改成功"), Regex.Match(b.Html, "id=\"lbl_state\"[^>]*>([^<]*)").Groups[1].Value);
        Assert.Equal("待审核文件", Str("select filestate from vtfile where id=" + id, "filestate"));
        Assert.Equal("第二稿", Str("select note from vtfile where id=" + id, "note"));
        Assert.Equal("计划", Str("select keywords from vtfile where id=" + id, "keywords"));
        Assert.Equal("admin", MailDb.Scalar("select delapprover from vtfile where id=@p0", id));
        Assert.Equal("待审", Str("select state from toapproveFile where fileno='ED-001' and leaderid='echk'", "state"));
        Assert.Equal("文件审核通知", Str("select topic from msg where receiverid='echk'", "topic"));

        // a document without a creation date shows all its fields, so saving it keeps them
        Exec("update vtfile set cdate=null where id=@id", "@id", id);
        b.Get("changeDocP.aspx?id=" + id).Post("Button1");
        Assert.Equal("计划", Str("select keywords from vtfile where id=" + id, "keywords"));
    }

    [Fact]
    public void DeleteTemporaryAndArchivedDocumentsButNotOnesInApproval()
    {
        AddUser("xchk");
        var b = Browser.Login();
        int temp = AddDocument(b, "DL-001", saveWay: "folder");
        string stored = Path.Combine(SiteFixture.RepoRoot, "web/folderFiles/DL-001-doc.txt");
        Assert.True(File.Exists(stored));
        int archived = AddDocument(b, "DL-002");
        LDBcon.executeQry("update vtFile set fileState='已归档文件' where id=" + archived);
        int pending = AddDocument(b, "DL-003", state: "待批准文件", approver: "xchk");
        b.Get("/Document/docList.aspx?id=" + RootTree);
        Assert.Null(DeleteButton(b, pending));
        foreach (int id in new[] { temp, archived })
        {
            b.ClickImage(DeleteButton(b, id));
            Assert.False(LDBcon.checkexit("select id from vtfile where id=" + id));
        }
        Assert.True(LDBcon.checkexit("select id from vtfile where id=" + pending));
        Assert.True(LDBcon.checkexit("select logid from vtLog where logContent like '%DL-002%'"));
        Assert.False(File.Exists(stored));
    }

    [Fact]
    public void TrialVersionRefusesAddingBeyondNineHundredFiles()
    {
        int n = LDBcon.comClassRetInt("select count(*) as n from vtfile", "n");
        try
        {
            for (int i = n; i <= 900; i++)
                LDBcon.executeQry("insert into vtfile (fileno, filestate, treeid) values ('TRIAL-" + i + "', '临时文件', 0)");
            var b = Browser.Login().Get("/Document/CreateFile.aspx?treeid=" + RootTree);
            Assert.Contains("文件数已经超过试用版规定的数目", b.Html);
            Assert.Matches("name=\"Button3\"[^>]*disabled", b.Html);
        }
        finally { LDBcon.executeQry("delete from vtfile where fileno like 'TRIAL-%'"); }
    }

    /// <summary>The name of the list row's delete button for document id, or null when the row has none.</summary>
    static string DeleteButton(Browser b, int id)
    {
        var m = Regex.Match(b.Html, ">" + id + "</span><input[^>]*name=\"([^\"]*ImageButton5)\"");
        return m.Success ? m.Groups[1].Value : null;
    }
}
