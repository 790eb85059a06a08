<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_sysInitial" %>
<html>
<head runat="server"><title>系统初始化</title></head>
<body>
<form id="form1" runat="server">
<asp:CheckBox ID="Checkbox2" runat="server" Text="文件" /><br />
<asp:CheckBox ID="Checkbox3" runat="server" Text="文件树" /><br />
<asp:CheckBox ID="Checkbox4" runat="server" Text="文件树权限" /><br />
<asp:CheckBox ID="Checkbox5" runat="server" Text="角色" /><br />
<asp:CheckBox ID="Checkbox6" runat="server" Text="用户" /><br />
<asp:CheckBox ID="Checkbox8" runat="server" Text="文件活动记录" /><br />
<asp:CheckBox ID="Checkbox10" runat="server" Text="文件申请" /><br />
<asp:CheckBox ID="Checkbox11" runat="server" Text="个人文件夹" /><br />
<asp:CheckBox ID="Checkbox12" runat="server" Text="个人文件" /><br />
<asp:CheckBox ID="Checkbox13" runat="server" Text="外部邮件地址" /><br />
<asp:CheckBox ID="Checkbox14" runat="server" Text="邮件" /><br />
<asp:CheckBox ID="Checkbox15" runat="server" Text="邮件附件" /><br />
<asp:CheckBox ID="Checkbox16" runat="server" Text="Ftp用户" /><br />
<asp:CheckBox ID="Checkbox18" runat="server" Text="旧版本文件" /><br />
<asp:CheckBox ID="Checkbox19" runat="server" Text="相关文件" /><br />
<asp:CheckBox ID="Checkbox20" runat="server" Text="文件传阅" /><br />
<asp:CheckBox ID="Checkbox21" runat="server" Text="短信" /><br />
<asp:CheckBox ID="Checkbox22" runat="server" Text="短信附件" /><br />
<asp:CheckBox ID="Checkbox23" runat="server" Text="内部通知" /><br />
<asp:CheckBox ID="Checkbox24" runat="server" Text="文件发送" /><br />
<asp:CheckBox ID="Checkbox25" runat="server" Text="系统日志" /><br />
<asp:CheckBox ID="Checkbox26" runat="server" Text="接收文件" /><br />
<asp:CheckBox ID="Checkbox27" runat="server" Text="待批准文件" /><br />
<asp:CheckBox ID="Checkbox28" runat="server" Text="文件夹权限" /><br />
<asp:CheckBox ID="Checkbox29" runat="server" Text="多文件" /><br />
<asp:CheckBox ID="Checkbox31" runat="server" Text="BOM" /><br />
<asp:CheckBox ID="Checkbox32" runat="server" Text="查看无权文件" /><br />
<asp:CheckBox ID="Checkbox33" runat="server" Text="操作人收文" /><br />
<asp:CheckBox ID="Checkbox30" runat="server" Text="公司名称" /> <asp:TextBox ID="sys_treeName" runat="server" /><br />
<asp:Button ID="Button1" runat="server" Text="初始化" OnClick="Button1_Click" />
<asp:Label ID="lbl1" runat="server" />
</form>
</body>
</html>
