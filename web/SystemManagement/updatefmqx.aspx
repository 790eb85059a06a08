<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_updatefmqx" %>
<html>
<head><title>类别权限</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Label ID="lbl_state" runat="server" />
类别：<asp:Label ID="Label3" runat="server" />(<asp:Label ID="Label9" runat="server" />)
<asp:SqlDataSource ID="SqlDataSource4" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
<asp:GridView ID="GridView4" runat="server" AutoGenerateColumns="false" DataSourceID="SqlDataSource4">
<Columns>
<asp:TemplateField HeaderText="编号"><ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="角色"><ItemTemplate><%# Getjs(Eval("roleid")) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="treeid" HeaderText="类别" />
<asp:BoundField DataField="roleid" HeaderText="角色编号" />
<asp:TemplateField HeaderText="reads"><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" Checked='<%# Eval("reads").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="adds"><ItemTemplate><asp:CheckBox ID="CheckBox2" runat="server" Checked='<%# Eval("adds").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="download"><ItemTemplate><asp:CheckBox ID="CheckBox3" runat="server" Checked='<%# Eval("download").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="deletes"><ItemTemplate><asp:CheckBox ID="CheckBox7" runat="server" Checked='<%# Eval("deletes").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="lends"><ItemTemplate><asp:CheckBox ID="CheckBox8" runat="server" Checked='<%# Eval("lends").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="prints"><ItemTemplate><asp:CheckBox ID="CheckBox9" runat="server" Checked='<%# Eval("prints").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="attris"><ItemTemplate><asp:CheckBox ID="CheckBox10" runat="server" Checked='<%# Eval("attris").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="attAdds"><ItemTemplate><asp:CheckBox ID="attAdds" runat="server" Checked='<%# Eval("attAdds").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="attReads"><ItemTemplate><asp:CheckBox ID="attReads" runat="server" Checked='<%# Eval("attReads").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="attdownload"><ItemTemplate><asp:CheckBox ID="attDownload" runat="server" Checked='<%# Eval("attdownload").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="attPrints"><ItemTemplate><asp:CheckBox ID="attPrints" runat="server" Checked='<%# Eval("attPrints").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="attDels"><ItemTemplate><asp:CheckBox ID="attDels" runat="server" Checked='<%# Eval("attDels").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="verAdds"><ItemTemplate><asp:CheckBox ID="verAdds" runat="server" Checked='<%# Eval("verAdds").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="verReads"><ItemTemplate><asp:CheckBox ID="verReads" runat="server" Checked='<%# Eval("verReads").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="verdownload"><ItemTemplate><asp:CheckBox ID="CheckBox5" runat="server" Checked='<%# Eval("verdownload").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="verPrints"><ItemTemplate><asp:CheckBox ID="verPrints" runat="server" Checked='<%# Eval("verPrints").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="verDels"><ItemTemplate><asp:CheckBox ID="verDels" runat="server" Checked='<%# Eval("verDels").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="relatedAdds"><ItemTemplate><asp:CheckBox ID="relatedAdds" runat="server" Checked='<%# Eval("relatedAdds").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="relatedDels"><ItemTemplate><asp:CheckBox ID="relatedDels" runat="server" Checked='<%# Eval("relatedDels").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="mapAdds"><ItemTemplate><asp:CheckBox ID="mapAdds" runat="server" Checked='<%# Eval("mapAdds").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="mapDels"><ItemTemplate><asp:CheckBox ID="mapDels" runat="server" Checked='<%# Eval("mapDels").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="editOffice"><ItemTemplate><asp:CheckBox ID="chk_editOffice" runat="server" Checked='<%# Eval("editOffice").Equals(true) %>' /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:Button ID="Button5" runat="server" Text="保存" OnClick="Button5_Click" />
<asp:Label ID="Label4" runat="server" ForeColor="Red" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body>
</html>
