<%@ Page Language="C#" Inherits="_default" %>
<%@ Register Src="ascx/menu.ascx" TagName="menu" TagPrefix="uc1" %>
<%@ Register Src="ascx/show.ascx" TagName="show" TagPrefix="uc1" %>
<html>
<head>
<title>首页</title></head>
<body>
<%=Skin.head()%>
<form id="form1" runat="server">
<div id="side" style="float:right;width:280px"><uc1:show ID="Show1" runat="server" /><uc1:menu ID="Menu1" runat="server" /></div>
<div id="main">
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated">
<ItemTemplate>
<div class="blog">
<h3><a href="info_<%#_blogid%>.htm"><%#_blogtitle%></a> <%#_newblog%></h3>
<p><%#_bloginfo%></p>
<p>分类：<a href="type_<%#_blogtypeid%>.htm"><%#_blogtypename%></a> 作者：<%#_bloguser%> 时间：<%#_blogtime%> 热度：<%#_bloghot%> 回复：<%#_blogreplysum%></p>
</div>
</ItemTemplate>
</asp:Repeater>
<p><%=_fenye%></p>
</div>
</form>
<%=Skin.foot()%>
</body>
</html>
