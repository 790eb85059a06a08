<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_sysCtrols" %>
<html>
<body>
<b>系统控件</b>
</body>
</html>
