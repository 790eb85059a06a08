using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// <summary>My applications pages: borrow, modify and destroy requests, rejected documents.</summary>
[Collection("site")]
public class AppsTests
{
    readonly SiteFixture site;
    public AppsTests(SiteFixture site) { this.site = site; }

    static int Root { get { return DocsTests.RootTree; } }

    /// <summary>Adds a user with addUser.aspx's insert (its licence check refuses here); password "pw".</summary>

    /// <summary>
    /// Adds a document through Document/CreateFile.aspx and archives it as MeToSend.aspx does, with approver as its
    /// lend, modify and destroy approver (the columns changeDocP.aspx sets).
    /// </summary>
    static int Archived(Browser b, string fileno, string approver = "admin")
    {
        int id = DocsTests.AddDocument(b, fileno, checker: "admin", approver: "admin");
        LDBcon.executeQry("update vtFile set fileState='已归档文件' where id=" + id);
        LDBcon.executeQry("update vtFile set lendapprover='" + approver + "',updateapprover='" + approver + "',delapprover='" + approver + "' where id=" + id);
        return id;
    }

    /// <summary>The posted name of the control (id ending) in the grid row that shows text.</summary>
    static string InRow(Browser b, string text, string id)
    {
        var m = Regex.Match(b.Html, Regex.Escape(text) + "(?:(?!</tr>).)*?name=\"([^\"]*" + id + ")\"", RegexOptions.Singleline);
        if (!m.Success) m = Regex.Match(b.Html, "name=\"([^\"]*" + id + ")\"(?:(?!<tr).)*?" + Regex.Escape(text), RegexOptions.Singleline);
        Assert.True(m.Success, "no " + id + " in the row of " + text);
        return m.Groups[1].Value;
    }

    /// <summary>The __doPostBack target of the link button (id ending) in the row that shows text.</summary>
    static string LinkInRow(Browser b, string text, string id)
    {
        var m = Regex.Match(b.Html, "<tr>(?:(?!</tr>).)*?" + Regex.Escape(text) + "(?:(?!</tr>).)*?</tr>", RegexOptions.Singleline);
        Assert.True(m.Success, "no row for " + text);
        var l = Regex.Match(m.Value, "__doPostBack\\(&#39;([^&]*" + id + ")&#39;|__doPostBack\\('([^']*" + id + ")'");
        Assert.True(l.Success, "no " + id + " in the row of " + text);
        return l.Groups[1].Success ? l.Groups[1].Value : l.Groups[2].Value;
    }

    /// <summary>As admin on a my-works page: ticks the row of fileno (box), opens the panel and posts the decision.</summary>
    static Browser Decide(string page, string box, string fileno, params string[] fields)
    {
        var b = Browser.Login().Get("/myWorks/" + page);
        string name = InRow(b, fileno, box);
        b.PostBack(name, "", name, "on");
        b.Post("Button1");
        return b.Post("Button2", fields);
    }

