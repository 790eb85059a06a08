<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_folderMgt" %>
<html>
<head><title>添加类别</title></head>
<body>
<form id="form1" runat="server">
类别名称 <asp:TextBox ID="txt_treeName" runat="server" />
<asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
<asp:Label ID="lblState" runat="server" ForeColor="Red" />
</form>
</body>
</html>
