<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_sendGroup" %>
<html>
<head><title>发送组</title></head>
<body>
<form id="form1" runat="server">
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataSourceID="SqlDataSource1">
<Columns><asp:BoundField DataField="nameValue" HeaderText="发送组" /></Columns>
</asp:GridView>
</form>
</body>
</html>
