using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;
using static Db;

/// <summary>Document pages (2): batch add, single-user denial, attachments, BOM, related
/// documents, category mapping, version memo and roll-back.</summary>
[Collection("site")]
public class Docs2Tests
{
    const string Archived = "已归档文件";

    static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

    static string Q(string s) { return s.Replace("'", "''"); }

    /// <summary>A category under the root with all rights for db_owner, added on folderMgt.aspx.</summary>
    static int Category(string name) { return DocsTests.NewCategory(Browser.Login(), name, Unique("c")); }

    /// <summary>A document added through CreateFile.aspx (database save way); an archived one is then marked
    /// so as the approval on the my-works pages leaves it.</summary>
    static string Document(int treeid, string fname, byte[] content, string state = Archived, string saveWay = "database")
    {
        string fileno = Unique("D2-");
        DocsTests.AddDocument(Browser.Login(), fileno, fname + ".txt", content, saveWay, treeid: treeid);
        if (state == Archived) Exec("update vtfile set filestate=@s where fileno=@f", "@s", state, "@f", fileno);
        return fileno;
    }

    /// <summary>A user of a role that may only read the given category.</summary>
    static string Reader(int treeid)
    {
        string login = Unique("r");
        Exec("insert into vtrole (rolename) values (@r)", "@r", login);
        int roleid = LDBcon.comClassRetInt("select roleid from vtrole where rolename='" + login + "'", "roleid");
        AddUser(login, roleid: roleid, dept: "质量部", uname: "读者" + login, approverYes: 0);
        Exec("insert into vtfile_power (roleid, treeid, reads) values (@r, @t, 1)", "@r", roleid, "@t", treeid);
        return login;
    }

