<%@ Page Language="C#" Inherits="admin_admin_default" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>统计</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>网站统计</h2>
<p>会员总数：<asp:Label ID="usersum" runat="server"></asp:Label></p>
<p>文章总数：<asp:Label ID="blogsum" runat="server"></asp:Label></p>
<p>回复总数：<asp:Label ID="replysum" runat="server"></asp:Label></p>
<p><input id="Submit1" type="submit" value="校正统计" runat="server" onserverclick="Submit1_ServerClick" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
