<%@ Control Language="C#" Inherits="ascx_menu1" %>
<h4>最新日志</h4>
<ul>
<asp:Repeater ID="Repeater1" runat="server" OnItemCreated="Repeater1_ItemCreated"><ItemTemplate><li><a href="info_<%#_blogid%>.htm"><%#_blogtitle%></a></li>
</ItemTemplate></asp:Repeater>
</ul>
<h4>最新回复</h4>
<ul>
<asp:Repeater ID="Repeater2" runat="server" OnItemCreated="Repeater2_ItemCreated"><ItemTemplate><li><a href="info_<%#_replyblogid%>.htm"><%#_replyinfo%></a></li>
</ItemTemplate></asp:Repeater>
</ul>
