<%@ Page Language="C#" Inherits="admin_admin_yanblog" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>审核文章</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>审核文章</h2>
<table>
<tr><th>选择</th><th>标题</th><th>分类</th><th>作者</th><th>附件</th><th>时间</th><th>状态</th></tr>
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated">
<ItemTemplate>
<tr><td><input id="xuan" type="checkbox" runat="server" /><input id="blogid" type="hidden" runat="server" value='<%#_blogid%>' /></td>
<td><a href="../info_<%#_blogid%>.htm" target="_blank"><%#_blogtitle%></a></td><td><%#_blogtypename%></td><td><%#_bloguser%></td>
<td><%#_bloguptype%></td><td><%#_blogtime%></td><td><%#_blogor%></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
<p><%=_fenye%></p>
<p><input id="Submit1" type="submit" value="通过审核" runat="server" onserverclick="Submit1_ServerClick" />
<input id="Submit2" type="submit" value="删除" runat="server" onserverclick="Submit2_ServerClick" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
