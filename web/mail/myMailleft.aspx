<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_myMailleft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<html>
<head><title>邮件</title></head>
<body>
<form id="form1" runat="server">
<ajaxToolkit:Accordion ID="Accordion1" runat="server">
<ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
<h4>收件箱</h4>
<a href="receiveMail.aspx" target="homeRight">收件箱</a> 未读 <%= getRead() %> 已读 <%= getUnread() %>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
<h4>写邮件</h4>
<a href="writeMail.aspx" target="homeRight">写邮件</a>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane3" runat="server">
<h4>待办</h4>
<a href="toDo.aspx" target="homeRight">待办</a> <%= getToDo() %>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane4" runat="server">
<h4>回收站</h4>
<a href="dustbin.aspx" target="homeRight">回收站</a> <%= getBin() %>
</ajaxToolkit:AccordionPane>
</ajaxToolkit:Accordion>
</form>
</body>
</html>
