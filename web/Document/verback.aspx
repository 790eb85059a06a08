<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_verback" %>
<html>
<head><title>版本回退</title></head>
<body>
<form id="form1" runat="server">
历史版本：
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
    <Columns>
        <asp:BoundField DataField="fileno" HeaderText="文件编号" />
        <asp:BoundField DataField="fname" HeaderText="文件名称" />
        <asp:BoundField DataField="version" HeaderText="版本号" />
        <asp:BoundField DataField="ftype" HeaderText="类型" />
        <asp:BoundField DataField="cdate" HeaderText="编制日期" />
    </Columns>
</asp:GridView>
当前版本：
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView2" runat="server" DataSourceID="SqlDataSource2" AutoGenerateColumns="false">
    <Columns>
        <asp:BoundField DataField="fileno" HeaderText="文件编号" />
        <asp:BoundField DataField="fname" HeaderText="文件名称" />
        <asp:BoundField DataField="version" HeaderText="版本号" />
        <asp:BoundField DataField="ftype" HeaderText="类型" />
        <asp:BoundField DataField="cdate" HeaderText="编制日期" />
    </Columns>
</asp:GridView>
回退备忘：<asp:TextBox ID="txt_note" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="btn_save" runat="server" Text="回退到此版本" OnClick="btn_save_Click" /><br />
<asp:Label ID="lbl_state" runat="server" />
</form>
</body>
</html>
