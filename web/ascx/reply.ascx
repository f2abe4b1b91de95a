<%@ Control Language="C#" Inherits="ascx_reply" %>
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated">
<ItemTemplate>
<div class="reply">
<p><%#_replyuser%> 于 <%#_replytime%> 说： <a href="delreply.aspx?blogid=<%#_replyblogid%>&replyid=<%#_replyid%>">删除</a></p>
<p><%#_replyinfo%></p>
</div>
</ItemTemplate>
</asp:Repeater>
<p><%=_fenye%></p>
