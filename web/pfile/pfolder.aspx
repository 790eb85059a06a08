<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_pfolder" %>
<html><head><title>文件夹管理</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
当前文件夹: <asp:Label ID="Label1" runat="server" /><asp:Label ID="Label2" runat="server" Visible="false" />
<asp:ImageButton ID="imgAddPfolder" runat="server" AlternateText="新建文件夹" OnClick="imgAddPfolder_Click" />
<asp:ImageButton ID="img_refresh" runat="server" AlternateText="刷新" OnClick="img_refresh_Click" />
<div id="mydiv1" runat="server" visible="false">
  文件夹名称: <input type="text" name="treename" /> <input type="text" name="treename" /> <input type="text" name="treename" />
  <asp:Button ID="btncjwj" runat="server" Text="创建" OnClick="Button1_Click" />
  <asp:Button ID="btn_reset" runat="server" Text="重置" OnClick="btn_reset_Click" />
  <asp:Button ID="Button2" runat="server" Text="关闭" OnClick="Button2_Click" />
  <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="取消" OnClick="ImageButton1_Click" />
</div>
<asp:Label ID="lbl_state" runat="server" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField HeaderText="文件夹">
      <ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("folderid") %>' Visible="false" /><%# Eval("folderName") %></ItemTemplate>
    </asp:TemplateField>
    <asp:TemplateField HeaderText="上级文件夹"><ItemTemplate><%# GetFolderName(Eval("fatherFolderId")) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="cdate" HeaderText="创建日期" />
    <asp:TemplateField>
      <ItemTemplate>
        <a href='shared.aspx?id=<%# Eval("folderid") %>'>共享</a>
        <a href='createpfile.aspx?id=<%# Eval("folderid") %>' target="_blank">上传</a>
        <asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" Visible="false" CommandName='<%# Eval("folderid") %>' OnClick="ImageButton2_Click" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:GridView ID="GridView2" runat="server" DataSourceID="SqlDataSource2" AutoGenerateColumns="false" OnDataBound="GridView2_DataBound">
  <Columns>
    <asp:TemplateField HeaderText="子文件夹">
      <ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("folderid") %>' Visible="false" /><a href='pfolder.aspx?id=<%# Eval("folderid") %>'><%# Eval("folderName") %></a></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="cdate" HeaderText="创建日期" />
    <asp:TemplateField>
      <ItemTemplate>
        <a href='shared.aspx?id=<%# Eval("folderid") %>'>共享</a>
        <a href='createpfile.aspx?id=<%# Eval("folderid") %>' target="_blank">上传</a>
        <asp:ImageButton ID="ImageButton3" runat="server" AlternateText="删除" Visible="false" CommandName='<%# Eval("folderid") %>' OnClick="ImageButton2_Click" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="System.Data.SqlClient" />
</form>
</body></html>
