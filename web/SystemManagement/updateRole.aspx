<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_addRole" %>
<html>
<head><title>角色</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>角色名称</td><td><asp:TextBox ID="txt_rolename" runat="server" /></td></tr>
<tr><td>角色类型</td><td><asp:DropDownList ID="dpd_roleType" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="chk_sys" runat="server" Text="系统管理权" />
<asp:CheckBox ID="chk_sysMgt" runat="server" Text="系统设置管理权" />
<asp:CheckBox ID="chk_folderMgt" runat="server" Text="文件类别管理权" />
<asp:CheckBox ID="chk_ftpMgt" runat="server" Text="ftp管理权" />
<asp:CheckBox ID="chk_userRoleMgt" runat="server" Text="用户权限管理权" />
<asp:CheckBox ID="chk_othersMgt" runat="server" Text="其它管理权" /></td></tr>
<tr><td></td><td><asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" /></td></tr>
</table>
<asp:Label ID="lblState" runat="server" ForeColor="Red" />
</form>
</body>
</html>
