using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static Db;

/// <summary>System management part 1: users, roles, rights, dictionaries, custom fields, file types.</summary>
[Collection("site")]
public class SysUsersTests
{
    const string Sys = "/SystemManagement/";

    static int UserId(string loginid) { return LDBcon.comClassRetInt("select uid from vtUser where loginid='" + loginid + "'", "uid"); }
    static int RoleId(string name) { return LDBcon.comClassRetInt("select roleid from vtRole where rolename='" + name + "'", "roleid"); }
    static int RootTree() { return LDBcon.comClassRetInt("select treeid from vttree where fathertreename='K0'", "treeid"); }

    // Name of the first control named ...$control that follows marker in the page.
    static string NameAfter(Browser b, string marker, string control)
    {
        int at = b.Html.IndexOf(marker);
        Assert.True(at >= 0, marker + " not on the page");
        return Regex.Match(b.Html.Substring(at), "name=\"((?:[^\"]*\\$)?" + control + ")\"").Groups[1].Value;
    }

    // The label control's span showing text, as a marker for the controls of its row.
    static string Span(Browser b, string control, string text)
    {
        var m = Regex.Match(b.Html, "<span id=\"[^\"]*" + control + "[^\"]*\">" + Regex.Escape(text) + "</span>");
        Assert.True(m.Success, control + " " + text + " not on the page");
        return m.Value;
    }

    // __doPostBack target of the first link after marker whose target ends with control.
    static string LinkAfter(Browser b, string marker, string control)
    {
        int at = marker == null ? 0 : b.Html.IndexOf(marker);
        Assert.True(at >= 0, marker + " not on the page");
        return Regex.Match(WebUtility.HtmlDecode(b.Html.Substring(at)), "__doPostBack\\('([^']*" + Regex.Escape(control) + ")'").Groups[1].Value;
    }

    [Fact]
    public void UsersAreListedAndExportedAndTrialForbidsDeleting()
    {
        var b = Browser.Login().Get(Sys + "UserManagement.aspx");
        int admin = UserId("admin");
        Assert.Contains("updateUsers.aspx?id=" + admin, b.Html);
        string del = NameAfter(b, "updateUsers.aspx?id=" + admin, "ImageButton5");
        string tag = Regex.Match(b.Html, "<input[^>]*name=\"" + Regex.Escape(del) + "\"[^>]*>").Value;
        Assert.Contains("aspNetDisabled", tag);
        Assert.Contains("试用版不允许删除用户", tag);
        b.ClickImage(NameAfter(b, "<form", "ImageButton3"));
        Assert.Contains("登陆名", b.Html);
        Assert.Contains("admin", b.Html);
    }

    [Fact]
    public void AddUserGivesTheLicenceRefusal()
    {
        int before = LDBcon.checkUserNum();
        var b = Browser.Login().Get(Sys + "addUser.aspx");
        Assert.Contains("系统用户数已经达到规定的数目，不能再创建新用户！", b.Html);
        Assert.Contains("window.close()", b.Html);
        Assert.Equal(before, LDBcon.checkUserNum());
    }

    [Fact]
    public void EditUserKeepsPasswordWhenLeftEmptyAndPausedUserCannotLogIn()
    {
        int uid = AddUser("sys1edit", "old", RoleId("db_owner"), "", approverYes: 0);
        var b = Browser.Login().Get(Sys + "updateUsers.aspx?id=" + uid);
        Assert.Contains("value=\"sys1edit\"", b.Html);
        b.Post("Button1au", "txtuname", "改后姓名", "txtphone", "5551234", "txtpassword", "new1");
        Assert.Contains("修改成功", b.Html);
        Assert.Equal("改后姓名", Str("select uname from vtUser where uid=" + uid, "uname"));
        Assert.Equal("5551234", Str("select phone from vtUser where uid=" + uid, "phone"));
        b.Get(Sys + "updateUsers.aspx?id=" + uid).Post("Button1au", "txtpassword", "");
        Assert.Equal("new1", DESHelper.DecryptDES(Str("select password from vtUser where uid=" + uid, "password"), LDBcon.crppwd));
        Assert.Contains("home.aspx", Browser.Login("sys1edit", "new1").Html);
        b.Get(Sys + "updateUsers.aspx?id=" + uid).Post("Button1au", "chkPause", "on");
        Assert.Contains("用户已停用", Browser.Login("sys1edit", "new1").Html);
        Assert.Contains("系统管理员角色不能修改", Regex.Match(b.Get(Sys + "updateUsers.aspx?id=" + UserId("admin")).Html, "<select[^>]*dropdRole[^>]*>").Value);
    }

