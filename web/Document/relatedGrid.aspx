<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_relatedGrid" %>
<html>
<head><title>相关文件</title></head>
<body>
<form id="form1" runat="server">
类别：<%= getTreeName() %><br />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="15"
    OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
    <Columns>
        <asp:BoundField DataField="文件编号" HeaderText="文件编号" />
        <asp:BoundField DataField="文件名称" HeaderText="文件名称" />
        <asp:BoundField DataField="版本号" HeaderText="版本号" />
        <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# getUname(Eval("编制人")) %></ItemTemplate></asp:TemplateField>
        <asp:BoundField DataField="编制日期" HeaderText="编制日期" />
        <asp:TemplateField HeaderText="选择">
            <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" ValidationGroup='<%# Eval("文件编号") %>' OnCheckedChanged="CheckBox1_CheckedChanged" /></ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
<asp:Button ID="Button1" runat="server" Text="添加为相关文件" OnClick="Button1_Click" />
<asp:Label ID="lblState" runat="server" Visible="false" />
</form>
</body>
</html>
