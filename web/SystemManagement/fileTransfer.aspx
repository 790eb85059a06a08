<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_fileTransfer" %>
<html>
<head runat="server"><title>文档转移</title></head>
<body>
<form id="form1" runat="server">
当前类别：<asp:Label ID="lbl_treename" runat="server" />
<asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server"><SelectParameters><asp:Parameter Name="treeid" /></SelectParameters></asp:SqlDataSource>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView1_PageIndexChanging">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chk_id" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
    <asp:BoundField DataField="fname" HeaderText="文件名称" />
    <asp:BoundField DataField="version" HeaderText="版本" />
    <asp:BoundField DataField="filestate" HeaderText="状态" />
    <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# GetUname(Eval("people")) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="cdate" HeaderText="日期" />
  </Columns>
</asp:GridView>
转移至类别：
<asp:TreeView ID="TreeView1" runat="server" />
<asp:Button ID="Button2" runat="server" Text="转移" OnClick="Button2_Click" />
<asp:Label ID="lbl_state" runat="server" />
</form>
</body>
</html>
