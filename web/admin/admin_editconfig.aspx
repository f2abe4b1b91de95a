<%@ Page Language="C#" Inherits="admin_admin_editconfig" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>网站设置</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server">
<h2>网站设置</h2>
<p>网站名称：<input id="website" type="text" size="40" runat="server" /></p>
<p>过滤词语：<input id="cleanword" type="text" size="40" runat="server" />（用 | 分隔）</p>
<p>上传类型：<input id="uptype" type="text" size="40" runat="server" />（如 .jpg|.gif）</p>
<p>上传大小：<input id="upsize" type="text" runat="server" /> K</p>
<p>每页文章数：<input id="pagecount" type="text" runat="server" /></p>
<p>会员文章审核：<input id="yanblog" type="text" runat="server" />（1 直接发表，0 审核后发表）</p>
<p><input id="Submit1" type="submit" value="保存设置" runat="server" onserverclick="Submit1_ServerClick" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
