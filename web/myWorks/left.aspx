<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_left" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<html>
<head><title>我的工作</title></head>
<body>
<form id="form1" runat="server">
<ajaxToolkit:Accordion ID="Accordion1" runat="server">
<ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
<h4>文件发送</h4>
<a href="MeToSend.aspx" target="homeRight">待我发送</a> <%= getApp("meToSend") %><br />
发给我的文件：未读 <%= getApp("fileForMe1") %> 已读 <%= getApp("fileForMe2") %><br />
<asp:TreeView ID="treeV_sendFile" runat="server" />
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
<h4>审批</h4>
<a href="toCheck.aspx" target="homeRight">待我审核</a> <%= getApp("createChe") %><br />
<a href="toApprove.aspx" target="homeRight">待我批准</a> <%= getApp("createApp") %><br />
<a href="toApprovedUpdate.aspx" target="homeRight">修改申请</a> <%= getApp("updateApp") %><br />
<a href="toApproveDelete.aspx" target="homeRight">销毁申请</a> <%= getApp("delApp") %><br />
<a href="lentRecords.aspx" target="homeRight">借阅申请</a> <%= getApp("lendApp") %>
</ajaxToolkit:AccordionPane>
</ajaxToolkit:Accordion>
</form>
</body>
</html>
