<%@ Page Language="C#" Inherits="reguser" %>
<html>
<head><title>会员注册</title></head>
<body>
<%=Skin.head()%>
<form id="form1" runat="server">
<h2>会员注册</h2>
<p>用户名：<input id="username" type="text" runat="server" /></p>
<p>密　码：<input id="userpass" type="password" runat="server" /></p>
<p>确认密码：<input id="reuserpass" type="password" runat="server" /></p>
<p>电子邮件：<input id="useremail" type="text" runat="server" /></p>
<p>个人网站：<input id="usersite" type="text" runat="server" /></p>
<p>头像地址：<input id="userurl" type="text" runat="server" /></p>
<p>个人简介：<textarea id="usershow" runat="server" rows="4" cols="40"></textarea></p>
<p><input id="Submit1" type="submit" value="注册" runat="server" onserverclick="Submit1_ServerClick" /></p>
<asp:Label ID="message" runat="server"></asp:Label>
</form>
<%=Skin.foot()%>
</body>
</html>
