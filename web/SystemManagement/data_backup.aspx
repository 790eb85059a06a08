<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_data_backup" %>
<html>
<head runat="server"><title>数据备份</title></head>
<body>
<form id="form1" runat="server">
备份保存根目录 <asp:TextBox ID="txt_goalPath" runat="server" /><br />
备份周期 <asp:DropDownList ID="dropd_period" runat="server">
  <asp:ListItem Value="每天">每天</asp:ListItem><asp:ListItem Value="每周">每周</asp:ListItem><asp:ListItem Value="每月">每月</asp:ListItem>
</asp:DropDownList><br />
保留天数 <asp:DropDownList ID="dropd_days" runat="server">
  <asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem>
</asp:DropDownList><br />
<asp:RadioButton ID="Radio1" runat="server" GroupName="auto" Text="自动备份" />
<asp:RadioButton ID="Radio2" runat="server" GroupName="auto" Text="手工备份" /><br />
<asp:Button ID="btn_save" runat="server" Text="保存设置" OnClick="btn_save_Click" />
<asp:Button ID="btn_backup" runat="server" Text="立即备份" OnClick="btn_backup_Click" />
<asp:Label ID="lbl_state" runat="server" />
</form>
</body>
</html>
