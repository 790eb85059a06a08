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
<object id="lotAddCtrl" classid="../bin/briledor.dll#briledor.UserControl1" width="680" height="240"></object>
<asp:Button ID="Button1" runat="server" Text="完成" OnClick="Button1_Click" />
</form>
<script type="text/javascript">
function v(id) { return document.getElementById(id).value; }
document.getElementById("lotAddCtrl").Cstc(v("Hidden1"), v("Hidden2"), v("Hidden3"), v("Hidden4"), v("Hidden5"), v("Hidden6"), v("Hidden7"));
</script>
</body>
</html>
