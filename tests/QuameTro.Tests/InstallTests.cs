/*
 * Runs the installer on a fresh Site created without installation and checks both outcomes. With a
 * reachable database server it must create the tables, the admin with an MD5 password, one sums
 * row and a new connection string, then delete install.aspx and quametro.sql. With an unreachable
 * server it must alert failure and keep the installer. Each test owns its Site and disposes it
 * through using.
 */
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace QuameTro.Tests;

public class InstallTests
{
    [Fact]
    public void Install_creates_the_tables_and_the_admin_and_removes_itself()
    {
        using var site = new Site(install: false);
        var b = site.Browser();
        string config = Path.Combine(site.Dir, "Web.config");   // an owner's note in Web.config, and a form without the schema
        // An XML comment placed right after connectionStrings makes the installer's rewrite of
        // Web.config cope with extra content.
        File.WriteAllText(config, File.ReadAllText(config).Replace("<connectionStrings>", "<connectionStrings>\n    <!-- 数据库 -->"));
        Site.Install(b, "127.0.0.1," + site.DbPort, "");
        Assert.Contains("安装程序成功", b.Alert);
        Assert.Equal("admin/login.aspx", b.Redirect);
        // Table names are sorted and joined with |, so the exact set is compared in one string.
        Assert.Equal("admins|blogs|replys|sums|types|urls|users", site.Sql("select group_concat(name,'|') from (select name from sqlite_master where type='table' order by name)"));
        string md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("admin888")));
        Assert.Equal(md5, site.Sql("select adminpass from admins where adminuser='admin'"));
        Assert.Equal("1", site.Sql("select count(*) from sums"));
        Assert.Contains("Server=127.0.0.1," + site.DbPort + ";Database=quametro;User ID=sa;Password=sa", File.ReadAllText(config));
        Assert.False(File.Exists(Path.Combine(site.Dir, "install.aspx")));
        Assert.False(File.Exists(Path.Combine(site.Dir, "quametro.sql")));
    }

    [Fact]
    public void Install_against_a_server_that_does_not_answer_fails_and_stays()
    {
        // A port taken from Site.FreePort serves as the address of a server that does not answer,
        // so the database step fails.
        int closed = Site.FreePort();
        using var site = new Site(install: false, closed);
        var b = site.Browser();
        Site.Install(b, "127.0.0.1," + closed);
        Assert.Equal("安装数据库时失败！", b.Alert);
        Assert.Equal("install.aspx", b.Redirect);
        Assert.True(File.Exists(Path.Combine(site.Dir, "install.aspx")));
    }
}
