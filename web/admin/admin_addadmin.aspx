<%@ Page Language="C#" Inherits="admin_admin_addadmin" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>管理员</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>添加管理员</h2>
<p>用户名：<input id="adminuser" type="text" runat="server" /></p>
<p>密　码：<input id="adminpass" type="password" runat="server" /></p>
<p>确认密码：<input id="readminpass" type="password" runat="server" /></p>
<p><input id="Submit1" type="submit" value="添加" runat="server" onserverclick="Submit1_ServerClick" /></p>
<h2>管理员列表</h2>
<p><asp:ListBox ID="ListBox1" runat="server" Rows="8"></asp:ListBox></p>
<p><input id="Submit2" type="submit" value="删除选中的管理员" runat="server" onserverclick="Submit2_ServerClick" onclick="return confirm('你确定要进行删除操作吗？');" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