    [Fact]
    public void BorrowDocumentsOfAFolderSeeStateOpenAndWithdraw()
    {
        // a role that may borrow but not read the root category (addRole's and addRoleQX's inserts)
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('借阅者','',0,0,0,0,0,0)");
        int role = LDBcon.comClassRetInt("select roleid from vtRole where rolename='借阅者'", "roleid");
        LDBcon.executeQry("insert into vtfile_power (adds,reads,lends,roleid,treeid) values (0,0,1," + role + "," + Root + ")");
        AddUser("lendu", roleid: role);
        int doc = Archived(Browser.Login(), "LD-001");

        var b = Browser.Login("lendu", "pw");
        b.Get("/myApp/appleft.aspx");
        Assert.Contains("toLend.aspx?id=" + Root, b.Html);
        b.Get("/myApp/toLend.aspx?id=" + Root);
        Assert.Contains("LD-001", b.Html);
        b.Post("button1");
        Assert.Contains("请选择要借阅的文件", b.Html);
        b.Post("button1", InRow(b, "LD-001", "chk_id"), "on");
        Assert.Matches("checked=\"checked\"[^>]*chk_selected_id|chk_selected_id[^>]*checked=\"checked\"", b.Html);
        b.Post("Button3", "TextBox1", "查阅", "chk_downloads", "on");
        Assert.Contains("1份文件提交成功", b.Html);
        string lent = Str("select id from lentFile where fileno='LD-001' and lenderId='lendu'", "id");
        Assert.Equal("待批", Str("select state from lentFile where id=" + lent, "state"));
        Assert.Equal("True", Str("select downloads from lentFile where id=" + lent, "downloads"));
        Assert.Equal("文件借阅申请审批通知", Str("select topic from msg where receiverid='admin' and senderid='lendu'", "topic"));

        // a second request for the same file is not offered
        b.Get("/myApp/toLend.aspx?id=" + Root);
        b.Post("button1", InRow(b, "LD-001", "chk_id"), "on");
        Assert.Contains("已有借阅记录", b.Html);

        b.Get("/myApp/lentFiles.aspx");
        Assert.Contains("待批", b.Html);
        Assert.DoesNotContain("href=\"../document/openDoc", b.Html);
        Assert.Contains("待批 1 ", b.Get("/myApp/appleft.aspx").Html);

        Assert.Contains("批准成功", Decide("lentRecords.aspx", "CheckBox2", "LD-001", "TextBox3", "可以").Html);
        Assert.Equal("同意", Str("select state from lentFile where id=" + lent, "state"));
        b.Get("/myApp/lentFiles.aspx");
        Assert.Contains("<td>可以</td>", b.Html);
        Assert.Contains("df(" + doc + "," + lent + " )", b.Html);
        string href = Regex.Match(b.Html, "href='([^']*map=lentfile[^']*)'").Groups[1].Value.Replace("&amp;", "&");
        Assert.Equal("../document/openDoc.aspx?from=vtfile&id=" + doc + "&map=lentfile&mapid=" + lent, href);
        b.Get(href);
        Assert.Contains("notOpen/openByCtrl.aspx", b.Url.ToString());
        Assert.Contains("map=lentfile", b.Url.ToString());
        Assert.Equal("content of LD-001", File.ReadAllText(Path.Combine(SiteFixture.RepoRoot, "web/users/lendu/sysConfig.txt")));

        // withdraw
        b.Get("/myApp/lentFiles.aspx");
        b.ClickImage(InRow(b, "LD-001", "ImageButton2"));
        Assert.Contains("删除记录操作成功", b.Html);
        Assert.False(LDBcon.checkexit("select id from lentFile where id=" + lent));
        Assert.True(LDBcon.checkexit("select logid from vtLog where logContent like '%LD-001%'"));
    }

