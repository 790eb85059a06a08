<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_lotAdd" %>
<html>
<head><title>批量添加文件</title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="Hidden1" runat="server" />
<input type="hidden" id="Hidden2" runat="server" />
<input type="hidden" id="Hidden3" runat="server" />
<input type="hidden" id="Hidden4" runat="server" />
<input type="hidden" id="Hidden5" runat="server" />
<input type="hidden" id="Hidden6" runat="server" />
<input type="hidden" id="Hidden7" runat="server" />
<asp:Button ID="Button1" runat="server" Text="完成" OnClick="Button1_Click" />
</form>
</body>
</html>
