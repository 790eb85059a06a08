<%@ Page Language="C#" AutoEventWireup="true" Inherits="notOpen_openByCtrl" %>
<html>
<head><title>浏览文件</title></head>
<body>
<a id="bom" href="<%: getBom() %>">切换到BOM</a>
<object id="viewer" width="100%" height="95%">
<param name="URL" value="<%: URL %>" />
<param name="misPrint" value="<%: misPrint %>" />
<param name="misSave" value="<%: misSave %>" />
</object>
</body>
</html>
