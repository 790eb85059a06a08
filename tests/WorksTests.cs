using System;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// <summary>My works pages: waiting counts, review, approval, comment history, modification,
/// destruction and borrow approvals, sending documents.</summary>
[Collection("site")]
public class WorksTests
{
    /// <summary>A category of these tests under the root with every right of db_owner, added on folderMgt.aspx,
    /// so their documents stay off the root category's list.</summary>
    static int Tree
    {
        get
        {
            if (!LDBcon.checkexit("select treeid from vttree where treeName='我的工作测试'"))
                return DocsTests.NewCategory(Browser.Login(), "我的工作测试", "works" + Guid.NewGuid().ToString("N").Substring(0, 6));
            return LDBcon.comClassRetInt("select treeid from vttree where treeName='我的工作测试'", "treeid");
        }
    }

    static string FileState(string fileno) { return Str("select filestate from vtfile where fileno='" + fileno + "'", "filestate"); }
    static string Task(string fileno, string leader) { return Str("select state from toapproveFile where fileno='" + fileno + "' and leaderid='" + leader + "' order by id desc", "state"); }
    static Browser As(string loginid) { return Browser.Login(loginid, "pw"); }
    const string ReloadMenu = "window.parent['homeLeft'].location='left.aspx?a=1'";

    /// <summary>Submits a document through Document/CreateFile.aspx as admin: checkers chosen in order
    /// (serial, '>') or side by side (';'), one approver, then more form fields.</summary>
    static void Submit(string fileno, string state, string[] checkers, bool serial, string approver, params string[] fields)
    {
        var b = Browser.Login();
        b.Get("/Document/CreateFile.aspx?treeid=" + Tree);
        b.PostBack("chk_fileno", "", "chk_fileno", "on");
        if (checkers.Length > 0)
        {
            b.Post("btn_checker");
            string radio = serial ? "radiob1" : "radiob2";
            b.PostBack(radio, "", "order", radio);
            foreach (string u in checkers)
            {
                string box = DocsTests.CheckBoxFor(b, "chk_selectUser", u);
                b.PostBack(box, "", box, "on");
            }
            b.Post("btn_set");
        }
        if (approver != null) DocsTests.ChooseUser(b, "btn_approver", approver);
        var all = new System.Collections.Generic.List<string> { "TextBox9", fileno, "saveway", "database", "dpdfilestate", state };
        all.AddRange(fields);
        b.Upload("Button3", "FileUpload1", fileno + ".txt", Encoding.UTF8.GetBytes("content of " + fileno), all.ToArray());
        Assert.Contains("文件成功创建", b.Html);
    }

    /// <summary>Ticks the check box (id) in the grid row that shows text.</summary>
    static Browser Tick(Browser b, string id, string text)
    {
        foreach (Match tr in Regex.Matches(b.Html, "<tr.*?</tr>", RegexOptions.Singleline))
        {
            var m = Regex.Match(tr.Value, "name=\"([^\"]*" + id + ")\"");
            if (tr.Value.Contains(text) && m.Success)
                return b.PostBack(m.Groups[1].Value, "", m.Groups[1].Value, "on");
        }
        throw new Exception("no " + id + " in a row with " + text);
    }

    /// <summary>Picks a user in the approver chooser (btn_select, then the grid's select link).</summary>
    static Browser PickUser(Browser b, string loginid)
    {
        b.Post("btn_select");
        foreach (Match tr in Regex.Matches(b.Html, "<tr.*?</tr>", RegexOptions.Singleline))
        {
            var m = Regex.Match(tr.Value, "__doPostBack\\((?:'|&#39;)([^'&]*)(?:'|&#39;),(?:'|&#39;)(Select\\$\\d+)");
            if (tr.Value.Contains(">" + loginid + "<") && m.Success)
                return b.PostBack(m.Groups[1].Value, m.Groups[2].Value);
        }
        throw new Exception("no select link for " + loginid);
    }

    /// <summary>On toCheck/toApprove: ticks the document, opens the panel and posts the decision.</summary>
    static Browser Decide(Browser b, string page, string fileno, string radio, string words)
    {
        b.Get("/myWorks/" + page);
        Tick(b, "CheckBox3", fileno);
        b.Post("Button1");
        return b.Post("Button2", "result", radio, "TextBox3", words);
    }

