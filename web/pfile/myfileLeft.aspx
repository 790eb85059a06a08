<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_myfileLeft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html>
<head id="Head1" runat="server"><title>个人文件</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<ajax:Accordion ID="Accordion1" runat="server">
  <ajax:AccordionPane ID="AccordionPane1" runat="server">
    <h4>我的文件</h4>
    <asp:TreeView ID="TreeView1" runat="server" ExpandDepth="1" />
  </ajax:AccordionPane>
  <ajax:AccordionPane ID="AccordionPane2" runat="server">
    <h4>共享文件</h4>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
      <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="DropDownList1_TextChanged">
        <asp:ListItem Value="" Text="" />
      </asp:DropDownList>
      <asp:GridView ID="grid_shared" runat="server" AutoGenerateColumns="false" ShowHeader="false">
        <Columns>
          <asp:HyperLinkField DataTextField="folderName" DataNavigateUrlFields="folderid" DataNavigateUrlFormatString="myshare.aspx?id={0}" Target="homeRight" />
        </Columns>
      </asp:GridView>
      <asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" EnableViewState="false" />
    </ContentTemplate></asp:UpdatePanel>
  </ajax:AccordionPane>
  <ajax:AccordionPane ID="AccordionPane3" runat="server">
    <h4>文件夹管理</h4>
    <asp:TreeView ID="treevFolder" runat="server" ExpandDepth="1" />
  </ajax:AccordionPane>
</ajax:Accordion>
</form>
</body>
</html>
