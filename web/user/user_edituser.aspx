<%@ Page Language="C#" Inherits="user_user_edituser" %>
<%@ Register Src="User_menu.ascx" TagName="user_menu" TagPrefix="uc1" %>
<html>
<head><title>修改资料</title></head>
<body>
<%=Userskin.userhead()%>
<uc1:user_menu ID="User_menu1" runat="server" />
<form id="form1" runat="server">
<h2>修改会员信息</h2>
<p>用户名：<input id="username" type="text" readonly="readonly" runat="server" /></p>
<p>电子邮件：<input id="useremail" type="text" runat="server" /></p>
<p>个人网站：<input id="usersite" type="text" runat="server" /></p>
<p>头像地址：<input id="userurl" type="text" runat="server" /></p>
<p>个人简介：<textarea id="usershow" runat="server" rows="4" cols="40"></textarea></p>
<p><input id="Submit1" type="submit" value="修改" runat="server" onserverclick="Submit1_ServerClick" /></p>
</form>
<%=Userskin.userfoot()%>
</body>
</html>
