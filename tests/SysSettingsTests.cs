using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// <summary>System management, part 2: FTP, settings, notices, log, sent and lent
/// records, backup, initialise, file transfer.</summary>
[Collection("site")]
public class SysSettingsTests
{
    readonly SiteFixture site;
    public SysSettingsTests(SiteFixture site) { this.site = site; }

    static int Count(string sql) { return LDBcon.comClassRetInt(sql, "n"); }

    /// <summary>The full name of the first input whose name ends with idEnd, inside the
    /// table row holding rowText (or anywhere when rowText is null).</summary>
    static string Name(Browser b, string idEnd, string rowText = null)
    {
        string scope = b.Html;
        if (rowText != null)
            scope = Regex.Matches(b.Html, "<tr.*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Value).First(r => r.Contains(rowText));
        return Regex.Match(scope, "name=\"([^\"]*" + Regex.Escape(idEnd) + ")\"").Groups[1].Value;
    }

    static string Label(Browser b, string id)
    {
        return WebUtility(Regex.Match(b.Html, "<span id=\"" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);
    }

    /// <summary>Clicks an ImageButton (posts name.x and name.y).</summary>
    static Browser Click(Browser b, string fullName, params string[] nameValues)
    {
        return b.Post(null, nameValues.Concat(new[] { fullName + ".x", "1", fullName + ".y", "1" }).ToArray());
    }

    [Fact]
    public void FtpServersAreRegisteredAndTheDefaultChosen()
    {
        var b = Browser.Login();
        b.Get("/SystemManagement/sysFtp.aspx");
        Click(b, "ImageButton2");
        b.Post("Button1", "txtftpname", "", "txtftppath", "127.0.0.9", "txtlogin", "u", "txtpwd", "p");
        Assert.Contains("ftp服务器名称不能为空", b.Html);
        // the fresh install's default server is start.sh's
        b.Post("Button1", "txtftpname", "other", "txtftppath", "127.0.0.1:2121/", "txtlogin", "u", "txtpwd", "p");
        Assert.Contains("该ftp名称或路径已经存在", b.Html);
        b.Post("Button1", "txtftpname", "other", "txtftppath", "127.0.0.9:21", "txtlogin", "u", "txtpwd", "p", "radioDefault", "on");
        Assert.Contains("成功添加ftp记录", b.Html);
        Assert.Equal("other", Str("select ftpname from ftplogin where ftpDefault=1", "ftpname"));
        Assert.Equal("ftp://127.0.0.9:21/ftpFiles", Str("select ftppath from vttree where fatherTreeName='K0'", "ftppath"));

        b.Post(Name(b, "Button3", "127.0.0.1:2121"));
        Assert.Equal("local", Str("select ftpname from ftplogin where ftpDefault=1", "ftpname"));
        Assert.Equal("ftp://127.0.0.1:2121/ftpFiles", Str("select ftppath from vttree where fatherTreeName='K0'", "ftppath"));
        Click(b, Name(b, "delImage", "127.0.0.9"));
        Assert.Equal(0, Count("select count(*) as n from ftplogin where ftpname='other'"));
        Assert.Contains("删除ftp记录：ftp名称： other", Str("select top 1 logContent from vtLog order by logid desc", "logContent"));
    }

    [Fact]
    public void FtpFoldersAreCreatedAndOnlyEmptyOnesDeleted()
    {
        var b = Browser.Login();
        b.Get("/sysLeft.aspx");
        string link = WebUtility(Regex.Match(b.Html, "href=\"(systemmanagement/creatFtpDir.aspx\\?id=\\d+)\"").Groups[1].Value);
        b.Get("/" + link);
        Click(b, "ImageButton1");
        b.Post("Button1", "TextBox1", "t9dir");
        Assert.Contains("文件夹创建成功", b.Html);
        Assert.True(Directory.Exists(Path.Combine(site.FtpRoot, "t9dir")));
        Assert.Equal("ftp://127.0.0.1:2121/t9dir", Str("select ftpPath from ftp where ftpName='t9dir'", "ftpPath"));
        Click(b, "ImageButton1");
        b.Post("Button1", "TextBox1", "t9dir");
        Assert.Contains("文件夹已存在", b.Html);

        File.WriteAllText(Path.Combine(site.FtpRoot, "t9dir", "a.txt"), "a");
        Click(b, Name(b, "ImageButton3", "t9dir"));
        Assert.Contains("存在子目录或文件，不能删除", b.Html);
        Assert.Equal(1, Count("select count(*) as n from ftp where ftpName='t9dir'"));
        File.Delete(Path.Combine(site.FtpRoot, "t9dir", "a.txt"));
        Click(b, Name(b, "ImageButton3", "t9dir"));
        Assert.Equal(0, Count("select count(*) as n from ftp where ftpName='t9dir'"));
        Assert.False(Directory.Exists(Path.Combine(site.FtpRoot, "t9dir")));
    }

    static string WebUtility(string s) { return System.Net.WebUtility.HtmlDecode(s); }

    [Fact]
    public void SettingsAreSavedToVtConfigAndShownAgain()
    {
        string file = Path.Combine(SiteFixture.RepoRoot, "web", "vtConfig.xml");
        byte[] original = File.ReadAllBytes(file);
        try
        {
            var b = Browser.Login().Get("/SystemManagement/SystemSettings.aspx");
            Assert.Contains("value=\"127.0.0.1:2525\"", b.Html);
            b.Post("Button1", "txt_pspace", "", "chk_singleFile", "on", "DropDownList3", "待审核文件", "TxtPop3", "pop.example:110");
            Assert.Contains("成功更新数据", b.Html);
            Assert.Equal("0", vtconfig.GetElement(file, "pspace"));
            Assert.Equal("true", vtconfig.GetElement(file, "singleFileRight"));
            Assert.Equal("待审核文件", vtconfig.GetElement(file, "defaultFileState"));
            Assert.Equal("mailpass", vtconfig.GetElement(file, "techPass"));   // an empty password keeps the old one
            Assert.Equal("pop.example:110", vtconfig.GetElement(file, "pop3"));
            b.Get("/SystemManagement/SystemSettings.aspx");
            Assert.Contains("value=\"pop.example:110\"", b.Html);
            Assert.Matches("<option selected=\"selected\" value=\"待审核文件\"", b.Html);
        }
        finally { File.WriteAllBytes(file, original); }
    }

    [Fact]
    public void NoticesAreAddedSearchedEditedShownAndOnlyExpiredOnesRemoved()
    {
        var b = Browser.Login().Get("/SystemManagement/AddNotice.aspx");
        b.Post("Button1", "TextBox1", "", "FCKeditor1", "x");
        Assert.Contains("公告标题不能为空", b.Html);
        string later = DateTime.Now.AddDays(10).ToString("yyyy-MM-dd"), past = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd");
        b.Post("Button1", "TextBox1", "t9公告", "FCKeditor1", "<p>t9内容</p>", "txtD2", later);
        b.Get("/SystemManagement/AddNotice.aspx").Post("Button1", "TextBox1", "t9旧公告", "FCKeditor1", "old", "txtD1", past, "txtD2", past);
        string id = Str("select id from notice where theme='t9公告'", "id");
        Assert.Equal("admin", Str("select person from notice where id=" + id, "person"));

        b.Get("/SystemManagement/AddNotice.aspx?ID=" + id);
        Assert.Contains("t9内容", b.Html);
        b.Post("Button3", "TextBox1", "t9公告改");
        Assert.Equal("t9公告改", Str("select theme from notice where id=" + id, "theme"));

        b.Get("/SystemManagement/noticeHome.aspx");
        Assert.Contains("t9公告改", b.Html);
        Assert.Contains("<p>t9内容</p>", b.Html);
        Assert.DoesNotContain("t9旧公告", b.Html);

        b.Get("/SystemManagement/NoticeManagement.aspx");
        Click(b, "img_open");
        b.Post("btnSubmit", "txtKeyword", "旧", "dpdKeywords", "theme");
        Assert.Contains("t9旧公告", b.Html);
        Assert.DoesNotContain("t9公告改", b.Html);

        b.Get("/SystemManagement/NoticeManagement.aspx");
        Click(b, Name(b, "ImageButton6", "t9公告改"));
        Click(b, Name(b, "ImageButton6", "t9旧公告"));
        Assert.Equal(1, Count("select count(*) as n from notice where theme='t9公告改'"));
        Assert.Equal(0, Count("select count(*) as n from notice where theme='t9旧公告'"));
        Assert.Contains("删除系统公告： t9旧公告", Str("select top 1 logContent from vtLog order by logid desc", "logContent"));
    }

    [Fact]
    public void LogIsListedDeletedAndExported()
    {
        BelveTia.insertvtLog("t9人", "t9日志一", "t9", DateTime.Now, "1.2.3.4");
        BelveTia.insertvtLog("t9人", "t9日志二", "t9", DateTime.Now, "1.2.3.4");
        var b = Browser.Login().Get("/SystemManagement/LogManagement.aspx");
        Assert.Contains("t9日志一", b.Html);
        string one = Str("select logid from vtLog where logContent='t9日志一'", "logid");
        string two = Str("select logid from vtLog where logContent='t9日志二'", "logid");
        Click(b, Name(b, "ImageButton5", ">" + one + "<"));
        Assert.Equal(0, Count("select count(*) as n from vtLog where logid=" + one));
        b.Post(null, Name(b, "CheckBox1", ">" + two + "<"), "on", "ImageButton2.x", "1", "ImageButton2.y", "1");
        Assert.Equal(0, Count("select count(*) as n from vtLog where logid=" + two));

        BelveTia.insertvtLog("t9人", "t9日志三", "t9", DateTime.Now, "1.2.3.4");
        Click(b, "ImageButton3");
        Assert.Contains("操作内容", b.Html);
        Assert.Contains("t9日志三", b.Html);
    }

    [Fact]
    public void SentFilesAreRecalledAndOnlyRecalledOrExpiredRecordsDeleted()
    {
        LDBcon.executeQry("insert into vtfile (fileno, fname, version, people, filestate, saveWay) values ('T9-S1', 't9发文', 'A', 'admin', '已归档文件', 'database')");
        LDBcon.executeQry("insert into sentfile (fileno, fname, sender, senderName, receiver, withDrawal) values ('T9-S1', 't9发文', 'admin', 'admin', 'admin', 0)");
        string id = Str("select id from sentfile where fileno='T9-S1'", "id");
        var b = Browser.Login().Get("/SystemManagement/returnFiles.aspx");
        Click(b, "returnFile");
        Assert.Contains("请选择文件记录", b.Html);

        string chk = Name(b, "CheckBox1", "T9-S1");
        b.Post(null, chk, "on", "img_del.x", "1", "img_del.y", "1");
        Assert.Equal(1, Count("select count(*) as n from sentfile where id=" + id));   // neither recalled nor expired

        b.PostBack(chk, "", chk, "on");
        Click(b, "returnFile");
        Assert.Contains("成功回收文件", b.Html);
        Assert.Equal("True", Str("select withDrawal from sentfile where id=" + id, "withDrawal"));
        b.Post(null, Name(b, "CheckBox1", "T9-S1"), "on", "img_del.x", "1", "img_del.y", "1");
        Assert.Equal(0, Count("select count(*) as n from sentfile where id=" + id));
    }

    [Fact]
    public void LentRecordsAreRecalledAndOnlyExpiredOnesDeleted()
    {
        LDBcon.executeQry("insert into vtfile (fileno, fname, version, people, filestate, saveWay) values ('T9-L1', 't9借阅', 'A', 'admin', '已归档文件', 'database')");
        LDBcon.executeQry("insert into lentfile (fileno, fname, lenderId, approverId, state, adate, edate) values ('T9-L1', 't9借阅甲', 'admin', 'admin', '同意', getdate(), '2099-01-01')");
        LDBcon.executeQry("insert into lentfile (fileno, fname, lenderId, approverId, state, adate, edate) values ('T9-L1', 't9借阅乙', 'admin', 'admin', '同意', getdate(), '2001-01-01')");
        LDBcon.executeQry("insert into lentfile (fileno, fname, lenderId, approverId, state, adate, edate) values ('T9-L1', 't9借阅丙', 'admin', 'admin', '同意', getdate(), '2099-01-01')");
        var b = Browser.Login().Get("/SystemManagement/returnLentFile.aspx");
        Assert.Contains("已过期", b.Html);
        string id1 = Str("select id from lentfile where fname='t9借阅甲'", "id");
        string id2 = Str("select id from lentfile where fname='t9借阅乙'", "id");
        string id3 = Str("select id from lentfile where fname='t9借阅丙'", "id");

        b.Post(null, Name(b, "CheckBox1", "t9借阅甲"), "on", Name(b, "CheckBox1", "t9借阅乙"), "on", "img_del.x", "1", "img_del.y", "1");
        Assert.Equal(1, Count("select count(*) as n from lentfile where id=" + id1));
        Assert.Equal(0, Count("select count(*) as n from lentfile where id=" + id2));

        string chk = Name(b, "CheckBox1", "t9借阅丙");
        b.PostBack(chk, "", chk, "on");
        Click(b, "img_return");
        Assert.Contains("成功回收文件", b.Html);
        Assert.Equal(0, Count("select count(*) as n from lentfile where id=" + id3));
        Assert.Contains("t9借阅丙", Str("select top 1 logContent from vtLog order by logid desc", "logContent"));

        // a record lent with no end date is not expired in a search by lending date either
        LDBcon.executeQry("insert into lentfile (fileno, fname, lenderId, approverId, state, adate) values ('T9-L1', 't9借阅丁', 'admin', 'admin', '同意', getdate())");
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        b.Get("/SystemManagement/returnLentFile.aspx").ClickImage("ImageButton1").Post("btnSubmit", "dpdKeywords", "edate", "txtKeyword", "未过期", "Checkbox1", "on", "txtD1", today, "txtD2", today);
        Assert.Contains("t9借阅丁", b.Html);
    }

    [Fact]
    public void BackupIsConfiguredAndCopiesTheDatabaseAndFileFolders()
    {
        string target = Path.Combine(site.RunDir, "backup");
        var b = Browser.Login();
        DocsTests.AddDocument(b, "BK-1", "kept.txt", saveWay: "folder");
        DocsTests.AddDocument(b, "BK-2", "kept.txt", saveWay: "ftp");
        b.Get("/SystemManagement/data_backup.aspx");
        Assert.Contains("备份保存根目录还没有设置", b.Html);
        b.Post("btn_save", "txt_goalPath", target);
        Assert.Contains("备份文件根目录不存在", b.Html);
        Directory.CreateDirectory(target);
        b.Post("btn_save", "txt_goalPath", target, "dropd_days", "15");
        Assert.Contains("成功保存设置", b.Html);
        Assert.Equal("15", Str("select b_days from b_data", "b_days"));
        string day = Path.Combine(target, DateTime.Now.ToString("yyyyMMdd"));

        // a user with the other-management right may open the page, but only the administrator backs up
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('备份其他','',0,0,0,0,0,1)");
        AddUser("bkother", "pw", LDBcon.comClassRetInt("select roleid from vtRole where rolename='备份其他'", "roleid"));
        var other = Browser.Login("bkother", "pw").Get("/SystemManagement/data_backup.aspx").Post("btn_backup", "auto", "Radio2");
        Assert.Equal("只有系统管理员才能备份系统数据！", Label(other, "lbl_state"));
        Assert.False(Directory.Exists(day));

        b.Post("btn_backup");
        Assert.Equal("提示：手工备份数据成功！", Label(b, "lbl_state"));
        var copy = Directory.GetFiles(Path.Combine(day, "database")).Single();
        Assert.StartsWith("SQLite format 3", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(copy), 0, 15));
        Assert.True(File.Exists(Path.Combine(day, "folderfiles", "BK-1-kept.txt")), string.Join(" ", Directory.GetFileSystemEntries(day, "*", SearchOption.AllDirectories)));
        Assert.True(File.Exists(Path.Combine(day, "ftpfiles", "BK-2-kept.txt")));
    }

    [Fact]
    public void FtpStoredDocumentMovesIntoAnotherCategorysFolderAndOpensThere()
    {
        string fileno = "T9-F" + Guid.NewGuid().ToString("N").Substring(0, 6);
        byte[] body = System.Text.Encoding.UTF8.GetBytes("moved on ftp");
        // a category with its own FTP folder under the top category's, added from the document list
        var b = Browser.Login().Get("/SystemManagement/folderMgt.aspx?id=" + DocsTests.RootTree);
        b.Post("btn_save", "txt_treeName", "t9类丙", "txt_folder", fileno);
        int id = DocsTests.AddDocument(b, fileno, "m.txt", body, "ftp");
        LDBcon.executeQry("update vtFile set fileState='已归档文件' where id=" + id);

        b.Get("/SystemManagement/fileTransfer.aspx?treeid=" + DocsTests.RootTree);
        b.PostBack("TreeView1", WebUtility(Regex.Match(b.Html, "__doPostBack\\(&#39;TreeView1&#39;,&#39;([^&]*)&#39;\\)[^>]*>t9类丙").Groups[1].Value));
        b.Post("Button2", Name(b, "chk_id", fileno), "on");
        Assert.Contains("1份文件从", b.Html);
        Assert.False(File.Exists(Path.Combine(site.FtpRoot, "ftpFiles", fileno + "-m.txt")));
        string moved = Path.Combine(site.FtpRoot, "ftpFiles", fileno, fileno + "-m.txt");
        Assert.True(File.Exists(moved));
        b.Get("/Document/openDoc.aspx?from=vtfile&id=" + id);
        Assert.Contains("notOpen/openByCtrl.aspx", b.Url.ToString());
        Assert.Equal(body, File.ReadAllBytes(Path.Combine(SiteFixture.RepoRoot, "web/users/admin/sysConfig.txt")));
        File.Delete(moved);
    }

    [Fact]
    public void ServerFolderPickerListsTheDesktopAndExpandsAFolderOfTheRootDrive()
    {
        var b = Browser.Login().Get("/showLocal.aspx");
        Assert.Contains(">桌面</a>", b.Html);
        string Toggle(string text) => "ec|" + Regex.Match(b.Html, "sel\\|([\\d_]+)&#39;\\)\"[^>]*>" + Regex.Escape(text) + "</a>").Groups[1].Value;
        b.PostBack("TreeView1", Toggle("我的电脑"));
        b.PostBack("TreeView1", Toggle("/"));
        b.PostBack("TreeView1", Toggle("tmp"));
        Assert.Contains(">" + Path.GetFileName(site.RunDir) + "</a>", b.Html);
    }

    [Fact]
    public void TrialModeDisablesInitialisation()
    {
        var b = Browser.Login().Get("/SystemManagement/sysInitial.aspx");
        Assert.Matches("<input[^>]*name=\"Button1\"[^>]*disabled", b.Html);
        Assert.Contains("试用版不允许进行初始化操作", b.Html);
        Assert.Contains("value=\"文件类别\"", b.Html);
        int logs = Count("select count(*) as n from vtlog");
        b.Post("Button1", "Checkbox25", "on", "Checkbox30", "on", "sys_treeName", "改名");
        Assert.Equal("试用版不允许进行初始化操作", Label(b, "lbl1"));
        Assert.Equal(logs, Count("select count(*) as n from vtlog"));
        Assert.Equal("文件类别", Str("select treename from vttree where fatherTreeName='K0'", "treename"));
    }

    [Fact]
    public void ArchivedDocumentsMoveToAnotherCategory()
    {
        LDBcon.executeQry("insert into vttree (treeName, fatherTreeName, fatherTreeid, saveWay) values ('t9类甲', '文件类别', 1, 'database')");
        LDBcon.executeQry("insert into vttree (treeName, fatherTreeName, fatherTreeid, saveWay) values ('t9类乙', '文件类别', 1, 'database')");
        string from = Str("select treeid from vttree where treeName='t9类甲'", "treeid");
        string to = Str("select treeid from vttree where treeName='t9类乙'", "treeid");
        LDBcon.executeQry("insert into vtfile (fileno, fname, version, people, filestate, saveWay, treeid, treename) values ('T9-T1', 't9转移', 'A', 'admin', '已归档文件', 'database', " + from + ", 't9类甲')");
        string fid = Str("select id from vtfile where fileno='T9-T1'", "id");

        var b = Browser.Login().Get("/SystemManagement/fileTransfer.aspx?treeid=" + from);
        Assert.Contains("t9转移", b.Html);
        string chk = Name(b, "chk_id", "T9-T1");
        b.Post("Button2", chk, "on");
        Assert.Contains("请选择文件类别", b.Html);

        string Select(string treeName) => WebUtility(Regex.Match(b.Html, "__doPostBack\\(&#39;TreeView1&#39;,&#39;([^&]*)&#39;\\)[^>]*>" + treeName).Groups[1].Value);
        b.PostBack("TreeView1", Select("t9类甲"));
        b.Post("Button2", chk, "on");
        Assert.Contains("当前文件类别", b.Html);
        b.PostBack("TreeView1", Select("t9类乙"));
        b.Post("Button2", chk, "on");
        Assert.Contains("1份文件从：t9类甲 转移至类别：t9类乙", b.Html);
        Assert.Equal(to, Str("select treeid from vtfile where id=" + fid, "treeid"));
        Assert.Equal("t9类乙", Str("select treename from vtfile where id=" + fid, "treename"));
    }
}
