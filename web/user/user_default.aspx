<%@ Page Language="C#" Inherits="user_user_default" %>
<%@ Register Src="User_menu.ascx" TagName="user_menu" TagPrefix="uc1" %>
<html>
<head><title>会员中心</title></head>
<body>
<%=Userskin.userhead()%>
<uc1:user_menu ID="User_menu1" runat="server" />
<form id="form1" runat="server">
<h2>会员首页</h2>
<p>你发表的文章：<%=_myblogsum%> 篇</p>
<p>你的文章的回复：<%=_myreplysum%> 条</p>
</form>
<%=Userskin.userfoot()%>
</body>
</html>