    [Fact]
    public void AskToModifyAndOnceApprovedUploadTheNewVersion()
    {
        AddUser("modu");
        Archived(Browser.Login(), "MD-001");
        var b = Browser.Login("modu", "pw");
        Assert.Contains("updateApp.aspx?id=" + Root, b.Get("/myApp/appleft.aspx").Html);
        b.Get("/myApp/updateApp.aspx?id=" + Root);
        b.Post("Button1", InRow(b, "MD-001", "chk_id"), "on", "TextBox1", "改错字");
        Assert.Contains("成功提交:1 份", b.Html);
        string app = Str("select id from fileApp where fileno='MD-001' and lenderid='modu' and lenderState='修改'", "id");
        Assert.Equal("待批", Str("select state from fileApp where id=" + app, "state"));
        Assert.Equal("admin", Str("select approverid from fileApp where id=" + app, "approverid"));

        b.Get("/myApp/toUpdate.aspx");
        InRow(b, "MD-001", "ImageButton2");
        Assert.DoesNotContain("sx(" + app + ")", b.Html);

        Decide("toApprovedUpdate.aspx", "CheckBox2", "MD-001", "TextBox3", "同意修改");
        Assert.Equal("同意", Str("select state from fileApp where id=" + app, "state"));
        b.Get("/myApp/toUpdate.aspx");
        Assert.Contains("sx(" + app + ")", b.Html);
        Assert.Contains("同意修改", b.Get("/myApp/checkLeaderWords.aspx?id=" + app + "&type=1").Html);

        b.Get("/myApp/updateVer.aspx?id=" + app);
        Assert.Contains("value=\"MD-001\"", b.Html);
        byte[] v2 = Encoding.UTF8.GetBytes("second version");
        b.Upload("Button1", "File1", "doc.txt", v2, "TextBox3", "2.0", "TxtMemo", "第二版");
        Assert.Contains("文件改版成功", b.Html);
        Assert.Equal("2.0", Str("select version from vtfile where fileno='MD-001'", "version"));
        Assert.Equal("完成", Str("select state from fileApp where id=" + app, "state"));
        Assert.Equal("第二版", Str("select memo from oldversion where fileno='MD-001'", "memo"));
        Assert.Equal("待审核文件", Str("select filestate from vtfile where fileno='MD-001'", "filestate"));
        Assert.Equal("待审", Str("select state from toapproveFile where fileno='MD-001' and leaderid='admin'", "state"));
        Assert.Equal(v2, Fileupload.SqlBlobToFileByte("MD-001"));
    }

    [Fact]
    public void NewVersionNeedsTheRequesterANewVersionNumberAndTheSameFileName()
    {
        AddUser("modv");
        Archived(Browser.Login(), "MD-002");
        LDBcon.executeQry("insert into fileApp (fileno,fname,lenderid,approverid,state,lenderState) values ('MD-002','doc','modv','admin','同意','修改')");
        string app = Str("select id from fileApp where fileno='MD-002'", "id");
        Assert.Contains("您没有文件修改权限", Browser.Login().Get("/myApp/updateVer.aspx?id=" + app).Html);

        var b = Browser.Login("modv", "pw").Get("/myApp/updateVer.aspx?id=" + app);
        b.Upload("Button1", "File1", "doc.txt", new byte[] { 1 }, "TextBox3", "");
        Assert.Contains("请输入新版本号", b.Html);
        b.Upload("Button1", "File1", "other.txt", new byte[] { 1 }, "TextBox3", "2.0");
        Assert.Contains("文件名称不相符", b.Html);
        Assert.Equal("同意", Str("select state from fileApp where id=" + app, "state"));
    }

    [Fact]
    public void AskToDestroyWithdrawAndOnceApprovedCarryItOut()
    {
        AddUser("delu");
        Archived(Browser.Login(), "DS-001");
        var b = Browser.Login("delu", "pw");
        Assert.Contains("toDel.aspx?id=" + Root, b.Get("/myApp/appleft.aspx").Html);
        b.Get("/myApp/toDel.aspx?id=" + Root);
        b.Post("Button1", InRow(b, "DS-001", "chk_id"), "on");
        string app = Str("select id from fileApp where fileno='DS-001' and lenderState='销毁'", "id");
        Assert.Equal("待批", Str("select state from fileApp where id=" + app, "state"));

        // a pending request can be given up, not carried out
        b.Get("/myApp/toDelete.aspx");
        Assert.DoesNotContain("LinkButton2", b.Html);
        b.ClickImage(InRow(b, "DS-001", "ImageButton2"));
        Assert.Contains("删除记录操作成功", b.Html);
        Assert.False(LDBcon.checkexit("select id from fileApp where id=" + app));

        b.Get("/myApp/toDel.aspx?id=" + Root);
        b.Post("Button1", InRow(b, "DS-001", "chk_id"), "on");
        app = Str("select id from fileApp where fileno='DS-001' and lenderState='销毁'", "id");
        Decide("toApproveDelete.aspx", "CheckBox2", "DS-001", "TextBox3", "可以销毁");
        Assert.Equal("待销毁文件", Str("select filestate from vtfile where fileno='DS-001'", "filestate"));
        b.Get("/myApp/toDelete.aspx");
        b.PostBack(LinkInRow(b, "DS-001", "LinkButton2"));
        Assert.Contains("appleft.aspx?a=0", b.Html);
        Assert.Contains("alert('销毁操作成功!')", b.Html);
        Assert.Equal("已销毁文件", Str("select filestate from vtfile where fileno='DS-001'", "filestate"));
        Assert.Equal("True", Str("select del from vtfile where fileno='DS-001'", "del"));
        Assert.Equal("完成", Str("select state from fileApp where id=" + app, "state"));
        Assert.Contains("完成 1", b.Get("/myApp/appleft.aspx").Html);
    }