    [Fact]
    public void RoleIsAddedEditedListedAndDeleted()
    {
        var b = Browser.Login().Get(Sys + "addRole.aspx");
        b.Post("btn_save", "txt_rolename", "sys1审核", "chk_sysMgt", "on");
        Assert.Contains("保存成功！", b.Html);
        int id = RoleId("sys1审核");
        Assert.Equal("True", Str("select sysMgt from vtRole where roleid=" + id, "sysMgt"));

        b.Get(Sys + "updateRole.aspx?id=" + id);
        Assert.Contains("value=\"sys1审核\"", b.Html);
        b.Post("btn_save", "txt_rolename", "sys1复核", "chk_sysMgt", null, "chk_ftpMgt", "on");
        Assert.Equal("sys1复核", Str("select rolename from vtRole where roleid=" + id, "rolename"));
        Assert.Equal("False", Str("select sysMgt from vtRole where roleid=" + id, "sysMgt"));
        Assert.Equal("True", Str("select ftpMgt from vtRole where roleid=" + id, "ftpMgt"));

        LDBcon.executeQry("insert into vtfile_power (roleid,treeid,reads) values (" + id + "," + RootTree() + ",1)");
        b.Get(Sys + "SettingRole.aspx");
        Assert.Contains("sys1复核", b.Html);
        b.PostBack(LinkAfter(b, Span(b, "lbl_roleid", id.ToString()), "lb_edit"));
        Assert.Contains("updateRole.aspx?id=" + id, b.Html);
        b.Get(Sys + "SettingRole.aspx").ClickImage("ImageButton3");
        Assert.Contains("角色名称", b.Html);
        Assert.Contains("sys1复核", b.Html);
        b.Get(Sys + "SettingRole.aspx");
        b.ClickImage(NameAfter(b, "addRoleQX.aspx?id=" + id, "LinkButton2"));
        Assert.False(LDBcon.checkexit("select roleid from vtRole where roleid=" + id));
        Assert.False(LDBcon.checkexit("select id from vtfile_power where roleid=" + id));
    }

    [Fact]
    public void SystemRoleAndRolesInUseAreNotDeleted()
    {
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('sys1在用','',0,0,0,0,0,0)");
        int used = RoleId("sys1在用");
        AddUser("sys1user", "pw", used, "", approverYes: 0);
        var b = Browser.Login().Get(Sys + "SettingRole.aspx");
        int owner = RoleId("db_owner");
        b.ClickImage(NameAfter(b, "addRoleQX.aspx?id=" + owner, "LinkButton2"));
        Assert.Contains("系统管理员角色不能删除!", b.Html);
        b.ClickImage(NameAfter(b, "addRoleQX.aspx?id=" + used, "LinkButton2"));
        Assert.Contains("该角色已经分配给系统用户，不能删除!", b.Html);
        Assert.True(LDBcon.checkexit("select roleid from vtRole where roleid=" + owner));
        Assert.True(LDBcon.checkexit("select roleid from vtRole where roleid=" + used));

        // a user whose role has no user-and-role right is refused the system pages
        var u = Browser.Login("sys1user", "pw");
        Assert.EndsWith("NoAuthority.aspx", u.Get(Sys + "UserManagement.aspx").Url.AbsolutePath);
        Assert.EndsWith("NoAuthority.aspx", u.Get(Sys + "addRoleQX.aspx?id=" + used).Url.AbsolutePath);
        Assert.EndsWith("NoAuthority.aspx", u.Get(Sys + "DataDictionary.aspx").Url.AbsolutePath);
        // nor edit another user on the edit page, which it can open
        int other = AddUser("sys1other", "pw", used, "", approverYes: 0);
        Assert.EndsWith("NoAuthority.aspx", u.Get(Sys + "updateUsers.aspx?id=" + other).Post("Button1au", "txtpassword", "x").Url.AbsolutePath);
        Assert.Equal("pw", DESHelper.DecryptDES(Str("select password from vtUser where uid=" + other, "password"), LDBcon.crppwd));
    }

