<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_createpfile" %>
<html><head><title>上传个人文件</title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="log" runat="server" />
<input type="hidden" id="sqlcon" runat="server" />
<input type="hidden" id="pwd" runat="server" />
<input type="hidden" id="treeid" runat="server" />
<object id="lotAddCtrl" classid="../bin/briledor.dll#briledor.UserControl1" width="680" height="240"></object>
</form>
<script type="text/javascript">
function v(id) { return document.getElementById(id).value; }
document.getElementById("lotAddCtrl").Cstc(v("sqlcon"), v("log"), v("pwd"), v("treeid"), "notDel", "", "pfile");
</script>
</body></html>
