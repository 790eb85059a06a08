<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_addRoleQX" %>
<html>
<head><title>角色权限</title></head>
<body>
<form id="form1" runat="server">
角色：<asp:Label ID="Label4" runat="server" /> 类别：<asp:Label ID="Label2" runat="server" />
<asp:TextBox ID="TextBox1" runat="server" ReadOnly="true" />
<asp:TreeView ID="TreeView1" runat="server" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
<asp:CheckBox ID="chk_allXX" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="chk_allXX_CheckedChanged" />
<asp:CheckBox ID="chk_reads" runat="server" Text="reads" />
<asp:CheckBox ID="chk_adds" runat="server" Text="adds" />
<asp:CheckBox ID="chk_download" runat="server" Text="download" />
<asp:CheckBox ID="chk_deletes" runat="server" Text="deletes" />
<asp:CheckBox ID="chk_lend" runat="server" Text="lend" />
<asp:CheckBox ID="chk_prints" runat="server" Text="prints" />
<asp:CheckBox ID="chk_editOffice" runat="server" Text="editOffice" />
<asp:CheckBox ID="chk_attriUpdates" runat="server" Text="attriUpdates" />
<asp:CheckBox ID="chk_attAdds" runat="server" Text="attAdds" />
<asp:CheckBox ID="chk_attReads" runat="server" Text="attReads" />
<asp:CheckBox ID="chk_attDownload" runat="server" Text="attDownload" />
<asp:CheckBox ID="chk_attPrints" runat="server" Text="attPrints" />
<asp:CheckBox ID="chk_attDels" runat="server" Text="attDels" />
<asp:CheckBox ID="chk_verDownload" runat="server" Text="verDownload" />
<asp:CheckBox ID="chk_verPrints" runat="server" Text="verPrints" />
<asp:CheckBox ID="chk_verAdds" runat="server" Text="verAdds" />
<asp:CheckBox ID="chk_verReads" runat="server" Text="verReads" />
<asp:CheckBox ID="chk_verDels" runat="server" Text="verDels" />
<asp:CheckBox ID="chk_relatedAdds" runat="server" Text="relatedAdds" />
<asp:CheckBox ID="chk_relatedDels" runat="server" Text="relatedDels" />
<asp:CheckBox ID="chk_mapAdds" runat="server" Text="mapAdds" />
<asp:CheckBox ID="chk_mapDels" runat="server" Text="mapDels" />
<asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
<asp:Label ID="Label3" runat="server" ForeColor="Red" />
</form>
</body>
</html>