    [Fact]
    public void OneRolesRightsAreSetPerCategory()
    {
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('sys1权限','',0,0,0,0,0,0)");
        int role = RoleId("sys1权限"), tree = RootTree();
        var b = Browser.Login().Get(Sys + "addRoleQX.aspx?id=" + role);
        Assert.Contains("sys1权限", b.Html);
        b.Post("Button1");
        Assert.Contains("请选择文件分类！", b.Html);
        b.PostBack("TreeView1", Regex.Match(WebUtility.HtmlDecode(b.Html), "__doPostBack\\('TreeView1','([^']*)'").Groups[1].Value);
        Assert.Contains("value=\"" + tree + "\"", b.Html);
        b.Post("Button1", "chk_reads", "on", "chk_verPrints", "on");
        Assert.Contains("操作成功！", b.Html);
        string row = "select * from vtfile_power where roleid=" + role + " and treeid=" + tree;
        Assert.Equal("True", Str(row, "reads"));
        Assert.Equal("True", Str(row, "verPrints"));
        Assert.Equal("False", Str(row, "adds"));
        b.Post("Button1", "chk_reads", null, "chk_adds", "on");
        Assert.Equal("False", Str(row, "reads"));
        Assert.Equal("True", Str(row, "adds"));
        Assert.Equal(1, LDBcon.comClassRetInt("select count(*) as n from vtfile_power where roleid=" + role + " and treeid=" + tree, "n"));
    }

    [Fact]
    public void AllRolesRightsAreSetOnOneCategory()
    {
        var b = Browser.Login().Get("/sysLeft.aspx").Get("SystemManagement/treeRight.aspx");
        int tree = RootTree();
        Assert.Contains("updatefmqx.aspx?id=" + tree, b.Html);
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('sys1类别','',0,0,0,0,0,0)");
        int role = RoleId("sys1类别");
        LDBcon.executeQry("insert into vtfile_power (roleid,treeid,reads,adds,verPrints,verdownload,editOffice) values (" + role + "," + tree + ",0,1,1,0,0)");
        string id = Str("select id from vtfile_power where roleid=" + role, "id");
        b.Get("updatefmqx.aspx?id=" + tree);
        Assert.Contains("sys1类别", b.Html);
        string n = NameAfter(b, Span(b, "Label2", id), "CheckBox1"), prefix = n.Substring(0, n.Length - "CheckBox1".Length);
        b.Post("Button5", prefix + "CheckBox1", "on", prefix + "CheckBox2", null, prefix + "CheckBox5", "on", prefix + "verPrints", null, prefix + "chk_editOffice", "on");
        Assert.Contains("成功更新数据！", b.Html);
        string row = "select * from vtfile_power where id=" + id;
        Assert.Equal("True", Str(row, "reads"));
        Assert.Equal("False", Str(row, "adds"));
        Assert.Equal("True", Str(row, "verdownload"));
        Assert.Equal("False", Str(row, "verPrints"));
        Assert.Equal("True", Str(row, "editOffice"));
    }

