using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

namespace QuameTro.Tests;

// A copy of web/ served by run.sh on free ports, with its own database file; stopped by process id.
public class Site : IDisposable
{
    public readonly string Dir, Url, Db;
    public readonly int DbPort = FreePort();
    readonly string tmp = Directory.CreateTempSubdirectory("quametro").FullName;
    readonly Process run;

    // Web.config's Conn is pointed at this site's database stand-in, or at connPort where given.
    public Site(bool install, int connPort = 0, [CallerFilePath] string source = "")
    {
        string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "../.."));
        Dir = Path.Combine(tmp, "web");
        Db = Path.Combine(tmp, "quametro.db");
        Process.Start("cp", new[] { "-r", Path.Combine(root, "web"), Dir }).WaitForExit();
        string config = Path.Combine(Dir, "Web.config");
        File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1,1433", "127.0.0.1," + (connPort > 0 ? connPort : DbPort)));
        int http = FreePort();
        Url = "http://127.0.0.1:" + http + "/";
        var start = new ProcessStartInfo(Path.Combine(root, "run.sh")) { RedirectStandardOutput = true };
        start.Environment["SITE_DIR"] = Dir;
        start.Environment["HTTP_PORT"] = http.ToString();
        start.Environment["FASTCGI_PORT"] = FreePort().ToString();
        start.Environment["SQLSERVER_PORT"] = DbPort.ToString();
        start.Environment["SQLSERVER_DATA"] = Db;
        run = Process.Start(start);
        Answering();
        if (install)
        {
            Install(Browser(), "127.0.0.1," + DbPort);
            Restarted();
        }
    }

    void Answering()
    {
        var b = Browser();
        for (int i = 0; i < 240; i++, Thread.Sleep(500))
            try { if (b.Get("message.aspx").Contains("form1")) break; } catch (HttpRequestException) { }
    }

    // Waits out the restart that Global.asax makes two seconds after Web.config was written.
    public void Restarted()
    {
        Thread.Sleep(3000);
        Answering();
    }

    // Fills install.aspx as the site owner would (a mayisql given replaces the page's hidden field).
    public static string Install(Browser b, string server, string mayisql = null)
    {
        b.Get("install.aspx");
        return b.Post(new() { ["local_ip"] = server, ["local_name"] = "quametro", ["local_user"] = "sa", ["local_pass"] = "sa", ["name"] = "admin", ["pass"] = "admin888", ["mayisql"] = mayisql ?? b.Fields()["mayisql"] }, "Submit1");
    }

    public Browser Browser() => new Browser(Url);

    // A member registered through reguser.aspx and logged in through login.aspx.
    public Browser Member(string name)
    {
        var b = Browser();
        b.Get("reguser.aspx");
        b.Post(new() { ["username"] = name, ["userpass"] = "pw123", ["reuserpass"] = "pw123", ["useremail"] = name + "@example.com" }, "Submit1");
        b.Login("login.aspx", new() { ["username"] = name, ["userpass"] = "pw123" });
        return b;
    }

    // The administrator made by the install, logged in through admin/login.aspx.
    public Browser Admin()
    {
        var b = Browser();
        b.Login("admin/login.aspx", new() { ["adminuser"] = "admin", ["adminpass"] = "admin888" });
        return b;
    }

    // Adds a category through admin/admin_addtype.aspx; its typeid as the post form's select offers it.
    public static string AddType(Browser admin, string name)
    {
        admin.Get("/admin/admin_addtype.aspx");
        admin.Post(new() { ["typename"] = name }, "Submit1");
        return Regex.Match(admin.Get("/admin/admin_addblog.aspx"), "<option value=\"(\\d+)\">" + name + "</option>").Groups[1].Value;
    }

    // Runs a query on the stand-in's SQLite file with the sqlite3 shell.
    public string Sql(string query)
    {
        var p = Process.Start(new ProcessStartInfo("sqlite3", new[] { Db, query }) { RedirectStandardOutput = true });
        string s = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return s.Trim();
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose()
    {
        Process.Start("kill", run.Id.ToString()).WaitForExit();
        run.WaitForExit(20000);
        Directory.Delete(tmp, true);
    }
}

public sealed class InstalledSite : Site
{
    public InstalledSite() : base(true) { }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<InstalledSite> { }
