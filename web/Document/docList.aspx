<%@ Page Language="C#" AutoEventWireup="true" Inherits="docList" %>
<html>
<head><title>文件列表</title>
<script type="text/javascript">
function openw(u, w, h) { window.open(u, '', 'width=' + w + ',height=' + h + ',resizable=yes,scrollbars=yes'); return false; }
function addfile(t) { return openw('CreateFile.aspx?treeid=' + t, 806, 541); }
function lotsadd(t) { return openw('lotAdd.aspx?treeid=' + t, 806, 541); }
function addtree(t) { return openw('../SystemManagement/folderMgt.aspx?id=' + t, 600, 400); }
function zy(t) { return openw('../SystemManagement/fileTransfer.aspx?treeid=' + t, 600, 400); }
function df(id) { return openw('openDoc.aspx?from=vtfile&id=' + id, 806, 541); }
</script>
</head>
<body>
<form id="form1" runat="server">
<div><asp:Label ID="Label7" runat="server" /> <asp:Label ID="lbl_treeid" runat="server" style="display:none" />
<asp:ImageButton ID="img_addfile" runat="server" AlternateText="添加文件" />
<asp:ImageButton ID="img_lotsadd" runat="server" AlternateText="批量添加" />
<asp:ImageButton ID="img_addtree" runat="server" AlternateText="添加类别" />
<asp:ImageButton ID="img_filemove" runat="server" AlternateText="文件转移" />
<asp:ImageButton ID="imgBtn_toexcel" runat="server" AlternateText="导出Excel" OnClick="imgBtn_toexcel_Click" />
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="查询" ImageUrl="../Images/arrow_d.gif" ToolTip="展开查询面板" OnClick="ImageButton1_Click" />
<input id="output_name" runat="server" type="hidden" /><input id="output_sql" runat="server" type="hidden" /></div>
<asp:Panel ID="Panel1" runat="server">
<asp:DropDownList ID="dpdKeywords" runat="server">
<asp:ListItem Value="fname">文件名称</asp:ListItem><asp:ListItem Value="fileno">文件编号</asp:ListItem><asp:ListItem Value="keywords">关键词</asp:ListItem>
<asp:ListItem Value="version">版本</asp:ListItem><asp:ListItem Value="treename">类别</asp:ListItem><asp:ListItem Value="ftype">文件类型</asp:ListItem>
<asp:ListItem Value="filestate">文件状态</asp:ListItem><asp:ListItem Value="saveway">保存方式</asp:ListItem><asp:ListItem Value="note">备注</asp:ListItem>
<asp:ListItem Value="people">编制人</asp:ListItem><asp:ListItem Value="loginid">创建人</asp:ListItem><asp:ListItem Value="checker">审核人</asp:ListItem>
<asp:ListItem Value="approver">批准人</asp:ListItem><asp:ListItem Value="sender">发送人</asp:ListItem><asp:ListItem Value="lendapprover">借阅批准人</asp:ListItem>
<asp:ListItem Value="updateapprover">修改批准人</asp:ListItem><asp:ListItem Value="delapprover">销毁批准人</asp:ListItem>
<asp:ListItem Value="vername">旧版本文件名</asp:ListItem><asp:ListItem Value="attname">附件名称</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="txtKeyword" runat="server" />
<asp:RadioButton ID="Radio1" runat="server" GroupName="how" Text="模糊" Checked="true" /><asp:RadioButton ID="Radio2" runat="server" GroupName="how" Text="精确" />
<asp:CheckBox ID="Checkbox1" runat="server" Text="时间范围" /> <input id="txtD1" runat="server" type="text" /> - <input id="txtD2" runat="server" type="text" />
<asp:Button ID="btnSubmit" runat="server" Text="查询" OnClick="btnSubmit_Click" /> <asp:Label ID="lbl_state" runat="server" />
</asp:Panel>
<asp:DataList ID="DataList1" runat="server" OnItemDataBound="DataList1_ItemDataBound" OnDeleteCommand="DataList1_DeleteCommand">
<ItemTemplate>
<img src='<%# getIcon(Eval("fileno")) %>' alt="" />
<a href="#" onclick="<%# commons.openDocpage(Eval("id")) %>"><%# Eval("fname") %></a>
<%# Eval("fileno") %> <%# Eval("version") %> <%# getUname(Eval("people")) %> <%# Eval("filestate") %> <%# Eval("cdate", "{0:yyyy-MM-dd}") %>
<span style='color:<%# getColor(Eval("treeid")) %>'><%# getTreeName(Eval("treeid")) %></span>
<asp:Label ID="lbl_id" runat="server" Text='<%# Eval("id") %>' /><asp:ImageButton ID="ImageButton5" runat="server" CommandName="Delete" AlternateText="删除" Visible="false" OnClientClick="return confirm('确定删除？');" />
<asp:ImageButton ID="img_download" runat="server" AlternateText="下载" Visible="false" />
</ItemTemplate>
</asp:DataList>
<div>共<asp:Label ID="Label9" runat="server" />份 <asp:Label ID="Label1" runat="server" Text="第" /><asp:Label ID="lblCurrent" runat="server" Text="1" /><asp:Label ID="Label3" runat="server" Text="页" />
<asp:Label ID="Label4" runat="server" Text="共" /><asp:Label ID="lblTotal" runat="server" /><asp:Label ID="Label6" runat="server" Text="页" />
<asp:LinkButton ID="linkbPrev" runat="server" Text="上一页" OnClick="linkbPrev_Click" /> <asp:LinkButton ID="linkbNext" runat="server" Text="下一页" OnClick="linkbNext_Click" />
<asp:Label ID="lbl_to" runat="server" Text="转到" /><asp:DropDownList ID="dpd_Page" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpd_Page_SelectedIndexChanged" /><asp:Label ID="lbl_tail" runat="server" Text="页" /></div>
</form>
</body>
</html>
