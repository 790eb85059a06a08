<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_myMailleft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<html>
<head><title>邮件</title></head>
<body>
<form id="form1" runat="server">
<ajaxToolkit:Accordion ID="Accordion1" runat="server">
<Panes>
<ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
<Header>收件箱</Header>
<Content><a href="receiveMail.aspx" target="homeRight">收件箱</a> 未读 <%= getRead() %> 已读 <%= getUnread() %></Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
<Header>写邮件</Header>
<Content><a href="writeMail.aspx" target="homeRight">写邮件</a></Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane3" runat="server">
<Header>待办</Header>
<Content><a href="toDo.aspx" target="homeRight">待办</a> <%= getToDo() %></Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane4" runat="server">
<Header>回收站</Header>
<Content><a href="dustbin.aspx" target="homeRight">回收站</a> <%= getBin() %></Content>
</ajaxToolkit:AccordionPane>
</Panes>
</ajaxToolkit:Accordion>
</form>
</body>
</html>
