<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_addUser" %>
<html>
<head><title>新建用户</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<table>
<tr><td>登陆名</td><td><asp:TextBox ID="txt_loginid" runat="server" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="txt_password" runat="server" TextMode="Password" /></td></tr>
<tr><td>姓名</td><td><asp:TextBox ID="txt_uname" runat="server" /></td></tr>
<tr><td>工号</td><td><asp:TextBox ID="txt_WorkNo" runat="server" /></td></tr>
<tr><td>角色</td><td><asp:DropDownList ID="pdp_role" runat="server" /></td></tr>
<tr><td>公司</td><td><asp:DropDownList ID="pdp_company" runat="server" /></td></tr>
<tr><td>部门</td><td><asp:DropDownList ID="dpd_sector" runat="server" /></td></tr>
<tr><td>职务</td><td><asp:DropDownList ID="dpd_position" runat="server" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox ID="txt_mailbox" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:TextBox ID="txt_phone" runat="server" /></td></tr>
<tr><td>手机</td><td><asp:TextBox ID="txt_mobile" runat="server" /></td></tr>
<tr><td>文件夹</td><td><asp:TextBox ID="txt_fpath" runat="server" ReadOnly="true" /></td></tr>
<tr><td>空间(M)</td><td><input id="txt_space" type="text" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="chk_approverYes" runat="server" Text="审批人" /> <asp:CheckBox ID="chk_pause" runat="server" Text="暂停" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1au" runat="server" Text="保存" OnClick="Button1au_Click" /> <asp:Button ID="Button2au" runat="server" Text="取消" OnClick="Button2au_Click" /></td></tr>
</table>
<asp:Label ID="Label2" runat="server" ForeColor="Red" Visible="false" />
</form>
</body>
</html>
