<%@ Page Language="C#" AutoEventWireup="true" Inherits="msDoc_openMsDoc" %>
<html>
<head><title><%: filename %></title></head>
<body>
<object id="office" width="100%" height="95%">
<param name="URL" value="<%: URL %>" />
<param name="filename" value="<%: filename %>" />
<param name="misPrint" value="<%: misPrint %>" />
<param name="misSave" value="<%: misSave %>" />
<param name="misNoCopy" value="<%: misNoCopy %>" />
<param name="misReadOnly" value="<%: misReadOnly %>" />
</object>
</body>
</html>