    [Fact]
    public void SerialReviewPassedOnThenApprovedWaitsForSending()
    {
        foreach (string u in new[] { "wka", "wkb", "wkd", "wkc" }) AddUser(u);
        Submit("WK-S1", "待审核文件", new[] { "wka", "wkb" }, true, "wkc", "dpdsend", "admin");
        Assert.Equal("wka>wkb", Str("select checker from vtfile where fileno='WK-S1'", "checker"));

        var a = As("wka");
        Assert.Contains("myWorks/left.aspx", a.Get("/topMenu.aspx").Html);
        Assert.Contains("src=\"left.aspx\"", a.Get("/myWorks/myWorks.aspx").Html);
        Assert.Matches("toCheck.aspx\" target=\"homeRight\">待我审核</a> 1<", a.Get("/myWorks/left.aspx").Html);
        a.Get("/myWorks/toCheck.aspx");
        Assert.Contains("WK-S1", a.Html);
        Tick(a, "CheckBox3", "WK-S1");
        a.Post("Button1");
        PickUser(a, "wkd");
        a.Post("Button2", "result", "RadioButton3", "TextBox3", "请代审");
        Assert.Contains("份文件审核转他人", a.Html);
        Assert.Equal("审核转他人", Task("WK-S1", "wka"));
        Assert.Equal("待审", Task("WK-S1", "wkd"));

        // wkd agrees in wka's place: the chain goes on to wkb, found through the handed-on row
        Decide(As("wkd"), "toCheck.aspx", "WK-S1", "RadioButton1", "同意");
        Assert.Equal("待审", Task("WK-S1", "wkb"));
        Assert.Equal("待审核文件", FileState("WK-S1"));
        var last = Decide(As("wkb"), "toCheck.aspx", "WK-S1", "RadioButton1", "可以");
        Assert.Contains("1份文件审核成功", last.Html);
        Assert.Contains(ReloadMenu, last.Html);
        Assert.Equal("待批准文件", FileState("WK-S1"));
        Assert.Equal("待批", Task("WK-S1", "wkc"));

        var c = As("wkc");
        Assert.Matches("待我批准</a> 1<", c.Get("/myWorks/left.aspx").Html);
        Decide(c, "toApprove.aspx", "WK-S1", "RadioButton1", "批准发送");
        Assert.Contains("1份文件批准成功", c.Html);
        Assert.Contains(ReloadMenu, c.Html);
        Assert.Equal("待发送文件", FileState("WK-S1"));
        Assert.Equal("批准同意", Task("WK-S1", "wkc"));
        Assert.Equal("文件批准通知", Str("select topic from msg where receiverid='admin' and contents like '%WK-S1%批准通过，请尽快发送%'", "topic"));
    }

    [Fact]
    public void CommentHistoryListsEachDecision()
    {
        foreach (string u in new[] { "wke", "wkf" }) AddUser(u);
        Submit("WK-H1", "待审核文件", new[] { "wke" }, true, "wkf", "dpdsend", "admin");
        Decide(As("wke"), "toCheck.aspx", "WK-H1", "RadioButton1", "审核意见甲");
        Decide(As("wkf"), "toApprove.aspx", "WK-H1", "RadioButton2", "批准意见乙");
        Assert.Equal("审批未通过", FileState("WK-H1"));
        string id = Str("select id from vtfile where fileno='WK-H1'", "id");
        var b = Browser.Login().Get("/myWorks/checkLeaderWords.aspx?fileno=" + id + "&type=1");
        Assert.Contains("WK-H1", b.Html);
        Assert.Contains("审核同意", b.Html);
        Assert.Contains("审核意见甲", b.Html);
        Assert.Contains("wke名", b.Html);
        b.Get("/myWorks/checkLeaderWords.aspx?fileno=" + id + "&type=2");
        Assert.Contains("批准退回", b.Html);
        Assert.Contains("批准意见乙", b.Html);
        Assert.Contains("暂无数据", b.Get("/myWorks/checkLeaderWords.aspx?fileno=x&type=1").Html);
    }

