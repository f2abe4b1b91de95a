/*
 * Tests the public pages against the shared site: home, category, post, reply, reply deletion,
 * register, login, visitor count, RSS and sitemap. Category creates a new category with n posts by
 * an author who is both administrator and member. That author is made on the first call and kept
 * in static fields for the rest of the class. The helpers build the expected title, body and
 * excerpt. Counts reads the sidebar's four totals, so tests can compare them before and after an
 * action.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace QuameTro.Tests;

[Collection("site")]
public class PublicTests(InstalledSite site)
{
    static Browser author;
    static string au;
    /// <summary>
    /// Titles are padded to 30 characters so the home list cuts them to 25 and adds an ellipsis.
    /// With a 7-character category name and "-10", 20 padding characters follow.
    /// </summary>
    static string Title(string name, int i) => (name + "-" + i).PadRight(30, '题');
    static string Body(string name) => "<p>开头" + name + "<b>粗</b>" + new string('文', 200) + "</p>";
    /// <summary>
    /// The expected excerpt of Body with its tags removed is 150 characters plus an ellipsis. For a
    /// 7-character name that is 2 + 7 + 1 + 140.
    /// </summary>
    static string Cut(string name) => "开头" + name + "粗" + new string('文', 147 - name.Length) + "...";
    static string Code(Browser b) => Regex.Match(b.Html, "id=\"yanzenma\">(\\d+)<").Groups[1].Value;
    /// <summary>
    /// Group 0 is skipped. The values come back in order: members, posts, replies, visits.
    /// </summary>
    static int[] Counts(string html) => Regex.Match(html, @"会员：(\d+)<br />日志：(\d+)<br />回复：(\d+)<br />访问：(\d+)").Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray();
    /// <summary>
    /// The text before the first class="blog" marker is dropped, leaving one entry per listed post.
    /// </summary>
    static string[] Items(string html) => html.Split("class=\"blog\"")[1..];

    // Posts come from an administrator who is also a member of the same name (with picture and intro), as info.aspx joins them.
    (string id, string name, List<string> posts) Category(int n, params (string, string, byte[])[] files)
    {
        // Only the first call registers the member with a picture and intro, adds the
        // administrator of the same name and logs that administrator in.
        if (author == null)
        {
            au = "au" + Guid.NewGuid().ToString("N")[..6];
            var m = site.Browser();
            m.Get("reguser.aspx");
            m.Post(new() { ["username"] = au, ["userpass"] = "pw", ["userurl"] = "images/gif.gif", ["usershow"] = "简介" + au }, "Submit1");
            var a = site.Admin();
            a.Get("/admin/admin_addadmin.aspx");
            a.Post(new() { ["adminuser"] = au, ["adminpass"] = "pw", ["readminpass"] = "pw" }, "Submit1");
            author = site.Browser();
            author.Login("admin/login.aspx", new() { ["adminuser"] = au, ["adminpass"] = "pw" });
        }
        string name = "类" + Guid.NewGuid().ToString("N")[..6];
        string id = Site.AddType(author, name);
        // The loop's increment reloads the add page after each post, so the next Post has a form
        // to fill.
        for (int i = 0; i < n; i++, author.Get("/admin/admin_addblog.aspx"))
            author.Post(new() { ["blogtitle"] = Title(name, i), ["blogtypeid"] = id, ["bloginfo"] = Body(name) }, "Submit1", null, files);
        // One id per output line, in ascending order, so the last id is the newest post.
        return (id, name, site.Sql("select blogid from blogs where blogtypeid=" + id + " order by blogid").Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList());
    }

    [Fact]
    public void Home_lists_newest_posts_a_page_at_a_time_with_sidebars()
    {
        var (id, name, posts) = Category(11);
        var b = site.Browser();
        var items = Items(b.Get("default.htm"));
        Assert.Equal(10, items.Length);
        // Of 11 posts, the home page shows 10. The first is the newest post, its title cut to 25
        // characters with the new image.
        Assert.StartsWith($">\n<h3><a href=\"info_{posts[10]}.htm\">{Title(name, 10)[..25]}...</a> <img src='App_Themes/default/images/new.gif'", items[0].Replace("\r", ""));
        Assert.Contains($"<p>{Cut(name)}</p>", items[0]);
        Assert.Matches($"分类：<a href=\"type_{id}.htm\">{name}</a> 作者：{au} 时间：[^<]+ 热度：0 回复：0", items[0]);
        // Exactly 10 posts are newer, so page 2 starts with the category's oldest post.
        Assert.Contains($"info_{posts[0]}.htm", Items(b.Get("default.htm?page=2"))[0]);
        string html = b.Get("default.htm");
        foreach (string text in new[] { "txt/gg/gg.txt", "txt/link/link.txt" })
            Assert.Contains(File.ReadAllText(Path.Combine(site.Dir, text)), html);
        // The four sidebar totals equal the columns of the sums row.
        Assert.Equal(site.Sql("select sumuser,sumblog,sumreply,sumip from sums").Split('|').Select(int.Parse), Counts(html));
        // The hot list between those two headings holds up to 20 entries, as many as there are
        // posts with blogor=1.
        int hot = Regex.Matches(html.Split("热门日志")[1].Split("最新回复")[0], "<li><a href=\"info_\\d+.htm\">").Count;
        Assert.Equal(Math.Min(20, int.Parse(site.Sql("select count(*) from blogs where blogor=1"))), hot);
    }

    [Fact]
    public void Category_page_lists_its_posts_and_an_empty_one_sends_to_notype()
    {
        var (id, _, posts) = Category(2);
        var b = site.Browser();
        var items = Items(b.Get($"type_{id}.htm"));
        Assert.Equal(new[] { posts[1], posts[0] }, items.Select(i => Regex.Match(i, "info_(\\d+)").Groups[1].Value));
        // A category with no posts sends the browser to the notype message.
        b.Get($"type_{Category(0).id}.htm");
        Assert.Equal("message.aspx?mess=notype", b.Redirect);
    }

    [Fact]
    public void Post_page_shows_body_attachments_author_and_counts_views()
    {
        var (_, name, posts) = Category(1, ("f1", "a.jpg", new byte[] { 0xff, 0xd8 }), ("f2", "b.zip", new byte[] { 0x50, 0x4b }));
        var b = site.Browser();
        string html = b.Get($"info_{posts[0]}.htm");
        Assert.Contains($"<h2>{Title(name, 0)}</h2>", html);
        Assert.Contains(Body(name), html);
        Assert.Contains($"<meta name=\"description\" content=\"{Cut(name)}\"", html);
        Assert.Matches("<img src='upfile/[\\d/]+\\.jpg' alt='图片'", html);
        Assert.Matches("<a href='upfile/[\\d/]+\\.zip' alt='压缩文件' />点击下载附件</a>", html);
        // The author's picture and intro come from the member profile registered in Category.
        Assert.Contains($"<img src='images/gif.gif' alt=\"头像\" /> 简介{au}", html);
        Assert.Contains($"<li><a href=\"info_{posts[0]}.htm\">", html.Split("最新日志")[1]);
        Assert.Contains("热度：0", html);
        // The first view shows 0, and the second view shows 1.
        Assert.Contains("热度：1", b.Get($"info_{posts[0]}.htm"));
        // an attachment named without a dot, and a body just over 150 characters only with its line breaks
        site.Sql($"update blogs set blogupfile='2026/1/readme', bloginfo=substr(hex(zeroblob(70)),1,140)||replace(hex(zeroblob(10)),'00',char(13,10)) where blogid={posts[0]}");
        Assert.Contains($"<meta name=\"description\" content=\"{new string('0', 140)}\"", b.Get($"info_{posts[0]}.htm"));
        b.Get("info_999999.htm");
        Assert.Equal("message.aspx?mess=noid", b.Redirect);
        // info.aspx with no id goes to nourl, and an unknown id goes to noid.
        b.Get("info.aspx");
        Assert.Equal("message.aspx?mess=nourl", b.Redirect);
    }

    [Fact]
    public void Reply_with_the_shown_code_is_stored_and_counted_a_wrong_code_is_not()
    {
        string info = $"info_{Category(1).posts[0]}.htm";
        var b = site.Browser();
        int replies = Counts(b.Get("default.htm"))[2];
        b.Get(info);
        b.Post(new() { ["replyuser"] = "小王", ["replyinfo"] = "错码", ["yan"] = "1" }, "Submit1");
        Assert.Equal("验证码不对请填写正确！", b.Alert);
        // After a wrong code, the reply name is not remembered in the form.
        Assert.DoesNotContain("value=\"小王\"", b.Get(info));
        // Each pass reloads the post page, so Code reads a new code for the next reply.
        for (int i = 1; i <= 11; i++, b.Get(info))
        {
            b.Post(new() { ["replyuser"] = "小王", ["replyinfo"] = "回复" + i, ["yan"] = Code(b) }, "Submit1");
            Assert.Equal(info, b.Redirect);
        }
        string html = b.Html;
        // After the replies, the form comes back filled with the last reply name.
        Assert.Contains("<input name=\"replyuser\" id=\"replyuser\" type=\"text\" value=\"小王\"", html);
        Assert.Contains("小王 于 ", html);
        Assert.Contains("<p>回复10</p>", html);
        // The first page of replies ends at the tenth, and the eleventh is on page 2.
        Assert.DoesNotContain("<p>回复11</p>", html);
        Assert.DoesNotContain("错码", html + b.Get(info + "?page=2"));
        // b.Html is now page 2, left there by the Get just above.
        Assert.Contains("<p>回复11</p>", b.Html);
        Assert.Contains("回复：11", Items(b.Get("default.htm")).Single(i => i.Contains(info)));
        Assert.Equal(replies + 11, Counts(b.Html)[2]);
        Assert.Contains($"<li><a href=\"{info}\">回复11</a></li>", b.Html.Split("最新回复")[1]);
    }

    [Fact]
    public void Deleting_a_reply_needs_the_admin_cookie()
    {
        string info = $"info_{Category(1).posts[0]}.htm";
        var b = site.Browser();
        b.Get(info);
        b.Post(new() { ["replyuser"] = "路人", ["replyinfo"] = "待删", ["yan"] = Code(b) }, "Submit1");
        // The delete link is read from the post page reached by following the reply's redirect.
        string link = Regex.Match(b.Follow(), "delreply.aspx\\?blogid=\\d+&replyid=\\d+").Value;
        int replies = Counts(b.Get("default.htm"))[2];
        b.Get(link);
        Assert.Equal("message.aspx?mess=noroles", b.Redirect);
        b.Cookies.Add(new Uri(site.Url), new System.Net.Cookie("adminuser", "admin"));   // a hand-made cookie is no login
        b.Get(link);
        Assert.Equal("message.aspx?mess=noroles", b.Redirect);
        Assert.Contains("待删", b.Get(info));
        var a = site.Admin();
        // The real admin session deletes the reply and is sent back to the post page.
        a.Get("/" + link);
        Assert.Equal(info, a.Redirect);
        Assert.DoesNotContain("待删", a.Follow());
        Assert.Contains("回复：0", Items(a.Get("default.htm")).Single(i => i.Contains(info)));
        Assert.Equal(replies - 1, Counts(a.Html)[2]);
    }

    [Fact]
    public void Register_stores_the_md5_password_and_refuses_a_taken_name()
    {
        string name = "reg" + Guid.NewGuid().ToString("N")[..6];
        var b = site.Browser();
        int users = Counts(b.Get("default.htm"))[0];
        for (int i = 0; i < 2; i++)
        {
            b.Get("reguser.aspx");
            b.Post(new() { ["username"] = name, ["userpass"] = "secret", ["reuserpass"] = "secret" }, "Submit1");
            // Redirect is empty when no location.href matches, so the second, refused attempt
            // shows only the alert.
            Assert.Equal(i == 0 ? "login.aspx" : "", b.Redirect);
        }
        Assert.Equal("此用户名已经被注册，请重新填写一个新的", b.Alert);
        // group_concat across all rows with that name yields a single value, so only one user was
        // stored, with this password hash.
        Assert.Equal("5EBE2294ECD0E0F08EAB7690D2A6EE69", site.Sql($"select group_concat(userpass) from users where username='{name}'"));
        Assert.Equal(users + 1, Counts(b.Get("default.htm"))[0]);
    }

    [Fact]
    public void Member_login_needs_the_code_and_the_password()
    {
        string name = "log" + Guid.NewGuid().ToString("N")[..6];
        site.Member(name);
        // The cases are a wrong code "0", a wrong password with the shown code, and the right
        // password with the shown code (a null code makes Login read it from the page).
        foreach (var (pass, code, alert) in new[] { ("pw123", "0", "验证码不对请填写正确！"), ("wrong", null, "用户名和密码不对，请重新输入！"), ("pw123", null, "") })
        {
            var b = site.Browser();
            // The address carries a single quote in its from value.
            b.Login("login.aspx?from=O'Brien", new() { ["username"] = name, ["userpass"] = pass }, code);   // back to this address, quote and all
            Assert.Equal(alert, b.Alert);
            // A failed login sends the browser back to the address it came from, from value
            // included. A successful one goes to the member home.
            Assert.Equal(alert == "" ? "user/user_default.aspx" : b.Page.AbsoluteUri, b.Redirect);
            Assert.Equal(alert == "", b.Cookie("username") != null);
        }
        var m = site.Browser();
        m.Login("login.aspx", new() { ["username"] = name, ["userpass"] = "pw123" });
        Assert.NotEqual(name, m.Cookie("username"));   // signed, not the plain name
        Assert.Contains(name, m.Get("user/user_default.aspx"));
    }

    [Fact]
    public void A_first_visit_sets_the_ip_cookie_and_counts_one_visitor()
    {
        var b = site.Browser();
        int visits = Counts(b.Get("default.htm"))[3];
        // The ip cookie holds the client's address after the first page.
        Assert.Equal("127.0.0.1", b.Cookie("ip"));
        Assert.Equal(visits + 1, Counts(b.Get("default.htm"))[3]);
        // The second visit, sent with the cookie, leaves the visit count unchanged.
        Assert.Equal(visits + 1, Counts(b.Get("default.htm"))[3]);
    }

    [Fact]
    public async Task Rss_and_sitemap_are_xml_of_the_newest_posts()
    {
        var (_, name, posts) = Category(1);
        // Registering the code pages provider lets XmlDocument decode legacy encodings named in a
        // feed's XML declaration.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var http = new HttpClient { BaseAddress = new Uri(site.Url) };
        var rss = new XmlDocument();
        rss.Load(await http.GetStreamAsync("rss.aspx"));
        var items = rss.SelectNodes("/rss/channel/item").Cast<XmlNode>().ToList();
        // The feed must hold between 1 and 50 items and include the new post with its exact title.
        Assert.InRange(items.Count, 1, 50);
        Assert.Equal(Title(name, 0), items.Single(i => i["link"].InnerText.EndsWith($"/info_{posts[0]}.htm"))["title"].InnerText);
        var map = new XmlDocument();
        map.Load(await http.GetStreamAsync("sitemap.aspx"));
        var urls = map.GetElementsByTagName("loc").Cast<XmlNode>().Select(n => n.InnerText).ToList();
        // The sitemap must list between 2 and 51 addresses, one of them the new post.
        Assert.InRange(urls.Count, 2, 51);
        Assert.Contains(urls, u => u.EndsWith($"/info_{posts[0]}.htm"));
    }
}
