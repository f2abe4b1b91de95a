<%@ Page Language="C#" Inherits="admin_admin_backup" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>备份数据库</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>备份数据库</h2>
<p>数据库名：<input id="sql_name" type="text" runat="server" /></p>
<p><input id="Submit1" type="submit" value="备份" runat="server" onserverclick="Submit1_ServerClick" /></p>
<p>备份文件保存在 App_Data 目录下，以备份时间命名（.bak）。</p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
