<%@ Page Language="C#" AutoEventWireup="true" Inherits="myApp_appleft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<html>
<head><title>我的申请</title></head>
<body>
<form id="form1" runat="server">
<ajaxToolkit:Accordion ID="Accordion1" runat="server">
<ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
<h4>我的申请</h4>
<a href="lentFiles.aspx" target="homeRight">借阅申请</a> 待批 <%= getApp("lendFile1") %> 同意 <%= getApp("lendFile2") %> 不同意 <%= getApp("lendFile3") %><br />
<a href="toUpdate.aspx" target="homeRight">修改申请</a> 待批 <%= getApp("updateFile1") %> 同意 <%= getApp("updateFile2") %> 不同意 <%= getApp("updateFile3") %> 完成 <%= getApp("updateFile4") %><br />
<a href="toDelete.aspx" target="homeRight">销毁申请</a> 待批 <%= getApp("delFile1") %> 同意 <%= getApp("delFile2") %> 不同意 <%= getApp("delFile3") %> 完成 <%= getApp("delFile4") %><br />
<a href="notApproved.aspx" target="homeRight">退回的文件</a> <%= getApp("unEAnewFile") %>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
<h4>借阅申请</h4>
<asp:TreeView ID="TreeView1" runat="server" />
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane3" runat="server">
<h4>修改申请</h4>
<asp:TreeView ID="TreeView2" runat="server" />
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="AccordionPane4" runat="server">
<h4>销毁申请</h4>
<asp:TreeView ID="TreeView3" runat="server" />
</ajaxToolkit:AccordionPane>
</ajaxToolkit:Accordion>
</form>
</body>
</html>
