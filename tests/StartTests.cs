using Xunit;

[Collection("site")]
public class StartTests
{
    [Fact]
    public void AdminLogsInAndReachesTheFrameset()
    {
        var b = Browser.Login("admin", "admin");
        Assert.Contains("home.aspx", b.Html);
        b.Get("/home.aspx");
        Assert.Contains("name=\"homeLeft\"", b.Html);
        Assert.Contains("name=\"homeRight\"", b.Html);
        b.Get("/topMenu.aspx");
        Assert.Contains("sysLeft.aspx", b.Html);
    }

    [Fact]
    public void WrongPasswordUnknownUserAndEmptyFieldAreRefused()
    {
        var b = Browser.Login("admin", "nope");
        Assert.Contains("密码错误", b.Html);
        Assert.Contains("relogin.aspx", b.Get("/home.aspx").Url.ToString());
        Assert.Contains("用户名不存在", Browser.Login("nobody", "x").Html);
        Assert.Contains("请输入用户名和密码", Browser.Login("admin", "").Html);
    }

    [Fact]
    public void PageWithoutSessionLandsOnRelogin()
    {
        var b = new Browser().Get("/sysLeft.aspx");
        Assert.EndsWith("/relogin.aspx", b.Url.AbsolutePath);
    }
}
