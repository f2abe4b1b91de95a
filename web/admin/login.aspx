<%@ Page Language="C#" Inherits="admin_login" %>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<h2>管理登录</h2>
<p>用户名：<input id="adminuser" type="text" runat="server" /></p>
<p>密　码：<input id="adminpass" type="password" runat="server" /></p>
<p>验证码：<input id="yan" type="text" runat="server" /> <asp:Label ID="yanzenma" runat="server"></asp:Label></p>
<p><input id="Submit1" type="submit" value="登录" runat="server" onserverclick="Submit1_ServerClick" /></p>
</form>
</body>
</html>
