<%@ Application Language="C#" %>
<script runat="server">
    // default.htm, type_N.htm, info_N.htm → default.aspx, type.aspx?typeid=N, info.aspx?blogid=N (the query is kept)
    void Application_BeginRequest(object sender, EventArgs e)
    {
        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(Request.Path, @"/(default|type_(\d+)|info_(\d+))\.htm$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (!m.Success) return;
        string to = m.Groups[2].Success ? "~/type.aspx?typeid=" + m.Groups[2].Value : m.Groups[3].Success ? "~/info.aspx?blogid=" + m.Groups[3].Value : "~/default.aspx?";
        Context.RewritePath(to + (to.EndsWith("?") ? "" : "&") + Request.QueryString.ToString());
    }
</script>
