<%@ Page Language="C#" Inherits="login" %>
<html>
<head><title>会员登录</title></head>
<body>
<%=Skin.head()%>
<form id="form1" runat="server">
<h2>会员登录</h2>
<p>用户名：<input id="username" type="text" runat="server" /></p>
<p>密　码：<input id="userpass" type="password" runat="server" /></p>
<p>验证码：<input id="yan" type="text" runat="server" /> <asp:Label ID="yanzenma" runat="server"></asp:Label></p>
<p><input id="Submit1" type="submit" value="登录" runat="server" onserverclick="Submit1_ServerClick" /> <a href="reguser.aspx">注册</a></p>
</form>
<%=Skin.foot()%>
</body>
</html>
