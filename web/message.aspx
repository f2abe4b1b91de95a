<%@ Page Language="C#" Inherits="message" %>
<html>
<head><title>提示信息</title></head>
<body>
<form id="form1" runat="server">
<p><asp:Label ID="mess" runat="server"></asp:Label></p>
<p><a href="default.htm">返回首页</a></p>
</form>
</body>
</html>