    static string Hidden(Browser b, string id)
    {
        return HttpUtility.HtmlDecode(Regex.Match(b.Html, "<input[^>]*id=\"" + id + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
    }

    static byte[] Blob(string sql)
    {
        string path = Path.GetTempFileName();
        Assert.True(Fileupload.SqlBlobToLocal(sql, path));
        byte[] bytes = File.ReadAllBytes(path);
        File.Delete(path);
        return bytes;
    }

    /// <summary>Name of the checkbox in the table row (grid row or tree node) that shows the text.</summary>
    static string CheckBoxInRow(Browser b, string text)
    {
        var row = Regex.Match(b.Html, "<tr>((?:(?!</?tr>).)*?" + Regex.Escape(text) + "(?:(?!</?tr>).)*)</tr>", RegexOptions.Singleline).Groups[1].Value;
        var box = Regex.Match(row, "<input[^>]*type=\"checkbox\"[^>]*>").Value;
        Assert.True(box != "", "no checkbox beside " + text);
        return HttpUtility.HtmlDecode(Regex.Match(box, "name=\"([^\"]+)\"").Groups[1].Value);
    }

    /// <summary>Opens the document's detail popup (docpage2.aspx) and follows its link to page.</summary>
    static Browser FromDetail(Browser b, string fileno, string page)
    {
        b.Get("/Document/docpage2.aspx?id=" + LDBcon.comClassRetInt("select id from vtfile where fileno='" + fileno + "'", "id"));
        var m = Regex.Match(b.Html, "href='([^']*" + Regex.Escape(page) + "[^']*)'");
        Assert.True(m.Success, "docpage2 has no link to " + page);
        return b.Get(HttpUtility.HtmlDecode(m.Groups[1].Value));
    }

    /// <summary>Follows docpage2's open link beside text to the viewer; returns the file the viewer is handed.</summary>
    static byte[] OpenFromDetail(Browser b, string fileno, string text, string link)
    {
        b.Get("/Document/docpage2.aspx?id=" + LDBcon.comClassRetInt("select id from vtfile where fileno='" + fileno + "'", "id"));
        var m = Regex.Match(b.Html, Regex.Escape(text) + "[^<]*<a href='(" + Regex.Escape(link) + "\\d*)'");
        Assert.True(m.Success, "docpage2 has no " + link + " beside " + text);
        b.Get(HttpUtility.HtmlDecode(m.Groups[1].Value));
        return b.Download(HttpUtility.HtmlDecode(Regex.Match(b.Html, "<param name=\"URL\" value=\"([^\"]*)\"").Groups[1].Value));
    }

    static string Opened { get { return File.ReadAllText(Path.Combine(SiteFixture.RepoRoot, "web/users/admin/sysConfig.txt")); } }

    [Fact]
    public void BatchAddedDocumentsAreNumberedByTheCategorysRuleAndListedWithTheDefaultState()
    {
        var b = Browser.Login();
        int tree = DocsTests.NewCategory(b, Unique("批量"), Unique("lt"), "txt_fc", "LT", "txt_intnum", "0007", "dpd_checker", "admin");
        b.Get("/Document/lotAdd.aspx?treeid=" + tree);
        Assert.Equal(LDBcon.getSqlConstr(), DESHelper.DecryptDES(Hidden(b, "Hidden1"), Hidden(b, "Hidden3")));
        Assert.Equal("notDel", Hidden(b, "Hidden5"));
        string state = vtconfig.GetElement(Path.Combine(SiteFixture.RepoRoot, "web", "vtConfig.xml"), "defaultFileState");
        Assert.Equal(state, Hidden(b, "Hidden6"));
        Assert.Equal(new[] { "OK LT0007", "OK LT0008" }, BatchControl.FromLotAdd(b, "plan-a.txt", "first plan", "plan-b.txt", "second plan"));
        Assert.Equal("0009", Str("select intnum from vttree where treeid=" + tree, "intnum"));
        Assert.Equal(1, Exec("select count(*) from toapproveFile where fileno='LT0008' and leaderid='admin' and state='待审'"));
        Assert.Contains("opener.document.location='./docList.aspx?id=" + tree + "'", b.Post("Button1").Html);

        string list = b.Get("/Document/docList.aspx?id=" + tree).Html;
        Assert.Matches("LT0007\\s+admin\\s+" + state, list);
        Assert.Matches("LT0008\\s+admin\\s+" + state, list);
        b.Get("/Document/openDoc.aspx?from=vtfile&id=" + Str("select id from vtfile where fileno='LT0008'", "id"));
        Assert.Equal("second plan", Opened);

        // a category without a numbering rule adds nothing
        b.Get("/Document/lotAdd.aspx?treeid=1");
        Assert.Contains("编号规则", BatchControl.FromLotAdd(b, "norule.txt", "x").Single());
        Assert.Equal(0, Exec("select count(*) from vtfile where fname='norule'"));
    }

    [Fact]
    public void BatchAddedOldVersionIsListedOnTheDetailPageAndOpens()
    {
        string fileno = Document(Category(Unique("批量")), "current", new byte[] { 1 });
        var b = Browser.Login();
        FromDetail(b, fileno, "lotAdd.aspx?fileno=");
        Assert.Equal(fileno, Hidden(b, "Hidden4"));
        Assert.Equal("oldversion", Hidden(b, "Hidden7"));
        Assert.Equal(new[] { "OK " + fileno }, BatchControl.FromLotAdd(b, "draft.txt", "the first draft"));
        b.Post("Button1");
        Assert.Contains("window.close();", b.Html);
        Assert.DoesNotContain("opener", b.Html);

        b.Get("/Document/docpage2.aspx?id=" + Str("select id from vtfile where fileno='" + fileno + "'", "id"));
        Assert.Contains("0.1 draft", b.Html);
        b.Get("/Document/" + HttpUtility.HtmlDecode(Regex.Match(b.Html, "openDoc.aspx\\?from=oldversion&amp;id=\\d+").Value));
        Assert.Equal("the first draft", Opened);
    }

    [Fact]
    public void LotAddRefusesAUserWithoutTheAddRight()
    {
        int tree = Category(Unique("批量"));
        var b = Browser.Login(Reader(tree), "pw");
        b.Get("/Document/lotAdd.aspx?treeid=" + tree);
        Assert.Contains("您没有添加文件的权限", b.Html);
        Assert.Equal("", Hidden(b, "Hidden1"));
        Assert.Contains("请首先选择文件类别", b.Get("/Document/lotAdd.aspx?treeid=").Html);
    }

    [Fact]
    public void CreateFileRefusesAUserWithoutTheAddRight()
    {
        int tree = Category(Unique("无权"));
        string fileno = Unique("NR-");
        var r = Browser.Login(Reader(tree), "pw").Get("/Document/CreateFile.aspx?treeid=" + tree);
        r.PostBack("chk_fileno", "", "chk_fileno", "on");
        r.Upload("Button3", "FileUpload1", "x.txt", new byte[] { 1 }, "TextBox9", fileno, "saveway", "database", "dpdfilestate", "临时文件");
        Assert.Contains("您没有添加文件的权限", r.Html);
        Assert.False(LDBcon.checkexit("select id from vtfile where fileno='" + fileno + "'"));
    }

    [Fact]
    public void FileRightDeniesAndRestoresSingleUsers()
    {
        int tree = Category(Unique("权限"));
        string fileno = Document(tree, "secret", new byte[] { 1 });
        string reader = Reader(tree);
        var b = Browser.Login();
        FromDetail(b, fileno, "FileRight.aspx");
        string box = Regex.Match(b.Html, "<span title=\"" + reader + "\"><input[^>]*name=\"([^\"]+)\"").Groups[1].Value;
        Assert.NotEqual("", box);
        b.PostBack(box, "", box, "on");
        Assert.Contains("读者" + reader + ";", b.Html);
        b.Post("btn_submit");
        Assert.Contains("文件权限设置成功", b.Html);
        Assert.Equal(reader, LDBcon.comClassRetStr("select forbidLoginid from noRightFile where fileno='" + fileno + "'", "forbidLoginid"));
        // with single-file rights on (系统设置), the category's list hides the document from the denied user
        string config = Path.Combine(SiteFixture.RepoRoot, "web", "vtConfig.xml");
        byte[] saved = File.ReadAllBytes(config);
        var r = Browser.Login(reader, "pw");
        vtconfig.UpdateElement(config, "singleFileRight", "true");
        try { Assert.DoesNotContain(fileno, r.Get("/Document/docList.aspx?id=" + tree).Html); }
        finally { File.WriteAllBytes(config, saved); }

        // opened again, the denied user is listed and ticked; unticking and submitting lifts the denial
        b.Get("/SystemManagement/FileRight.aspx?fileno=" + HttpUtility.UrlEncode(fileno));
        Assert.Contains("读者" + reader + ";", b.Html);
        Assert.Matches("<span title=\"" + reader + "\"><input[^>]*checked", b.Html);
        b.Post("btn_submit", box, null);
        Assert.Contains("文件权限设置成功", b.Html);
        Assert.Equal(0, LDBcon.comClassRetInt("select count(*) as n from noRightFile where fileno='" + fileno + "'", "n"));
    }

    [Fact]
    public void AddFileAttStoresTheAttachmentInTheDatabase()
    {
        int tree = Category(Unique("附件"));
        string fileno = Document(tree, "mainfile", new byte[] { 1 });
        var b = Browser.Login();
        FromDetail(b, fileno, "addFileAtt.aspx");
        Assert.Contains("mainfile", b.Html);
        byte[] content = Encoding.UTF8.GetBytes("附件内容");
        b.Upload("Button1", "File1", "manual.txt", content);
        Assert.Contains("添加文件附件成功", b.Html);
        Assert.Equal("manual", LDBcon.comClassRetStr("select attfname from attfile where fileno='" + fileno + "'", "attfname"));
        Assert.Equal("admin", LDBcon.comClassRetStr("select adder from attfile where fileno='" + fileno + "'", "adder"));
        Assert.Equal(content, Blob("select fcontents from attfile where fileno='" + fileno + "'"));
        Assert.Equal(content, OpenFromDetail(b, fileno, "manual", "openDoc.aspx?from=attfile&amp;id="));
    }

    [Fact]
    public void AddFileAttRefusesAUserWithoutTheAttachmentRight()
    {
        int tree = Category(Unique("附件"));
        string fileno = Document(tree, "mainfile", new byte[] { 1 });
        var r = Browser.Login(Reader(tree), "pw");
        Assert.Contains("您没有添加文件附件的权限", r.Get("/Document/addFileAtt.aspx?fileno=" + HttpUtility.UrlEncode(fileno)).Html);
        r.Upload("Button1", "File1", "x.txt", new byte[] { 2 });
        Assert.Contains("您没有添加文件附件的权限", r.Html);
        Assert.Equal(0, LDBcon.comClassRetInt("select count(*) as n from attfile where fileno='" + fileno + "'", "n"));
    }

    [Fact]
    public void AddBomStoresOneBomFileAndRefusesASecond()
    {
        int tree = Category(Unique("BOM"));
        string fileno = Document(tree, "assembly", new byte[] { 1 });
        var b = Browser.Login();
        FromDetail(b, fileno, "addBom.aspx");
        Assert.Contains("assembly", b.Html);
        byte[] content = Encoding.UTF8.GetBytes("零件,数量\n螺钉,4\n");
        b.Upload("Button1", "File1", "asm-bom.csv", content);
        Assert.Contains("添加BOM表文件成功", b.Html);
        Assert.Equal("asm-bom", LDBcon.comClassRetStr("select bname from bom where fileno='" + fileno + "'", "bname"));
        Assert.Equal(content, Blob("select fcontents from bom where fileno='" + fileno + "'"));
        b.Upload("Button1", "File1", "again.csv", content);
        Assert.Contains("BOM文件已经存在", b.Html);
        Assert.Equal(1, LDBcon.comClassRetInt("select count(*) as n from bom where fileno='" + fileno + "'", "n"));
        // a reader of the category may not add one
        string other = Document(tree, "part", new byte[] { 1 });
        var r = Browser.Login(Reader(tree), "pw").Get("/Document/addBom.aspx?fileno=" + HttpUtility.UrlEncode(other));
        r.Upload("Button1", "File1", "part-bom.csv", content);
        Assert.Contains("您没有添加BOM表文件的权限", r.Html);
        Assert.Equal(0, LDBcon.comClassRetInt("select count(*) as n from bom where fileno='" + other + "'", "n"));
    }

    [Fact]
    public void AddRelatedLinksArchivedDocumentsOfACategory()
    {
        string treeName = Unique("相关");
        int tree = Category(treeName);
        string fileno = Document(tree, "maindrawing", new byte[] { 1 });
        string other = Document(tree, "matedrawing", new byte[] { 2 });
        string temp = Document(tree, "draftdrawing", new byte[] { 3 }, "临时文件");
        var b = Browser.Login();
        FromDetail(b, fileno, "addRelated.aspx");
        Assert.Contains("maindrawing", b.Html);
        string link = "relatedGrid.aspx?fileno=" + fileno + "&amp;treeid=" + tree;
        Assert.Contains(link, b.Html);

        b.Get(HttpUtility.HtmlDecode(link));
        Assert.Contains(treeName, b.Html);
        Assert.Contains(other, b.Html);
        Assert.DoesNotContain(temp, b.Html);
        Assert.Matches(Regex.Escape(fileno) + "</td>(?:(?!</tr>).)*disabled", b.Html);
        b.Post("Button1");
        Assert.Contains("您没有选中文件", b.Html);
        string box = CheckBoxInRow(b, "matedrawing");
        b.Post("Button1", box, "on");
        Assert.Contains("添加相关文件成功", b.Html);
        Assert.Equal("matedrawing", LDBcon.comClassRetStr("select rfname from related where fileno='" + fileno + "' and rfileno='" + other + "'", "rfname"));
        b.Post("Button1");
        Assert.Equal(1, LDBcon.comClassRetInt("select count(*) as n from related where fileno='" + fileno + "'", "n"));
        Assert.Equal(new byte[] { 2 }, OpenFromDetail(b, fileno, "matedrawing", "openDoc.aspx?from=vtfile&amp;id=" + LDBcon.comClassRetInt("select id from vtfile where fileno='" + other + "'", "id")));
    }

    [Fact]
    public void AddToTreeMapsADocumentIntoMoreCategories()
    {
        int home = Category(Unique("本类"));
        string targetName = Unique("映射");
        int target = Category(targetName);
        string fileno = Document(home, "commonpart", new byte[] { 1 });
        var b = Browser.Login();
        FromDetail(b, fileno, "addToTree.aspx");
        Assert.Contains("commonpart", b.Html);
        b.Post("Button1", CheckBoxInRow(b, targetName), "on");
        Assert.Contains("成功添加", b.Html);
        Assert.Equal(target, LDBcon.comClassRetInt("select toTreeid from toTree where fileno='" + fileno + "'", "toTreeid"));
        Assert.Equal(targetName, LDBcon.comClassRetStr("select totreename from toTree where fileno='" + fileno + "'", "totreename"));

        // opened again, the mapped category offers no checkbox any more
        b.Get("/Document/addToTree.aspx?fileno=" + HttpUtility.UrlEncode(fileno));
        Assert.DoesNotMatch("<tr>(?:(?!</?tr>).)*type=\"checkbox\"(?:(?!</?tr>).)*" + targetName, b.Html);

        var r = Browser.Login(Reader(home), "pw");
        Assert.Contains("您没有文件映射添加权限", r.Get("/Document/addToTree.aspx?fileno=" + HttpUtility.UrlEncode(fileno)).Html);
    }

    /// <summary>An old version as updateVer stores it when a new version replaces the document.</summary>
    static int OldVersion(string fileno, string fname, string version, byte[] content, string memo)
    {
        Fileupload.insertFileToSqlBl("insert into oldversion (fileno, fname, version, people, cdate, saveWay, ftype, bytes, memo, fcontents) values ('"
            + fileno + "', '" + Q(fname) + "', '" + version + "', 'admin', '2020-01-02 03:04:05', 'database', 'txt', " + content.Length + ", '" + Q(memo) + "', @fcontents)", "@fcontents", content);
        return LDBcon.comClassRetInt("select max(id) as id from oldversion where fileno='" + fileno + "'", "id");
    }

    [Fact]
    public void CheckMemoShowsTheVersionMemo()
    {
        int tree = Category(Unique("备忘"));
        string fileno = Document(tree, "routecard", new byte[] { 1 });
        int vid = OldVersion(fileno, "routecard-old", "A", new byte[] { 0 }, "改了尺寸");
        var b = Browser.Login();
        FromDetail(b, fileno, "checkMemo.aspx?id=" + vid);
        Assert.Contains("routecard-old", b.Html);
        Assert.Contains("改了尺寸", b.Html);
        Assert.Contains("没有修改备忘", b.Get("/Document/checkMemo.aspx?id=" + OldVersion(fileno, "routecard-old", "B", new byte[] { 0 }, "")).Html);
    }

    [Fact]
    public void VerbackSwapsTheOldVersionWithTheCurrentOne()
    {
        int tree = Category(Unique("回退"));
        byte[] current = Encoding.UTF8.GetBytes("version B"), old = Encoding.UTF8.GetBytes("version A");
        string fileno = Document(tree, "drawingB", current);
        int vid = OldVersion(fileno, "drawingA", "A", old, "");
        var b = Browser.Login();
        FromDetail(b, fileno, "verback.aspx?vid=" + vid);
        Assert.Contains("drawingA", b.Html);
        Assert.Contains("drawingB", b.Html);
        b.Post("btn_save", "txt_note", "退回A版");
        Assert.Contains("版本回退操作成功", b.Html);
        Assert.Equal("drawingA", LDBcon.comClassRetStr("select fname from vtfile where fileno='" + fileno + "'", "fname"));
        Assert.Equal("A", LDBcon.comClassRetStr("select version from vtfile where fileno='" + fileno + "'", "version"));
        Assert.Equal(old, Fileupload.SqlBlobToFileByte(fileno));
        Assert.Equal("drawingB", LDBcon.comClassRetStr("select fname from oldversion where id=" + vid, "fname"));
        Assert.Equal("退回A版", LDBcon.comClassRetStr("select memo from oldversion where id=" + vid, "memo"));
        Assert.Equal(current, Blob("select fcontents from oldversion where id=" + vid));
    }

    [Fact]
    public void VerbackSwapsVersionsStoredInDifferentWays()
    {
        int tree = Category(Unique("回退"));
        byte[] old = Encoding.UTF8.GetBytes("version A");
        string fileno = Document(tree, "sheetB", Encoding.UTF8.GetBytes("version B"), Archived, "folder");
        int vid = OldVersion(fileno, "sheetA", "A", old, "");
        var b = Browser.Login();
        FromDetail(b, fileno, "verback.aspx?vid=" + vid);
        b.Post("btn_save", "txt_note", "退回A版");
        Assert.Contains("版本回退操作成功", b.Html);
        Assert.Equal("database", LDBcon.comClassRetStr("select saveWay from vtfile where fileno='" + fileno + "'", "saveWay"));
        Assert.Equal(old, Fileupload.SqlBlobToFileByte(fileno));
        Assert.Equal("folder", LDBcon.comClassRetStr("select saveWay from oldversion where id=" + vid, "saveWay"));
    }

    [Fact]
    public void VerbackRefusesADocumentThatIsNotArchived()
    {
        int tree = Category(Unique("回退"));
        string fileno = Document(tree, "draft", new byte[] { 1 }, "临时文件");
        int vid = OldVersion(fileno, "draft-old", "A", new byte[] { 0 }, "");
        var b = Browser.Login();
        b.Get("/Document/verback.aspx?vid=" + vid).Post("btn_save");
        Assert.Contains("当前文件不是正式文件", b.Html);
        Assert.Equal("draft", LDBcon.comClassRetStr("select fname from vtfile where fileno='" + fileno + "'", "fname"));
    }
}
