<%@ Page Language="C#" Inherits="admin_admin_editthem" ValidateRequest="false" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>模板</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>网站模板（default）</h2>
<p>页头 head.txt：<br /><textarea id="TextArea1" runat="server" cols="80" rows="10"></textarea></p>
<p>页尾 foot.txt（$banquan 为版权信息）：<br /><textarea id="TextArea2" runat="server" cols="80" rows="6"></textarea></p>
<p><input id="Submit1" type="submit" value="保存页头页尾" runat="server" onserverclick="Submit1_ServerClick" /></p>
<h2>会员中心模板</h2>
<p>会员页头 userhead.txt：<br /><textarea id="TextArea3" runat="server" cols="80" rows="6"></textarea></p>
<p><input id="Submit2" type="submit" value="保存会员页头" runat="server" onserverclick="Submit2_ServerClick" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