    [Fact]
    public void CommentsWithBracesOrMarkupAreSentAndShownAsTyped()
    {
        foreach (string u in new[] { "wkba", "wkbb" }) AddUser(u);
        Submit("WK-B1", "待审核文件", new[] { "wkba" }, true, "wkbb", "dpdsend", "admin");
        Assert.Contains("1份文件审核成功", Decide(As("wkba"), "toCheck.aspx", "WK-B1", "RadioButton1", "数量{1}<5").Html);
        Assert.Contains("1份文件批准成功", Decide(As("wkbb"), "toApprove.aspx", "WK-B1", "RadioButton1", "见{附件}").Html);
        Assert.True(LDBcon.checkexit("select id from msg where receiverid='admin' and contents like '%WK-B1%见{附件}%'"));
        string id = Str("select id from vtfile where fileno='WK-B1'", "id");
        Assert.Contains("数量{1}&lt;5", Browser.Login().Get("/myWorks/checkLeaderWords.aspx?fileno=" + id + "&type=1").Html);
    }

    [Fact]
    public void ParallelReviewRejectedByOneStopsTheOthers()
    {
        foreach (string u in new[] { "wkg", "wkh", "wki" }) AddUser(u);
        Submit("WK-P1", "待审核文件", new[] { "wkg", "wkh" }, false, "wki", "dpdsend", "admin");
        Assert.Equal("待审", Task("WK-P1", "wkh"));
        Decide(As("wkg"), "toCheck.aspx", "WK-P1", "RadioButton2", "退回");
        Assert.Equal("审批未通过", FileState("WK-P1"));
        Assert.Equal("审核退回", Task("WK-P1", "wkg"));
        Assert.Equal("中止", Task("WK-P1", "wkh"));
        Assert.DoesNotContain("WK-P1", As("wkh").Get("/myWorks/toCheck.aspx").Html);
    }

    [Fact]
    public void ParallelReviewEndsWithTheLastAgreement()
    {
        foreach (string u in new[] { "wkj", "wkk", "wkl" }) AddUser(u);
        Submit("WK-P2", "待审核文件", new[] { "wkj", "wkk" }, false, "wkl", "dpdsend", "admin");
        Decide(As("wkj"), "toCheck.aspx", "WK-P2", "RadioButton1", "");
        Assert.Equal("待审核文件", FileState("WK-P2"));
        Decide(As("wkk"), "toCheck.aspx", "WK-P2", "RadioButton1", "");
        Assert.Equal("待批准文件", FileState("WK-P2"));
        Assert.Equal("待批", Task("WK-P2", "wkl"));
    }

    [Fact]
    public void NothingChosenOrNobodyToPassOnIsRefused()
    {
        AddUser("wkm");
        Submit("WK-E1", "待审核文件", new[] { "wkm" }, true, "wkm", "dpdsend", "admin");
        var b = As("wkm").Get("/myWorks/toCheck.aspx");
        Assert.Contains("请选择要审核的文件", b.Post("Button1").Html);
        Tick(b, "CheckBox3", "WK-E1");
        b.Post("Button1");
        b.Post("Button2", "result", "RadioButton3");
        Assert.Contains("请选择审核人", b.Html);
        Assert.Equal("待审", Task("WK-E1", "wkm"));
    }

    /// <summary>A modification or destruction request as the application pages store it (fileapp).</summary>
    static void AddFileApp(string fileno, string lender, string approver, string kind)
    {
        Exec("insert into fileApp (fileno, fname, lenderid, approverid, state, lenderState, lendReason, cdate) values (@fileno,@fname,@lenderid,@approverid,'待批',@kind,@reason,@cdate)",
            "@fileno", fileno, "@fname", fileno, "@lenderid", lender, "@approverid", approver, "@kind", kind, "@reason", "原因" + fileno, "@cdate", DateTime.Now);
    }

    [Fact]
    public void ModificationRequestApprovedOrRefused()
    {
        foreach (string u in new[] { "wkn", "wko" }) AddUser(u);
        var admin = Browser.Login();
        DocsTests.AddDocument(admin, "WK-U1", treeid: Tree);
        DocsTests.AddDocument(admin, "WK-U2", treeid: Tree);
        AddFileApp("WK-U1", "wkn", "wko", "修改");
        AddFileApp("WK-U2", "wkn", "wko", "修改");
        var b = As("wko");
        Assert.Matches("修改申请</a> 2<", b.Get("/myWorks/left.aspx").Html);
        b.Get("/myWorks/toApprovedUpdate.aspx");
        Assert.Contains("原因WK-U1", b.Html);
        Assert.Contains("请选择要审批的文件", b.Post("Button1").Html);
        Tick(b, "CheckBox2", "WK-U1");
        b.Post("Button1");
        b.Post("Button2", "TextBox3", "准予修改");
        Assert.Contains("1份文件批准成功", b.Html);
        Assert.Contains(ReloadMenu, b.Html);
        Assert.Equal("同意", Str("select state from fileapp where fileno='WK-U1'", "state"));
        Assert.Equal("待修改文件", FileState("WK-U1"));
        Assert.Contains("准予修改", Str("select contents from msg where receiverid='wkn' and topic='文件修改申请批准通知'", "contents"));

        Tick(b, "CheckBox2", "WK-U2");
        b.Post("Button1");
        b.Post("Button2", "result", "RadioButton2");
        Assert.Equal("不同意", Str("select state from fileapp where fileno='WK-U2'", "state"));
        Assert.Equal("临时文件", FileState("WK-U2"));
    }