    [Fact]
    public void DictionaryAndItsValuesAreAddedAndDeleted()
    {
        var b = Browser.Login().Get(Sys + "addDicName.aspx");
        b.Post("Button1", "TextBox1", "");
        Assert.Contains("枚举名称不能为空！", b.Html);
        b.Post("Button1", "TextBox1", "sys1颜色", "TextBox3", "测试");
        Assert.Contains("添加成功", b.Html);
        b.Post("Button1", "TextBox1", "sys1颜色");
        Assert.Contains("枚举名称已经存在", b.Html);
        string dataid = Str("select dataid from dataDic where dataname='sys1颜色'", "dataid");

        b.Get(Sys + "addDicValue.aspx?datadid=" + dataid);
        Assert.Contains("sys1颜色", b.Html);
        b.Post("Button3", "TextBox6", "红", "txtssss", "2");
        Assert.Equal("2", Str("select orderid from dataDetails where dataname='sys1颜色' and nameValue='红'", "orderid"));

        b.Get(Sys + "DataDictionary.aspx");
        Assert.Contains("addDicValue.aspx?datadid=" + dataid, b.Html);
        b.ClickImage(NameAfter(b, "addDicValue.aspx?datadid=" + dataid, "ImageButton6"));
        Assert.False(LDBcon.checkexit("select dataid from dataDic where dataname='sys1颜色'"));
        Assert.False(LDBcon.checkexit("select id from dataDetails where dataname='sys1颜色'"));
    }

    [Fact]
    public void BuiltInDictionaryIsKeptAndRenamingADeptUpdatesUsers()
    {
        if (!LDBcon.checkexit("select dataid from dataDic where dataname='部门'"))
            LDBcon.executeQry("insert into dataDic (dataname,datadescription) values ('部门','')");
        string dataid = Str("select dataid from dataDic where dataname='部门'", "dataid");
        var b = Browser.Login().Get(Sys + "addDicValue.aspx?datadid=" + dataid);
        b.Post("Button3", "TextBox6", "sys1研发", "txtssss", "9");
        int uid = AddUser("sys1dept", "pw", RoleId("db_owner"), "sys1研发", approverYes: 0);

        string valueId = Str("select id from dataDetails where dataname='部门' and nameValue='sys1研发'", "id");
        int row = Regex.Matches(b.Html.Substring(0, b.Html.IndexOf(">" + valueId + "</span>")), "Label1").Count - 1;
        b.PostBack("GridView1", "Edit$" + row);
        Assert.Contains("value=\"sys1研发\"", b.Html);
        b.PostBack(LinkAfter(b, "txt_value", "ctl00"), "", "txt_value", "sys1研究");
        Assert.Equal("sys1研究", Str("select nameValue from dataDetails where id=" + valueId, "nameValue"));
        Assert.Equal("sys1研究", Str("select dept from vtUser where uid=" + uid, "dept"));

        b.Get(Sys + "DataDictionary.aspx");
        b.ClickImage(NameAfter(b, "addDicValue.aspx?datadid=" + dataid, "ImageButton6"));
        Assert.True(LDBcon.checkexit("select dataid from dataDic where dataname='部门'"));
        Assert.True(LDBcon.checkexit("select id from dataDetails where id=" + valueId));
    }

    [Fact]
    public void SendGroupsAreShown()
    {
        LDBcon.executeQry("insert into dataDetails (dataname,nameValue,orderid) values ('文件发送组别','sys1质量组',1)");
        var b = Browser.Login().Get(Sys + "sendGroup.aspx");
        Assert.Contains("sys1质量组", b.Html);
    }

