/*
 * Checks the text message.aspx shows for each mess key, and that exit.aspx expires the login
 * cookie it is asked to clear and then sends the browser to the exitlogin message.
 */
using Xunit;

namespace QuameTro.Tests;

[Collection("site")]
public class MessageTests(InstalledSite site)
{
    [Fact]
    public void Message_page_shows_the_text_of_each_message()
    {
        var b = site.Browser();
        Assert.Contains("<a href='reguser.aspx'>注册</a>或<a href='login.aspx'>登录</a>", b.Get("message.aspx?mess=nologin"));
        Assert.Contains("对不起，你没有权限操作！", b.Get("message.aspx?mess=noroles"));
        Assert.Contains("你已经安全退出本站", b.Get("message.aspx?mess=exitlogin"));
        Assert.Contains("你指定的主题不存在", b.Get("message.aspx?mess=noid"));
        Assert.Contains("你指定的分类无数据", b.Get("message.aspx?mess=notype"));
        Assert.Contains("请不要在地址栏输入字符", b.Get("message.aspx?mess=nourl"));
    }

    [Fact]
    public void Exit_expires_the_login_cookie_and_sends_to_exitlogin()
    {
        var b = site.Browser();
        foreach (string name in new[] { "username", "adminuser" })
        {
            // The cookie is added by hand, so exit has one to expire. exit=admin is the value that
            // clears adminuser.
            b.Cookies.Add(new Uri(site.Url), new System.Net.Cookie(name, "someone"));
            b.Get("exit.aspx?exit=" + (name == "username" ? "username" : "admin"));
            Assert.Null(b.Cookie(name));
            Assert.Equal("message.aspx?mess=exitlogin", b.Redirect);
        }
        // Any other exit value, or none, gets the noroles message.
        b.Get("exit.aspx?exit=other");
        Assert.Equal("message.aspx?mess=noroles", b.Redirect);
        b.Get("exit.aspx");
        Assert.Equal("message.aspx?mess=noroles", b.Redirect);
    }
}