    [Fact]
    public void DestructionRequestPassedOnThenApproved()
    {
        foreach (string u in new[] { "wkp", "wkq", "wkr" }) AddUser(u);
        DocsTests.AddDocument(Browser.Login(), "WK-D1", treeid: Tree);
        AddFileApp("WK-D1", "wkp", "wkq", "销毁");
        var q = As("wkq").Get("/myWorks/toApproveDelete.aspx");
        Tick(q, "CheckBox2", "WK-D1");
        q.Post("Button1");
        q.Post("Button2", "result", "RadioButton3");
        Assert.Contains("请选择批准人", q.Html);
        PickUser(q, "wkr");
        q.Post("Button2", "result", "RadioButton3", "TextBox3", "请你批");
        Assert.Contains("成功转给他人批准", q.Html);
        Assert.Equal("转他人", Str("select state from fileapp where fileno='WK-D1' and approverid='wkq'", "state"));
        Assert.Equal("wkp", Str("select lenderid from fileapp where fileno='WK-D1' and approverid='wkr' and from_bit=1", "lenderid"));

        var r = As("wkr").Get("/myWorks/toApproveDelete.aspx");
        Tick(r, "CheckBox1", "文件编号");
        r.Post("Button1");
        Assert.Contains(ReloadMenu, r.Post("Button2").Html);
        Assert.Equal("同意", Str("select state from fileapp where fileno='WK-D1' and approverid='wkr'", "state"));
        Assert.Equal("待销毁文件", FileState("WK-D1"));
        Assert.Equal("文件销毁申请批准通知", Str("select topic from msg where receiverid='wkp'", "topic"));
    }

    [Fact]
    public void MeToSendReachesUsersTickedOneByOne()
    {
        foreach (string u in new[] { "wkx", "wky" }) AddUser(u);
        Submit("WK-T2", "待发送文件", new string[0], true, null, "dpdsend", "admin");
        var b = Browser.Login().Get("/myWorks/MeToSend.aspx");
        Tick(b, "CheckBox2", "WK-T2");
        b.Post("Button5");
        b.Post("Button3");
        foreach (string u in new[] { "wkx", "wky" })
        {
            Tick(b, "chk_sysUser", u + "名");
            b.Post("Button11");
        }
        b.Post("Button1");
        Assert.Contains("1份文件发送成功", b.Html);
        Assert.Contains("window.parent['homeLeft'].location='left.aspx?a=0'", b.Html);
        foreach (string u in new[] { "wkx", "wky" })
            Assert.Contains("未读 1 ", As(u).Get("/myWorks/left.aspx").Html);
    }

    [Fact]
    public void BorrowRequestApprovedWithExpiry()
    {
        foreach (string u in new[] { "wks", "wkt" }) AddUser(u);
        DocsTests.AddDocument(Browser.Login(), "WK-L1", treeid: Tree);
        Exec("insert into lentfile (fileno, fname, lenderId, approverId, state, lendReason, cdate, prints, downloads) values (@fileno,@fname,@lender,@approver,'待批',@reason,@cdate,1,0)",
            "@fileno", "WK-L1", "@fname", "WK-L1", "@lender", "wks", "@approver", "wkt", "@reason", "借阅", "@cdate", DateTime.Now);
        var b = As("wkt");
        Assert.Matches("借阅申请</a> 1\\s", b.Get("/myWorks/left.aspx").Html);
        b.Get("/myWorks/lentRecords.aspx");
        Assert.Matches("<td>有</td><td>无</td>", b.Html);
        Tick(b, "CheckBox2", "WK-L1");
        b.Post("Button1");
        b.Post("Button2", "Checkbox1", "on");
        Assert.Contains("请选择到期时间", b.Html);
        b.Post("Button2", "Checkbox1", "on", "txtD1", "2001-01-01");
        Assert.Contains("到期时间选择有误", b.Html);
        Assert.Equal("待批", Str("select state from lentfile where fileno='WK-L1'", "state"));
        b.Post("Button2", "Checkbox1", "on", "txtD1", "2031-05-06", "dropd_h", "17", "TextBox3", "准借");
        Assert.Contains("1份文件，批准成功", b.Html);
        Assert.Contains(ReloadMenu, b.Html);
        Assert.Equal("同意", Str("select state from lentfile where fileno='WK-L1'", "state"));
        Assert.StartsWith("2031-05-06 17:00", Convert.ToDateTime(Str("select edate from lentfile where fileno='WK-L1'", "edate")).ToString("yyyy-MM-dd HH:mm"));
        Assert.Equal("文件借阅审批通知", Str("select topic from msg where receiverid='wks'", "topic"));
    }

