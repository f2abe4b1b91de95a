<%@ Page Language="C#" Inherits="info" %>
<%@ Register Src="ascx/reply.ascx" TagName="reply" TagPrefix="uc1" %>
<%@ Register Src="ascx/menu1.ascx" TagName="menu1" TagPrefix="uc1" %>
<html>
<head>
<title><%=_blogtitle%></title>
<meta name="description" content="<%=_description%>" /></head>
<body>
<%=Skin.head()%>
<form id="form1" runat="server">
<div id="side" style="float:right;width:280px"><uc1:menu1 ID="Menu1_1" runat="server" /></div>
<div id="main">
<h2><%=_blogtitle%></h2>
<p>作者：<%=_bloguser%> 时间：<%=_blogtime%> 热度：<%=_bloghot%></p>
<div><%=_bloginfo%></div>
<div><%=_blogupfile%></div>
<div class="author"><img src='<%=_userurl%>' alt="头像" /> <%=_usershow%></div>
<h3>回复</h3>
<uc1:reply ID="Reply1" runat="server" />
<h3>发表回复</h3>
<p>名字：<input id="replyuser" type="text" runat="server" /></p>
<p>内容：<textarea id="replyinfo" runat="server" rows="5" cols="50"></textarea></p>
<p>验证码：<input id="yan" type="text" runat="server" /> <asp:Label ID="yanzenma" runat="server"></asp:Label></p>
<p><input id="Submit1" type="submit" value="回复" runat="server" onserverclick="Submit1_ServerClick" /></p>
</div>
</form>
<%=Skin.foot()%>
</body>
</html>
