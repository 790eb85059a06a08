<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_SystemSettings" %>
<html>
<head runat="server"><title>系统设置</title></head>
<body>
<form id="form1" runat="server">
技术支持邮箱 <asp:TextBox ID="TxtMail" runat="server" /><br />
邮箱密码 <asp:TextBox ID="TxtPwd" runat="server" TextMode="Password" /><br />
SMTP <asp:TextBox ID="TxtSmtp" runat="server" /><br />
POP3 <asp:TextBox ID="TxtPop3" runat="server" /><br />
备份虚拟目录 <asp:TextBox ID="TxtBackUpRoot" runat="server" /><br />
文件保存方式 <asp:DropDownList ID="DropDownList1" runat="server">
  <asp:ListItem Value="database">数据库</asp:ListItem><asp:ListItem Value="folder">文件夹</asp:ListItem><asp:ListItem Value="ftp">ftp</asp:ListItem>
</asp:DropDownList><br />
附件保存方式 <asp:DropDownList ID="DropDownList2" runat="server">
  <asp:ListItem Value="database">数据库</asp:ListItem><asp:ListItem Value="folder">文件夹</asp:ListItem><asp:ListItem Value="ftp">ftp</asp:ListItem>
</asp:DropDownList><br />
默认文件状态 <asp:DropDownList ID="DropDownList3" runat="server">
  <asp:ListItem>临时文件</asp:ListItem><asp:ListItem Value="待审核文件">待审核文件</asp:ListItem><asp:ListItem Value="待批准文件">待批准文件</asp:ListItem><asp:ListItem Value="待发送文件">待发送文件</asp:ListItem>
</asp:DropDownList><br />
<asp:CheckBox ID="CheckBox1" runat="server" Text="批准后即为已发送" /><br />
<asp:CheckBox ID="chk_toCheck" runat="server" Text="审核后即归档" /><br />
<asp:CheckBox ID="chk_saveOldVer" runat="server" Text="保留旧版本" /><br />
<asp:CheckBox ID="CheckBox2" runat="server" Text="更新时升版" /><br />
<asp:CheckBox ID="CheckBox3" runat="server" Text="更新后重新审批" /><br />
<asp:CheckBox ID="CheckBox14" runat="server" Text="锁定审核人" /><br />
<asp:CheckBox ID="CheckBox5" runat="server" Text="锁定审批人" /><br />
<asp:CheckBox ID="CheckBox6" runat="server" Text="锁定更新审批人" /><br />
<asp:CheckBox ID="CheckBox7" runat="server" Text="锁定删除审批人" /><br />
<asp:CheckBox ID="CheckBox8" runat="server" Text="锁定借阅审批人" /><br />
<asp:CheckBox ID="chk_mgtTree" runat="server" Text="文件管理员管理目录" /><br />
<asp:CheckBox ID="CheckBox11" runat="server" Text="批量添加后删除本地文件" /><br />
<asp:CheckBox ID="chk_singleFile" runat="server" Text="单文件权限" /><br />
数据库服务器 <asp:TextBox ID="txt_ip" runat="server" /><br />
数据库用户 <asp:TextBox ID="txt_sa" runat="server" /><br />
数据库密码 <asp:TextBox ID="txt_sa_pwd" runat="server" TextMode="Password" /><br />
个人空间(M) <input type="text" id="txt_pspace" runat="server" /><br />
<asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
<asp:Label ID="lblState" runat="server" />
</form>
</body>
</html>
