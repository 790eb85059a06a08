using System;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Database helpers for the mail and personal info tests (parameterised SQL).</summary>
public static class MailDb
{
    public static object Scalar(string sql, params object[] args)
    {
        using (SqlConnection con = LDBcon.getcon())
        {
            con.Open();
            SqlCommand cmd = new SqlCommand(sql, con);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            object o = cmd.ExecuteScalar();
            return o == DBNull.Value ? null : o;
        }
    }

    /// <summary>Ticks (or unticks) the AutoPostBack CheckBox3 of the grid row holding text,
    /// turning the grid's pages until the row shows.</summary>
    public static Browser Tick(Browser b, string text, bool on = true)
    {
        for (int page = 2; ; page++)
        {
            foreach (Match row in Regex.Matches(b.Html, "<tr.*?</tr>", RegexOptions.Singleline))
                if (row.Value.Contains(text))
                {
                    string name = Regex.Match(row.Value, "name=\"([^\"]*CheckBox3)\"").Groups[1].Value;
                    return b.PostBack(name, "", name, on ? "on" : null);
                }
            Assert.True(page < 20, text + " not found in the grid");
            b.PostBack("GridView1", "Page$" + page);
        }
    }
}

[Collection("site")]
public class MailTests
{
    static readonly byte[] Attachment = Encoding.UTF8.GetBytes("minutes of the meeting\n");
    const string ReloadMenu = "window.parent['homeLeft'].location='myMailleft.aspx?a=0'";

    public MailTests()
    {
        Db.AddUser("mu1", "mu1", uname: "Mail One", approverYes: 0);
        Db.AddUser("mu2", "mu2", uname: "Mail Two", approverYes: 0);
        Db.AddUser("mu3", "mu3", uname: "Mail Three", approverYes: 0);
        Db.AddUser("mu4", "mu4", uname: "Mail Four", approverYes: 0);
    }

    /// <summary>admin writes a message to the given users on the compose page.</summary>
    static Browser Send(string topic, bool urgent, byte[] att, params string[] to)
    {
        var b = Browser.Login("admin", "admin").Get("/mail/writeMail.aspx");
        foreach (string u in to) MailDb.Tick(b, ">" + u + "<");
        string[] fields = { "TextBox2", topic, "TextBox3", "body of " + topic, "CheckBox1", urgent ? "on" : null };
        if (att == null) b.Post("Button1", fields);
        else b.Upload("Button1", "FileUpload1", "note.txt", att, fields);
        Assert.Contains("发送成功", b.Html);
        return b;
    }

    static int MsgId(string topic, string receiver)
    {
        return Convert.ToInt32(MailDb.Scalar("select id from msg where topic=@p0 and receiverId=@p1", topic, receiver));
    }

    static Browser Inbox(string user)
    {
        return Browser.Login(user, user).Get("/mail/receiveMail.aspx");
    }

    [Fact]
    public void SendsUrgentMessageWithAttachmentToSeveralChosenUsers()
    {
        var b = Browser.Login("admin", "admin").Get("/mail/writeMail.aspx");
        MailDb.Tick(b, ">mu1<");
        MailDb.Tick(b, ">mu3<");
        MailDb.Tick(b, ">mu2<");
        MailDb.Tick(b, ">mu3<", false);
        Assert.Contains("(Mail One)(Mail Two)\"", b.Html);
        b.Upload("Button1", "FileUpload1", "note.txt", Attachment, "TextBox2", "t-several", "TextBox3", "see the note", "CheckBox1", "on");
        Assert.Contains("发送成功", b.Html);
        Assert.Contains("myMailleft.aspx?a=1", b.Html);

        Assert.Equal(2, MailDb.Scalar("select count(*) from msg where topic='t-several'"));
        Assert.Equal(0, MailDb.Scalar("select count(*) from msg where topic='t-several' and receiverId='mu3'"));
        Assert.Equal(2, MailDb.Scalar("select count(*) from msg where topic='t-several' and urgent=1 and senderId='admin' and reads=0 and del=0"));
        var attId = MailDb.Scalar("select max(attId) from msg where topic='t-several'");
        Assert.Equal(attId, MailDb.Scalar("select min(attId) from msg where topic='t-several'"));
        Assert.Equal("note.txt", MailDb.Scalar("select attName from msgAttachs where id=@p0", attId).ToString().Trim());
    }

