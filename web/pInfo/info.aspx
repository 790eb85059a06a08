<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_info" %>
<html>
<head><title>个人资料</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>姓名</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
<tr><td>公司</td><td><asp:Label ID="Label2" runat="server" /></td></tr>
<tr><td>部门</td><td><asp:Label ID="Label3" runat="server" /></td></tr>
<tr><td>职务</td><td><asp:Label ID="Label4" runat="server" /></td></tr>
<tr><td>邮箱</td><td><asp:Label ID="Label5" runat="server" /></td></tr>
<tr><td>角色</td><td><asp:Label ID="Label8" runat="server" /></td></tr>
<tr><td>状态</td><td><asp:Label ID="Label9" runat="server" /></td></tr>
<tr><td>审批人</td><td><asp:Label ID="Label10" runat="server" /></td></tr>
<tr><td>电话</td><td><input type="text" id="txt_tel" runat="server" /> <asp:Button ID="btnTel" runat="server" Text="修改" OnClick="btnTel_Click" /> <asp:Label ID="lbl_tel" runat="server" /></td></tr>
<tr><td>提醒</td><td><asp:TextBox ID="TextBox1" runat="server" /> <asp:Button ID="Button1" runat="server" Text="修改" OnClick="Button1_Click" /> <asp:Label ID="lbl_msg" runat="server" /></td></tr>
<tr><td>个人空间根目录</td><td><asp:TextBox ID="lbl_pRoot" runat="server" /> <asp:Button ID="Button2" runat="server" Text="重命名" OnClick="Button2_Click" /> <asp:Label ID="lbl_pRootState" runat="server" Visible="false" /></td></tr>
<tr><td>新建根目录</td><td><asp:TextBox ID="lbl_ftpRoot" runat="server" /> <asp:Button ID="Button3" runat="server" Text="创建" OnClick="Button3_Click" /> <asp:Label ID="lbl_ftpRootState" runat="server" Visible="false" /></td></tr>
</table>
</form>
</body>
</html>
