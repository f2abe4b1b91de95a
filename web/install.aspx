<%@ Page Language="C#" Inherits="install" %>
<html>
<head><title>安装</title></head>
<body>
<form id="form1" runat="server">
<h2>安装数据库</h2>
<p>数据库服务器：<input id="local_ip" type="text" runat="server" value="127.0.0.1,1433" /></p>
<p>数据库名：<input id="local_name" type="text" runat="server" /></p>
<p>数据库用户：<input id="local_user" type="text" runat="server" /></p>
<p>数据库密码：<input id="local_pass" type="text" runat="server" /></p>
<p>管理员名：<input id="name" type="text" runat="server" /></p>
<p>管理员密码：<input id="pass" type="text" runat="server" /></p>
<input id="mayisql" type="hidden" runat="server" />
<p><input id="Submit1" type="submit" value="安装" runat="server" onserverclick="Submit1_ServerClick" /></p>
</form>
</body>
</html>
