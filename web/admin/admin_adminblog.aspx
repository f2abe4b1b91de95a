<%@ Page Language="C#" Inherits="admin_admin_adminblog" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>文章管理</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>文章管理</h2>
<table>
<tr><th>标题</th><th>分类</th><th>作者</th><th>附件</th><th>点击</th><th>回复</th><th>时间</th><th>状态</th><th>操作</th></tr>
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated" OnItemCommand="Repeater1_ItemCommand">
<ItemTemplate>
<tr><td><a href="../info_<%#_blogid%>.htm" target="_blank"><%#_blogtitle%></a></td>
<td><%#_blogtypename%></td><td><%#_bloguser%></td><td><%#_bloguptype%></td>
<td><%#_bloghot%></td><td><%#_blogreplysum%></td><td><%#_blogtime%></td><td><%#_blogor%></td>
<td><a href="admin_editblog.aspx?blogid=<%#_blogid%>">修改</a>
<input id="blogupfile" type="hidden" runat="server" />
<asp:LinkButton ID="del" runat="server" CommandName="delcmd" CommandArgument='<%#_blogid%>'>删除</asp:LinkButton></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
<p><%=_fenye%></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
