<%@ Page Language="C#" %>
<%-- The document detail popup that the lists link to (commons.openDocpage); no code-behind exists for it. --%>
<% if (Session["loginid"] == null) Response.Redirect("../relogin.aspx"); %>
<html>
<head><title>文件详细信息</title></head>
<body>
<form id="form1" runat="server">
<asp:SqlDataSource ID="dsFile" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
 SelectCommand="select id, fileno, fname, treeid, treename, version, filestate, ftype, bytes, saveway, people, checker, approver, cdate, keywords, note from vtfile where id=@id">
<SelectParameters><asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<asp:FormView ID="FormView1" runat="server" DataSourceID="dsFile">
<ItemTemplate>
<table>
<tr><td>文件编号</td><td><%# Eval("fileno") %></td><td>文件名称</td><td><%# Eval("fname") %></td></tr>
<tr><td>类别</td><td><%# Eval("treename") %></td><td>版本</td><td><%# Eval("version") %></td></tr>
<tr><td>状态</td><td><%# Eval("filestate") %></td><td>类型</td><td><%# Eval("ftype") %></td></tr>
<tr><td>大小</td><td><%# Eval("bytes") %></td><td>保存方式</td><td><%# Eval("saveway") %></td></tr>
<tr><td>编制人</td><td><%# Eval("people") %></td><td>创建日期</td><td><%# Eval("cdate", "{0:yyyy-MM-dd}") %></td></tr>
<tr><td>审核人</td><td><%# Eval("checker") %></td><td>批准人</td><td><%# Eval("approver") %></td></tr>
<tr><td>关键词</td><td><%# Eval("keywords") %></td><td>备注</td><td><%# Eval("note") %></td></tr>
</table>
<a href='openDoc.aspx?from=vtfile&amp;id=<%# Eval("id") %>'>打开</a> |
<a href='changeDocP.aspx?id=<%# Eval("id") %>'>修改属性</a> |
<a href='../SystemManagement/FileRight.aspx?fileno=<%# Server.UrlEncode(Eval("fileno").ToString()) %>'>阅读权限</a> |
<a href='addFileAtt.aspx?fileno=<%# Server.UrlEncode(Eval("fileno").ToString()) %>'>附件</a> |
<a href='addBom.aspx?fileno=<%# Server.UrlEncode(Eval("fileno").ToString()) %>'>BOM</a> |
<a href='addRelated.aspx?fileno=<%# Server.UrlEncode(Eval("fileno").ToString()) %>'>关联文件</a> |
<a href='addToTree.aspx?fileno=<%# Server.UrlEncode(Eval("fileno").ToString()) %>'>映射类别</a> |
<a href='lotAdd.aspx?fileno=<%# Server.UrlEncode(Eval("fileno").ToString()) %>'>添加旧版本</a>
</ItemTemplate>
</asp:FormView>
<asp:SqlDataSource ID="dsVersions" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
 SelectCommand="select oldversion.id, oldversion.version, oldversion.fname from oldversion, vtfile where oldversion.fileno=vtfile.fileno and vtfile.id=@id order by oldversion.id">
<SelectParameters><asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<br />历史版本：
<asp:Repeater ID="Versions" runat="server" DataSourceID="dsVersions"><ItemTemplate>
<br /><%# Eval("version") %> <%# Eval("fname") %>
<a href='openDoc.aspx?from=oldversion&amp;id=<%# Eval("id") %>'>打开</a> |
<a href='checkMemo.aspx?id=<%# Eval("id") %>'>修改备忘</a> |
<a href='verback.aspx?vid=<%# Eval("id") %>'>回退到此版本</a>
</ItemTemplate></asp:Repeater>
<asp:SqlDataSource ID="dsAtts" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
 SelectCommand="select attfile.id, attfile.attfname, attfile.ftype from attfile, vtfile where attfile.fileno=vtfile.fileno and vtfile.id=@id order by attfile.id">
<SelectParameters><asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<br />附件：
<asp:Repeater ID="Atts" runat="server" DataSourceID="dsAtts"><ItemTemplate>
<br /><%# Eval("attfname") %>.<%# Eval("ftype") %>
<a href='openDoc.aspx?from=attfile&amp;id=<%# Eval("id") %>'>打开</a>
</ItemTemplate></asp:Repeater>
<asp:SqlDataSource ID="dsRelated" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
 SelectCommand="select r.id, related.rfileno, related.rfname from related, vtfile f, vtfile r where related.fileno=f.fileno and f.id=@id and r.fileno=related.rfileno order by related.id">
<SelectParameters><asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<br />相关文件：
<asp:Repeater ID="Related" runat="server" DataSourceID="dsRelated"><ItemTemplate>
<br /><%# Eval("rfileno") %> <%# Eval("rfname") %>
<a href='openDoc.aspx?from=vtfile&amp;id=<%# Eval("id") %>'>打开</a>
</ItemTemplate></asp:Repeater>
</form>
</body>
</html>
