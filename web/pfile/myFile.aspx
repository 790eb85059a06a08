<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_myFile" %>
<html><head><title>个人文件</title></head>
<body><form id="form1" runat="server">个人文件: 请在左边选择文件夹。</form></body></html>