    [Fact]
    public void SendsPlainMessageWithoutAttachment()
    {
        Send("t-plain", false, null, "mu1");
        Assert.Equal(1, MailDb.Scalar("select count(*) from msg where topic='t-plain' and receiverId='mu1' and urgent=0 and attId is null"));
    }

    [Fact]
    public void EmptyTopicOrContentIsRefused()
    {
        var b = Browser.Login("admin", "admin").Get("/mail/writeMail.aspx");
        MailDb.Tick(b, ">mu1<");
        b.Post("Button1", "TextBox2", "", "TextBox3", "text");
        Assert.Contains("主题不能为空！", b.Html);
        b.Post("Button1", "TextBox2", "t-nobody", "TextBox3", " ");
        Assert.Contains("内容不能为空！", b.Html);
        Assert.Equal(0, MailDb.Scalar("select count(*) from msg where topic='t-nobody'"));
    }

    [Fact]
    public void InboxFiltersAndMarksReadAndUnread()
    {
        Send("t-inbox", false, null, "mu2");
        int id = MsgId("t-inbox", "mu2");
        var b = Inbox("mu2");
        Assert.Contains(">t-inbox<", b.Html);
        MailDb.Tick(b, ">t-inbox<").Post("Button3");
        Assert.Contains(ReloadMenu, b.Html);
        Assert.Equal(true, MailDb.Scalar("select reads from msg where id=@p0", id));
        Assert.DoesNotContain(">t-inbox<", b.Html);
        b.PostBack("DropDownList1", "", "DropDownList1", "1");
        Assert.Contains(">t-inbox<", b.Html);
        MailDb.Tick(b, ">t-inbox<").Post("Button8");
        Assert.Equal(false, MailDb.Scalar("select reads from msg where id=@p0", id));
        Assert.DoesNotContain(">t-inbox<", b.Html);
    }

    [Fact]
    public void ToDoListShowsMarkedMessagesUntilCancelled()
    {
        Send("t-todo", false, null, "mu2");
        int id = MsgId("t-todo", "mu2");
        MailDb.Tick(Inbox("mu2"), ">t-todo<").Post("Button7");
        Assert.Equal(true, MailDb.Scalar("select toDo from msg where id=@p0", id));
        var b = Browser.Login("mu2", "mu2").Get("/mail/toDo.aspx");
        Assert.Contains(">t-todo<", b.Html);
        MailDb.Tick(b, ">t-todo<").Post("Button6");
        Assert.Contains(ReloadMenu, b.Html);
        Assert.Equal(false, MailDb.Scalar("select toDo from msg where id=@p0", id));
        Assert.DoesNotContain(">t-todo<", b.Html);
    }

    [Fact]
    public void BinRestoresAndPurges()
    {
        Send("t-bin", false, Attachment, "mu2", "mu3");
        int id = MsgId("t-bin", "mu2");
        var attId = MailDb.Scalar("select attId from msg where id=@p0", id);
        MailDb.Tick(Inbox("mu2"), ">t-bin<").Post("Button1");
        Assert.Equal(true, MailDb.Scalar("select del from msg where id=@p0", id));
        var b = Browser.Login("mu2", "mu2").Get("/mail/dustbin.aspx");
        Assert.Contains(">t-bin<", b.Html);
        MailDb.Tick(b, ">t-bin<").Post("Button3");
        Assert.Contains(ReloadMenu, b.Html);
        Assert.Equal(false, MailDb.Scalar("select del from msg where id=@p0", id));
        Assert.DoesNotContain(">t-bin<", b.Html);

        MailDb.Tick(Inbox("mu2"), ">t-bin<").Post("Button1");
        b.Get("dustbin.aspx");
        MailDb.Tick(b, ">t-bin<").Post("Button1");
        Assert.Equal(0, MailDb.Scalar("select count(*) from msg where id=@p0", id));
        Assert.DoesNotContain(">t-bin<", b.Html);
        Assert.Equal(1, MailDb.Scalar("select count(*) from msgAttachs where id=@p0", attId));
        MailDb.Tick(Inbox("mu3"), ">t-bin<").Post("Button1");
        MailDb.Tick(Browser.Login("mu3", "mu3").Get("/mail/dustbin.aspx"), ">t-bin<").Post("Button1");
        Assert.Equal(0, MailDb.Scalar("select count(*) from msgAttachs where id=@p0", attId));

        b.Post("Button4");
        Assert.EndsWith("/mail/writeMail.aspx", b.Url.AbsolutePath);
        Assert.Contains("FileUpload1", b.Html);
    }

