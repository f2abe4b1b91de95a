<%@ Page Language="C#" Inherits="admin_admin_addflash" ValidateRequest="false" %>
<%@ Register Src="admin_menu.ascx" TagName="admin_menu" TagPrefix="uc1" %>
<html>
<head><title>幻灯片管理</title></head>
<body>
<%=Adminskin.adminhead()%>
<uc1:admin_menu ID="Admin_menu1" runat="server" />
<form id="form1" runat="server" enctype="multipart/form-data">
<h2>幻灯片管理</h2>
<p>幻灯片脚本（txt/flash/pic.js）：</p>
<p><textarea id="TextArea1" runat="server" cols="80" rows="12"></textarea></p>
<p><input id="Submit1" type="submit" value="保存文件" runat="server" onserverclick="Submit1_ServerClick" /></p>
<h2>幻灯片图片（txt/flash/pic/）</h2>
<p><asp:ListBox ID="ListBox1" runat="server" Rows="8"></asp:ListBox>
<input id="Submit3" type="submit" value="删除选中的文件" runat="server" onserverclick="Submit3_ServerClick" /></p>
<p>上传文件：<input id="File1" type="file" runat="server" />
<input id="Submit2" type="submit" value="上传" runat="server" onserverclick="Submit2_ServerClick" /></p>
</form>
<%=Adminskin.adminfoot()%>
</body>
</html>