    [Fact]
    public void RejectedDocumentsAreListedResubmittedOrDeleted()
    {
        AddUser("rju");
        var b = Browser.Login("rju", "pw");
        foreach (string no in new[] { "RJ-001", "RJ-002" })
        {
            DocsTests.AddDocument(b, no, state: "待审核文件", checker: "admin", approver: "admin");
            Decide("toCheck.aspx", "CheckBox3", no, "result", "RadioButton2", "TextBox3", "请补充" + no);
        }
        b.Get("/myApp/notApproved.aspx");
        Assert.Contains("请补充RJ-001", b.Html);
        Assert.Contains("请补充RJ-002", b.Html);
        Assert.Contains("退回的文件</a> 2", b.Get("/myApp/appleft.aspx").Html);

        string ta = Str("select id from toapproveFile where fileno='RJ-001'", "id");
        Assert.Contains("文件状态错误或没有修改权限", Browser.Login().Get("/myApp/CreateFile2.aspx?id=" + ta).Html);
        b.Get("/myApp/CreateFile2.aspx?id=" + ta);
        Assert.Contains("value=\"RJ-001\"", b.Html);
        byte[] v2 = Encoding.UTF8.GetBytes("补充后的内容");
        b.Upload("Button3", "File1", "doc.txt", v2, "dpdfilestate", "待审核文件", "txt_note", "已补充");
        Assert.Contains("文件重新提交成功", b.Html);
        Assert.Equal("待审核文件", Str("select filestate from vtfile where fileno='RJ-001'", "filestate"));
        Assert.Equal("已补充", Str("select note from vtfile where fileno='RJ-001'", "note"));
        Assert.Equal("待审", Str("select state from toapproveFile where fileno='RJ-001'", "state"));
        Assert.Equal(v2, Fileupload.SqlBlobToFileByte("RJ-001"));

        b.Get("/myApp/notApproved.aspx");
        Assert.DoesNotContain("RJ-001", b.Html);
        b.ClickImage(InRow(b, "RJ-002", "ImageButton2"));
        Assert.Contains("删除记录操作成功", b.Html);
        Assert.False(LDBcon.checkexit("select id from vtfile where fileno='RJ-002'"));
        Assert.False(LDBcon.checkexit("select id from toapproveFile where fileno='RJ-002'"));
    }

    [Fact]
    public void BorrowingNeedsTheLendRightAndNoReadRight()
    {
        var b = Browser.Login();
        Assert.Contains("appleft.aspx", b.Get("/myApp/app.aspx").Html);
        Assert.Contains("无需借阅该类别文件", b.Get("/myApp/toLend.aspx?id=" + Root).Html);
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('无借阅权','',0,0,0,0,0,0)");
        AddUser("nolend", roleid: LDBcon.comClassRetInt("select roleid from vtRole where rolename='无借阅权'", "roleid"));
        b = Browser.Login("nolend", "pw").Get("/myApp/toLend.aspx?id=" + Root);
        Assert.Contains("不具有该类文件的借阅权", b.Html);
        Assert.DoesNotContain("chk_id", b.Html);
        // nor does the refresh button list the category's archived documents
        Exec("update vtfile set filestate='已归档文件' where id=@i", "@i", DocsTests.AddDocument(Browser.Login(), "LD-NL1"));
        Assert.DoesNotContain("LD-NL1", b.Post("Button4").Html);
    }
}
