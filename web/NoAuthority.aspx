<%@ Page Language="C#" %>
<html>
<head><title>无权限</title></head>
<body>
<p>对不起，您没有权限访问此页面。</p>
</body>
</html>
