<%@ Control Language="C#" Inherits="user_user_menu" %>
<div id="menu">
欢迎你，<%=_username%>：
<a href="user_default.aspx">会员首页</a> | <a href="user_addblog.aspx">发表文章</a> |
<a href="user_adminblog.aspx">我的文章</a> | <a href="user_edituser.aspx">修改资料</a> |
<a href="../default.htm">网站首页</a> | <a href="../exit.aspx?exit=username">退出</a>
</div>
