<%@ Page Language="C#" Inherits="user_user_adminblog" %>
<%@ Register Src="User_menu.ascx" TagName="user_menu" TagPrefix="uc1" %>
<html>
<head><title>我的文章</title></head>
<body>
<%=Userskin.userhead()%>
<uc1:user_menu ID="User_menu1" runat="server" />
<form id="form1" runat="server">
<h2>我的文章</h2>
<table>
<tr><th>标题</th><th>分类</th><th>附件</th><th>回复</th><th>时间</th><th>状态</th><th>操作</th></tr>
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated" OnItemCommand="Repeater1_ItemCommand">
<ItemTemplate>
<tr><td><a href="../info_<%#_blogid%>.htm" target="_blank"><%#_blogtitle%></a></td><td><%#_blogtypename%></td>
<td><%#_bloguptype%><input id="blogupfile" type="hidden" runat="server" /></td><td><%#_blogreplysum%></td>
<td><%#_blogtime%></td><td><%#_blogor%></td>
<td><a href="user_editblog.aspx?blogid=<%#_blogid%>">修改</a>
<asp:LinkButton ID="del" runat="server" CommandName="delcmd" CommandArgument='<%#_blogid%>'>删除</asp:LinkButton></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
<p><%=_fenye%></p>
</form>
<%=Userskin.userfoot()%>
</body>
</html>
