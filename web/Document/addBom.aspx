<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_addBom" %>
<html>
<head id="Head1" runat="server"><title>添加BOM表文件</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
文件编号：<asp:Label ID="Label1" runat="server" /><br />
文件名称：<asp:Label ID="Label2" runat="server" /><br />
<input type="file" id="File1" runat="server" /><br />
<input type="radio" id="Radio1" name="saveWay" runat="server" />保存到数据库<br />
<asp:Button ID="Button1" runat="server" Text="添加" OnClick="BtnAtt_Click" />
<asp:Button ID="Button3" runat="server" Text="继续" OnClick="Button3_Click" />
<asp:Button ID="Button2" runat="server" Text="关闭" OnClick="Button2_Click" /><br />
<asp:Label ID="Label3" runat="server" Visible="false" />
</form>
</body>
</html>
