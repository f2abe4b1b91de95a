<%@ Control Language="C#" Inherits="ascx_show" %>
<h4>公告</h4>
<div><%=_gginfo%></div>
<h4>统计</h4>
<p>会员：<%=_sumuser%><br />日志：<%=_sumblog%><br />回复：<%=_sumreply%><br />访问：<%=_sumip%></p>
