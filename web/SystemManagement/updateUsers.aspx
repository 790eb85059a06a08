<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_updateUsers" %>
<html>
<head><title>修改用户</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>登陆名</td><td><asp:TextBox ID="txtlogin" runat="server" ReadOnly="true" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="txtpassword" runat="server" TextMode="Password" /></td></tr>
<tr><td>姓名</td><td><asp:TextBox ID="txtuname" runat="server" /></td></tr>
<tr><td>工号</td><td><asp:TextBox ID="txtWorkNo" runat="server" /></td></tr>
<tr><td>角色</td><td><asp:DropDownList ID="dropdRole" runat="server" /></td></tr>
<tr><td>公司</td><td><asp:DropDownList ID="dropdCompany" runat="server" /></td></tr>
<tr><td>部门</td><td><asp:DropDownList ID="dropdsector" runat="server" /></td></tr>
<tr><td>职务</td><td><asp:DropDownList ID="dropdDuty" runat="server" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox ID="txtmail" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:TextBox ID="txtphone" runat="server" /></td></tr>
<tr><td>手机</td><td><asp:TextBox ID="txtmobile" runat="server" /></td></tr>
<tr><td>文件夹</td><td><asp:TextBox ID="txtFtppath" runat="server" ReadOnly="true" /></td></tr>
<tr><td>空间(M)</td><td><input id="txt_space" type="text" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="approverYes" runat="server" Text="审批人" /> <asp:CheckBox ID="chkPause" runat="server" Text="暂停" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1au" runat="server" Text="保存" OnClick="Button1au_Click" /> <asp:Button ID="Button2au" runat="server" Text="关闭" OnClick="Button2au_Click" /></td></tr>
</table>
<asp:Label ID="Label2" runat="server" ForeColor="Red" Visible="false" />
</form>
</body>
</html>
