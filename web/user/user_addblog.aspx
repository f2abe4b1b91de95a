<%@ Page Language="C#" Inherits="user_user_addblog" ValidateRequest="false" %>
<%@ Register Src="User_menu.ascx" TagName="user_menu" TagPrefix="uc1" %>
<%@ Register Assembly="FredCK.FCKeditorV2" Namespace="FredCK.FCKeditorV2" TagPrefix="FCKeditorV2" %>
<html>
<head><title>发表文章</title></head>
<body>
<%=Userskin.userhead()%>
<uc1:user_menu ID="User_menu1" runat="server" />
<form id="form1" runat="server" enctype="multipart/form-data">
<h2>发表文章</h2>
<p>标题：<input id="blogtitle" type="text" size="50" runat="server" /></p>
<p>分类：<select id="blogtypeid" runat="server"></select></p>
<p>内容：</p>
<FCKeditorV2:FCKeditor ID="bloginfo" runat="server"></FCKeditorV2:FCKeditor>
<p>附件：<input id="upfile1" type="file" runat="server" /> <input id="upfile2" type="file" runat="server" /> <input id="upfile3" type="file" runat="server" /></p>
<p><input id="Submit1" type="submit" value="发表" runat="server" onserverclick="Submit1_ServerClick" /></p>
<asp:Label ID="message" runat="server"></asp:Label>
</form>
<%=Userskin.userfoot()%>
</body>
</html>
