<%@ Page Language="C#" AutoEventWireup="true" Inherits="myApp_updateApp" %>
<html>
<head><title>申请</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<h4><asp:Label ID="lbl_title" runat="server" /></h4>
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chk_id" runat="server" ToolTip='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
    <asp:BoundField DataField="fname" HeaderText="文件名称" />
    <asp:BoundField DataField="version" HeaderText="版本" />
    <asp:TemplateField HeaderText="修改批准人"><ItemTemplate><%# GetUname(Eval("updateapprover")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="销毁批准人"><ItemTemplate><%# GetUname(Eval("delapprover")) %></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
申请理由 <asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" />
<asp:Button ID="Button1" runat="server" Text="提交申请" OnClick="Button1_Click" />
<asp:Label ID="Label1" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="select id,fileno,fname,version,updateapprover,delapprover from vtFile where fileState='已归档文件' and treeid=@treeid order by id desc">
  <SelectParameters><asp:Parameter Name="treeid" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
</form>
</body>
</html>