    [Fact]
    public void ApprovedDocumentSentToUsersAndGroupThenDistributedFromItsFolder()
    {
        foreach (string u in new[] { "wku", "wkv", "wkw" }) AddUser(u);
        var b = Browser.Login().Get("/SystemManagement/addDicValue.aspx?datadid=" + Str("select dataid from dataDic where dataname='文件发送组别'", "dataid"));
        b.Post("Button3", "TextBox6", "WK组");
        // members are added to the group and removed on sendGroup.aspx
        b.Get("/SystemManagement/sendGroup.aspx");
        b.PostBack("GridView1", Regex.Match(b.Html, "WK组</td><td><a [^>]*(Select\\$\\d+)").Groups[1].Value);
        b.Post("Button1", "DropDownList1", "wkv");
        b.Post("Button1", "DropDownList1", "wkw");
        Assert.Contains("wkw名</td>", b.Html);
        b.PostBack("GridView2", Regex.Match(b.Html, "wkw名</td>.*?(Delete\\$\\d+)", RegexOptions.Singleline).Groups[1].Value);
        Assert.DoesNotContain("wkw名</td>", b.Html);
        Assert.Contains("wkv名</td>", b.Html);
        Submit("WK-T1", "待发送文件", new string[0], true, null, "dpdsend", "admin");
        b.Get("/myWorks/MeToSend.aspx");
        Assert.Contains("WK-T1", b.Html);
        Assert.Contains("请选择要发送的文件", b.Post("Button5").Html);
        Tick(b, "CheckBox2", "WK-T1");
        b.Post("Button5");
        b.Post("Button3", "Checkbox1", "on", "txtD1", "2031-01-02", "chk_prints", "on");
        Assert.Contains("请选取接收人", b.Post("Button1").Html);
        b.PostBack("drop_receiver_group", "", "chk_group", "on", "drop_receiver_group", "WK组");
        Tick(b, "chk_sysUser", "wku名");
        b.Post("Button11");
        Assert.Contains("wkv名", b.Html);
        b.Post("Button1");
        Assert.Contains("1份文件发送成功", b.Html);
        Assert.Equal("已归档文件", FileState("WK-T1"));
        Assert.Equal("2", Str("select count(*) as n from sentFile where fileno='WK-T1' and prints=1 and downloads=0 and eDate>'2031-01-01'", "n"));
        Assert.Equal("文件发送通知", Str("select topic from msg where receiverid='wkv'", "topic"));
        Assert.Contains("未读 1 ", As("wku").Get("/myWorks/left.aspx").Html);

        // the archived document can be sent again from its folder by the folder's administrator
        b.Get("/myWorks/left.aspx");
        Assert.Contains("sendFile.aspx?id=" + Tree, b.Html);
        b.Get("/myWorks/sendFile.aspx?id=" + Tree);
        Tick(b, "CheckBox2", "WK-T1");
        b.Post("Button5");
        b.Post("Button3");
        Tick(b, "chk_sysUser", "wkw名");
        b.Post("Button11");
        b.Post("Button1");
        Assert.Contains("文件发送成功", b.Html);
        Assert.Equal("wkw", Str("select receiver from sentFile where fileno='WK-T1' and eDate is null", "receiver"));
        Assert.Contains("您没有权限发送该类别文件", As("wkw").Get("/myWorks/sendFile.aspx?id=" + Tree).Html);
    }
}
