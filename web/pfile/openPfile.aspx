<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_openPfile" %>
<html><head><title>打开文件</title></head><body><form id="form1" runat="server"></form></body></html>
