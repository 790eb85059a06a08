<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_filePic" %>
<html>
<head><title>文件图标</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<input id="File1" type="file" runat="server" />
<input id="Button1" type="submit" value="上传" runat="server" onserverclick="Button1_ServerClick" />
<asp:TextBox ID="txt_pname" runat="server" />
<asp:Button ID="Button2" runat="server" Text="删除" OnClick="Button2_Click" />
<asp:Label ID="lblstate" runat="server" ForeColor="Red" />
<asp:DataList ID="DataList1" runat="server">
<ItemTemplate>
<img src='<%# Eval("Value") %>' alt="" /> <asp:LinkButton ID="LinkButton1" runat="server" Text='<%# Eval("Key") %>' OnClick="LinkButton1_Click" />
</ItemTemplate>
</asp:DataList>
</form>
</body>
</html>
