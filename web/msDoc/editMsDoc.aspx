<%@ Page Language="C#" AutoEventWireup="true" Inherits="msDoc_editMsDoc" %>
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
<param name="fid" value="<%: fid %>" />
<param name="from" value="<%: tblName %>" />
<param name="uname" value="<%: uname %>" />
</object>
<form id="save" action="saveInfo.aspx" method="post" enctype="multipart/form-data">
<input type="hidden" name="fileUrl" value="<%: URL %>" />
<input type="file" name="uploadfile" />
</form>
</body>
</html>
