using System;
using Xunit;

[Collection("site")]
public class PInfoTests
{
    public PInfoTests()
    {
        Db.AddUser("pu1", "pu1", uname: "Info One", approverYes: 0);
        Db.AddUser("pu2", "pu2", uname: "Info Two", approverYes: 0);
        Db.AddUser("pu3", "pu3", uname: "Info Three", approverYes: 0);
        Db.AddUser("pu4", "pu4", uname: "Info Four", approverYes: 0);
    }

    [Fact]
    public void ProfileShowsAndChangesPhoneAndReminder()
    {
        var b = Browser.Login("pu1", "pu1").Get("/pInfo/pleft.aspx");
        Assert.Contains("href=\"changePwd.aspx\" target=\"homeRight\"", b.Html);
        b.Get("info.aspx");
        Assert.Contains("Info One", b.Html);
        Assert.Contains("正常", b.Html);
        b.Post("btnTel", "txt_tel", "555-0101");
        Assert.Contains("修改成功！", b.Html);
        Assert.Equal("555-0101", MailDb.Scalar("select phone from vtUser where loginId='pu1'"));
        b.Post("Button1", "TextBox1", "7");
        Assert.Equal(7.0, MailDb.Scalar("select remindM from vtUser where loginId='pu1'"));
        b.Get("pinfo.aspx");
        Assert.Contains("name=\"homeRight\" src=\"info.aspx\"", b.Html);
    }

    [Fact]
    public void CreatesThenRenamesThePersonalSpaceRoot()
    {
        var b = Browser.Login("pu2", "pu2").Get("/pInfo/info.aspx");
        b.Post("Button3", "lbl_ftpRoot", "pu2 root");
        Assert.Contains("创建成功", b.Html);
        Assert.Equal("../users/pu2", MailDb.Scalar("select fPath from pFolder where ownerloginid='pu2' and tops=1 and foldername='pu2 root'"));
        b.Get("info.aspx");
        Assert.Contains("value=\"pu2 root\"", b.Html);
        Assert.Matches("<input[^>]*name=\"Button3\"[^>]*disabled", b.Html);
        b.Post("Button2", "lbl_pRoot", "pu2 renamed");
        Assert.Contains("修改成功！", b.Html);
        Assert.Equal(1, MailDb.Scalar("select count(*) from pFolder where ownerloginid='pu2' and tops=1 and foldername='pu2 renamed'"));
    }

    [Fact]
    public void ChangesPasswordAndTheNewOneLogsIn()
    {
        var b = Browser.Login("pu3", "pu3").Get("/pInfo/changePwd.aspx");
        b.Post("Button1", "TextBox1", "pu3", "TextBox2", "new-pu3", "TextBox3", "new-pu3");
        Assert.Contains("修改成功!", b.Html);
        Assert.Contains("home.aspx", Browser.Login("pu3", "new-pu3").Html);
        Assert.Contains("密码错误", Browser.Login("pu3", "pu3").Html);
    }

    [Fact]
    public void WrongOldPasswordSameOrMismatchedNewOneAreRefused()
    {
        string stored = MailDb.Scalar("select passWord from vtUser where loginId='pu1'").ToString();
        var b = Browser.Login("pu1", "pu1").Get("/pInfo/changePwd.aspx");
        b.Post("Button1", "TextBox1", "nope", "TextBox2", "x1", "TextBox3", "x1");
        Assert.Contains("老密码错误!", b.Html);
        b.Post("Button1", "TextBox1", "pu1", "TextBox2", "pu1", "TextBox3", "pu1");
        Assert.Contains("新密码和老密码相同!", b.Html);
        b.Post("Button1", "TextBox1", "pu1", "TextBox2", "x1", "TextBox3", "x2");
        Assert.Contains("新密码不符", b.Html);
        Assert.Equal(stored, MailDb.Scalar("select passWord from vtUser where loginId='pu1'"));
    }

    [Fact]
    public void SetsPasswordRecoveryQuestionAndAnswer()
    {
        var expired = new Browser().Get("/pInfo/findPwd.aspx");
        Assert.Contains("您的会话已经过期！", expired.Html);
        Assert.Contains("您的会话已经过期！", expired.Post("Button1", "TextBox1", "q", "TextBox2", "a").Html);
        var b = Browser.Login("pu4", "pu4").Get("/pInfo/findPwd.aspx");
        Assert.Contains("提示：您的邮箱还没有设置！", b.Html);
        b.Post("Button1", "TextBox1", "first pet", "TextBox2", "rex");
        Assert.Contains("修改成功！", b.Html);
        b.Post("Button1", "TextBox1", "first car", "TextBox2", "");
        Assert.Equal("first pet", MailDb.Scalar("select password_question from vtUser where loginId='pu4'"));
        Assert.Equal("rex", MailDb.Scalar("select password_answer from vtUser where loginId='pu4'"));
        Assert.Contains("value=\"rex\"", b.Get("findPwd.aspx").Html);
    }

    [Fact]
    public void SavesMailboxSettings()
    {
        var b = Browser.Login("pu2", "pu2").Get("/pInfo/mailBox.aspx");
        b.Post("Button2", "TextBox1", "");
        Assert.Contains("邮箱不能为空", b.Html);
        b.Post("Button2", "TextBox1", "pu2@localhost", "TextBox2", "pu2", "TextBox3", "secret", "TextBox4", "127.0.0.1:2525", "TextBox5", "127.0.0.1");
        Assert.Contains("邮箱信息添加成功", b.Html);
        b.Post("Button2", "TextBox1", "pu2@example.org");
        Assert.Contains("邮箱信息修改成功", b.Html);
        Assert.Equal(1, MailDb.Scalar("select count(*) from emailAddr where loginid='pu2'"));
        Assert.Equal("127.0.0.1:2525", MailDb.Scalar("select smtp from emailAddr where loginid='pu2' and email='pu2@example.org'"));
        Assert.Equal("pu2@example.org", MailDb.Scalar("select email from vtUser where loginId='pu2'"));
        Assert.Contains("value=\"pu2@example.org\"", b.Get("mailBox.aspx").Html);
    }
}
