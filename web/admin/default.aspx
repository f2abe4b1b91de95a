<%@ Page Language="C#" Inherits="admin_default" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>后台管理</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<h2>欢迎进入后台管理</h2>
<p>请从上面的菜单选择要管理的项目。</p>
<%=Adminskin.adminfoot()%>
</body>
</html>
