<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_updatePfolder" %>
<html><head><title>修改文件夹</title></head><body><form id="form1" runat="server"></form></body></html>
