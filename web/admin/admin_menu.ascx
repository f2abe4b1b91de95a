<%@ Control Language="C#" Inherits="admin_admin_menu" %>
<div id="menu">
<a href="default.aspx">管理首页</a> | <a href="admin_default.aspx">统计</a> |
<a href="admin_addtype.aspx">分类管理</a> | <a href="admin_addblog.aspx">发表文章</a> |
<a href="admin_adminblog.aspx">文章管理</a> | <a href="admin_yanblog.aspx">审核文章</a> |
<a href="admin_addadmin.aspx">管理员</a> | <a href="admin_addgg.aspx">公告</a> |
<a href="admin_addflash.aspx">幻灯片</a> | <a href="admin_adminlink.aspx">友情链接</a> |
<a href="admin_backup.aspx">备份数据库</a> | <a href="admin_editconfig.aspx">网站设置</a> |
<a href="admin_editthem.aspx">模板</a> | <a href="../default.htm">网站首页</a> |
<a href="../exit.aspx?exit=admin">退出</a>
</div>