    [Fact]
    public void ReadingMessageMarksItReadAndDownloadsItsAttachment()
    {
        Send("t-read", true, Attachment, "mu2");
        int id = MsgId("t-read", "mu2");
        var b = Browser.Login("mu2", "mu2").Get("/mail/checkMail.aspx?id=" + id);
        Assert.Contains("body of t-read", b.Html);
        Assert.Contains("紧急", b.Html);
        Assert.Contains("note.txt", b.Html);
        Assert.Equal(true, MailDb.Scalar("select reads from msg where id=@p0", id));
        string link = System.Net.WebUtility.HtmlDecode(Regex.Match(b.Html, "href='(QXSWJ[^']*)'>下载").Groups[1].Value);
        Assert.Contains("hz=txt", link);
        Assert.Equal(Attachment, b.Download(link));
        b.PostBack(Regex.Match(System.Net.WebUtility.HtmlDecode(b.Html), "__doPostBack\\('([^']*LinkButton1)'").Groups[1].Value);
        Assert.Equal(Attachment, b.Download(Regex.Match(b.Html, "window.open\\('([^']*downfile.aspx[^']*)'").Groups[1].Value));

        // another user given the same addresses reads nothing, leaves it unread and gets no attachment
        Send("t-other", false, Attachment, "mu2");
        int other = MsgId("t-other", "mu2");
        var mu3 = Browser.Login("mu3", "mu3").Get("/mail/checkMail.aspx?id=" + other);
        Assert.DoesNotContain("body of t-other", mu3.Html);
        Assert.Equal(false, MailDb.Scalar("select reads from msg where id=@p0", other));
        Assert.Empty(mu3.Download("/mail/" + link));
    }

    [Fact]
    public void DeletingOneCopyKeepsTheSharedAttachmentUntilTheLastCopyGoes()
    {
        Send("t-shared", false, Attachment, "mu1", "mu3");
        var attId = MailDb.Scalar("select max(attId) from msg where topic='t-shared'");
        MailDb.Tick(Inbox("mu1"), ">t-shared<").Post("Button6");
        Assert.Equal(0, MailDb.Scalar("select count(*) from msg where topic='t-shared' and receiverId='mu1'"));
        Assert.Equal(1, MailDb.Scalar("select count(*) from msgAttachs where id=@p0", attId));
        MailDb.Tick(Inbox("mu3"), ">t-shared<").Post("Button6");
        Assert.Equal(0, MailDb.Scalar("select count(*) from msgAttachs where id=@p0", attId));
        Assert.Equal(1, MailDb.Scalar("select count(*) from vtLog where uname='Mail Three' and logContent='删除个人短消息'"));
    }

    [Fact]
    public void StatusIconsAndListImagesAreServed()
    {
        Send("t-icons", false, null, "mu3");
        var b = Inbox("mu3");
        var admin = Browser.Login().Get("/Document/docList.aspx?id=" + DocsTests.RootTree);
        foreach (var page in new[] { b, admin })
            foreach (Match m in Regex.Matches(page.Html, "src=[\"']([^\"']+\\.gif)[\"']"))
                Assert.NotEmpty(page.Download(m.Groups[1].Value));
        Assert.Contains("src='wd.gif'", b.Html);
        Assert.Contains("../Images/arrow_d.gif", admin.Html);
    }

    [Fact]
    public void MenuCountsUnreadReadToDoAndBin()
    {
        Send("t-count1", false, null, "mu4");
        Send("t-count2", false, null, "mu4");
        Send("t-count3", false, null, "mu4");
        var b = Inbox("mu4");
        MailDb.Tick(b, ">t-count1<").Post("Button3");
        MailDb.Tick(b, ">t-count2<").Post("Button7");
        MailDb.Tick(b, ">t-count2<").Post("Button1");
        b.Get("myMailleft.aspx?a=3");
        Assert.Matches("未读 1 已读 1", b.Html);
        Assert.Matches("toDo.aspx\"[^<]*</a> 0", b.Html);
        Assert.Matches("dustbin.aspx\"[^<]*</a> 1", b.Html);
        Assert.Matches("accordionSelected\">\\s*<h4>回收站", b.Html);
        b.Get("msgManagement.aspx");
        Assert.Contains("name=\"homeLeft\" src=\"myMailleft.aspx\"", b.Html);
        Assert.Contains("name=\"homeRight\" src=\"receiveMail.aspx\"", b.Html);
    }
}