    [Fact]
    public void CustomFieldsAreDefinedAndDeleted()
    {
        var b = Browser.Login().Get(Sys + "add_user_adds.aspx");
        b.Post("btn_save", "txt_name", "");
        Assert.Contains("字段名称不能为空！", b.Html);
        b.Post("btn_save", "txt_name", "sys1合同号", "dpd_zd", "nvarchar7");
        Assert.Contains("添加成功", b.Html);
        Assert.Equal("sys1合同号", Str("select show_name from user_adds where vtfile_name='nvarchar7'", "show_name"));
        b.Post("btn_save", "txt_name", "sys1别名", "dpd_zd", "nvarchar7");
        Assert.Contains("该字段已经被使用", b.Html);
        b.PostBack("dpd_yes", "", "dpd_yes", "1");
        b.Post("btn_save", "txt_name", "sys1日期", "dpd_zd", "date2");
        Assert.Equal("日期", Str("select ntype from user_adds where vtfile_name='date2'", "ntype"));
        Assert.Equal("True", Str("select drop_yes from user_adds where vtfile_name='date2'", "drop_yes"));

        string id = Str("select id from user_adds where vtfile_name='nvarchar7'", "id");
        // a user whose system-management right is taken while the list is open deletes nothing
        LDBcon.executeQry("insert into vtRole (rolename,roleType,sys,sysMgt,folderMgt,ftpMgt,userRoleMgt,othersMgt) values ('sys1字段','',0,1,0,0,0,0)");
        AddUser("sys1fields", "pw", RoleId("sys1字段"), "", approverYes: 0);
        var u = Browser.Login("sys1fields", "pw").Get(Sys + "userAdds.aspx");
        LDBcon.executeQry("update vtRole set sysMgt=0 where rolename='sys1字段'");
        u.ClickImage(NameAfter(u, Span(u, "Label4", id), "ImageButton6"));
        Assert.EndsWith("NoAuthority.aspx", u.Url.AbsolutePath);
        Assert.True(LDBcon.checkexit("select id from user_adds where id=" + id));

        b.Get(Sys + "userAdds.aspx");
        Assert.Contains("sys1合同号", b.Html);
        b.ClickImage(NameAfter(b, Span(b, "Label4", id), "ImageButton6"));
        Assert.False(LDBcon.checkexit("select id from user_adds where id=" + id));
    }

    [Fact]
    public void FileExtensionsAreMappedToOpenWays()
    {
        var b = Browser.Login().Get(Sys + "setFtype.aspx");
        b.Post("Button1", "Text1", "SYS1X", "DropDownList1", "1-Office控件打开");
        Assert.Equal("1-Office控件打开", Str("select openWay from ftype where ftype='sys1x'", "openWay"));
        b.Post("Button1", "Text1", "sys1x", "DropDownList1", "2-浏览控件打开");
        Assert.Equal(1, LDBcon.comClassRetInt("select count(*) as n from ftype where ftype='sys1x'", "n"));
        Assert.Equal("2-浏览控件打开", Str("select openWay from ftype where ftype='sys1x'", "openWay"));
        string id = Str("select id from ftype where ftype='sys1x'", "id");
        b.PostBack(LinkAfter(b, Span(b, "Label2", id), "LinkButton1"));
        Assert.False(LDBcon.checkexit("select id from ftype where ftype='sys1x'"));
    }

    [Fact]
    public void FileTypeIconsAreUploadedReplacedAndDeleted()
    {
        string file = Path.Combine(SiteFixture.RepoRoot, "web", "images", "filetype", "sys1t.gif");
        var b = Browser.Login().Get(Sys + "filePic.aspx");
        b.Upload("Button1", "File1", "sys1t.png", new byte[] { 1 });
        Assert.Contains("图片必须是gif格式！", b.Html);
        b.Upload("Button1", "File1", "sys1t.gif", new byte[] { 71, 73, 70, 1 });
        Assert.Contains("成功添加！", b.Html);
        b.Upload("Button1", "File1", "sys1t.gif", new byte[] { 71, 73, 70, 2 });
        Assert.Equal(new byte[] { 71, 73, 70, 2 }, File.ReadAllBytes(file));
        Assert.Contains("../images/filetype/sys1t.gif", b.Html);
        b.PostBack(LinkAfter(b, "filetype/sys1t.gif", "LinkButton1"));
        b.Post("Button2");
        Assert.Contains("成功删除：sys1t.gif", b.Html);
        Assert.False(File.Exists(file));
    }
}
