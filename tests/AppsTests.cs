using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>My applications pages (007): borrow, modify and destroy requests, rejected documents.</summary>
[Collection("site")]
public class AppsTests
{
    readonly SiteFixture site;
    public AppsTests(SiteFixture site) { this.site = site; }

    static string Str(string sql, string col) { return LDBcon.comClassRetStr(sql, col); }
    static int Root { get { return DocsTests.RootTree; } }

    /// <summary>Adds a user with addUser.aspx's insert (its licence check refuses here); password "pw".</summary>
    static void AddUser(string loginid, int roleid = 1)
    {
        if (LDBcon.checkexit("select loginid from vtUser where loginid='" + loginid + "'")) return;
        LDBcon.executeQry("insert into vtUser (loginid, password, workno, roleid, roleName, uname, dept, state, approverYes, pspace) values ('"
            + loginid + "','" + DESHelper.EncryptDES("pw", LDBcon.crppwd) + "','" + loginid + "'," + roleid + ",'r','" + loginid + "名','',1,1,100)");
    }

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

    static Browser ClickImage(Browser b, string name)
    {
        var fields = b.Fields();
        fields.Add(new System.Collections.Generic.KeyValuePair<string, string>(name + ".x", "1"));
        fields.Add(new System.Collections.Generic.KeyValuePair<string, string>(name + ".y", "1"));
        return b.PostFields(fields);
    }

    [Fact]
    public void BorrowDocumentsOfAFolderSeeStateOpenAndWithdraw()
    {
        // a role that may borrow but not read the root category (addRole's and addRoleQX's inserts)
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('借阅者','',0,0,0,0,0,0)");
        int role = LDBcon.comClassRetInt("select roleid from vtRole where rolename='借阅者'", "roleid");
        LDBcon.executeQry("insert into vtfile_power (adds,reads,lends,roleid,treeid) values (0,0,1," + role + "," + Root + ")");
        AddUser("lendu", role);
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

        // approved as lentRecords.aspx does
        LDBcon.executeQry("update lentFile set state='同意',adate='" + DateTime.Now + "',leaderReason='可以' where id=" + lent);
        b.Get("/myApp/lentFiles.aspx");
        Assert.Contains("df(" + doc + "," + lent + " )", b.Html);
        string href = Regex.Match(b.Html, "href='([^']*map=lentfile[^']*)'").Groups[1].Value.Replace("&amp;", "&");
        Assert.Equal("../document/openDoc.aspx?from=vtfile&id=" + doc + "&map=lentfile&mapid=" + lent, href);
        b.Get("/Document/openDoc.aspx?from=vtfile&id=" + doc + "&map=lentfile&mapid=" + lent);
        Assert.Contains("notOpen/openByCtrl.aspx", b.Url.ToString());
        Assert.Contains("map=lentfile", b.Url.ToString());
        Assert.Equal("content of LD-001", File.ReadAllText(Path.Combine(SiteFixture.RepoRoot, "web/users/lendu/sysConfig.txt")));

        // withdraw
        b.Get("/myApp/lentFiles.aspx");
        ClickImage(b, InRow(b, "LD-001", "ImageButton2"));
        Assert.Contains("删除记录操作成功", b.Html);
        Assert.False(LDBcon.checkexit("select id from lentFile where id=" + lent));
        Assert.True(LDBcon.checkexit("select logid from vtLog where logContent like '%LD-001%'"));
    }
}
