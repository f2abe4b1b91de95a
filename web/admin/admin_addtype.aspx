<%@ Page Language="C#" Inherits="admin_admin_addtype" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>分类管理</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>分类管理</h2>
<table>
<tr><th>分类名称</th><th>排序</th><th>操作</th></tr>
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated" OnItemCommand="Repeater1_ItemCommand">
<ItemTemplate>
<tr><td><input id="typename1" type="text" runat="server" value='<%#Eval("typename")%>' /></td>
<td><input id="typeorder1" type="text" size="4" runat="server" value='<%#Eval("typeorder")%>' /></td>
<td><asp:Button ID="edit" runat="server" Text="修改" CommandName="editcmd" CommandArgument='<%#Eval("typeid")%>' />
<asp:Button ID="del" runat="server" Text="删除" CommandName="delcmd" CommandArgument='<%#Eval("typeid")%>' /></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
<h3>添加分类</h3>
<p>分类名称：<input id="typename" type="text" runat="server" />
<input id="Submit1" type="submit" value="添加" runat="server" onserverclick="Submit1_ServerClick" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
