<%@ Page Language="C#" AutoEventWireup="true" Inherits="notOpen_noBom" %>
<html>
<head><title>BOM</title></head>
<body>该文件没有BOM。</body>
</html>
