<%@ Application Language="C#" %>
<script runat="server">
    // Mono restarts the application the moment Web.config changes and aborts the request that wrote it
    // (install.aspx, admin/admin_editconfig.aspx); run.sh turns Mono's file watchers off, and the restart
    // happens here instead, two seconds after the request that changed Web.config.
    static DateTime configtime = System.IO.File.GetLastWriteTimeUtc(HttpRuntime.AppDomainAppPath + "Web.config");
    static System.Threading.Timer restart;
    void Application_EndRequest(object sender, EventArgs e)
    {
        if (restart == null && System.IO.File.GetLastWriteTimeUtc(HttpRuntime.AppDomainAppPath + "Web.config") != configtime)
            restart = new System.Threading.Timer(delegate { HttpRuntime.UnloadAppDomain(); }, null, 2000, System.Threading.Timeout.Infinite);
    }

    // default.htm, type_N.htm, info_N.htm → default.aspx, type.aspx?typeid=N, info.aspx?blogid=N (the query is kept)
    void Application_BeginRequest(object sender, EventArgs e)
    {
        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(Request.Path, @"/(default|type_(\d+)|info_(\d+))\.htm$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (!m.Success) return;
        string to = m.Groups[2].Success ? "~/type.aspx?typeid=" + m.Groups[2].Value : m.Groups[3].Success ? "~/info.aspx?blogid=" + m.Groups[3].Value : "~/default.aspx?";
        Context.RewritePath(to + (to.EndsWith("?") ? "" : "&") + Request.QueryString.ToString());
    }

    // admin/login.aspx and login.aspx sign the name they keep in the adminuser and username cookies; a cookie that
    // bears its own signature is read as that name, any other is dropped, so the pages' checks see no login
    void Application_AuthenticateRequest(object sender, EventArgs e)
    {
        foreach (string name in new string[] { "adminuser", "username" })
        {
            HttpCookie cookie = Request.Cookies[name];
            if (cookie == null) continue;
            try { cookie.Value = System.Text.Encoding.UTF8.GetString(System.Web.Security.MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(cookie.Value), name)); }
            catch { Request.Cookies.Remove(name); }
        }
    }
</script>
