/*
 * Tests the member area under /user against the shared installed site. It covers access without a
 * valid signed username cookie, adding, listing, editing and deleting posts with uploads, profile
 * editing, and the admin settings and approval pages that change how member posts behave. Names
 * and titles get a random suffix from U so tests sharing one database don't clash. Assertions read
 * both rendered pages and rows returned by site.Sql. Type, Add and Config wrap multi-page steps,
 * so a test can post right after calling them.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace QuameTro.Tests;

[Collection("site")]
public class MemberTests(InstalledSite site)
{
    /// <summary>
    /// The "N" format has no hyphens, so this gives the first 8 hex digits of a new GUID.
    /// </summary>
    static string U() => Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// The ASCII bytes GIF89a, used as the content of every upload in these tests.
    /// </summary>
    static readonly byte[] Gif = "GIF89a"u8.ToArray();

    // A category added through admin/admin_addtype.aspx, with the member left on user_addblog.aspx.
    string Type(Browser m)
    {
        string id = Site.AddType(site.Admin(), "t" + U());
        // Post fills from the current page, so callers can post the add form straight after Type
        // without another Get.
        m.Get("/user/user_addblog.aspx");
        return id;
    }

    // Posts through user_addblog.aspx; the new post's id from the member's list.
    string Add(Browser m, string type, string title, params (string, string, byte[])[] files)
    {
        m.Get("/user/user_addblog.aspx");
        m.Post(new() { ["blogtitle"] = title, ["blogtypeid"] = type, ["bloginfo"] = "body " + title }, "Submit1", null, files);
        // The member's list puts the newest post first, so the first edit link carries the id of
        // the post just added.
        return Regex.Match(m.Get("/user/user_adminblog.aspx"), "blogid=(\\d+)\">修改").Groups[1].Value;
    }

    // Saves admin/admin_editconfig.aspx and waits out the restart; the page then shows the new values.
    void Config(Dictionary<string, string> values)
    {
        var a = site.Admin();
        a.Get("/admin/admin_editconfig.aspx");
        a.Post(values, "Submit1");
        site.Restarted();
        a.Get("/admin/admin_editconfig.aspx");
        // Each saved key must read back unchanged from the reloaded settings form.
        Assert.All(values, v => Assert.Equal(v.Value, a.Fields()[v.Key]));
    }

    /// <summary>
    /// Finds the first delete LinkButton in Repeater1 by its name. Passing the name as Post's
    /// target sets __EVENTTARGET to press it.
    /// </summary>
    static string Del(Browser m) => Regex.Match(m.Html, @"Repeater1\$ctl\d+\$del").Value;

    [Fact]
    public void Member_pages_without_a_signed_username_cookie_send_to_login_and_ignore_its_posts()
    {
        string name = "sig" + U();
        var m = site.Member(name);
        var forged = site.Browser();
        // The cookie holds the plain name, not the signed value a real login sets.
        forged.Cookies.Add(new Uri(site.Url), new System.Net.Cookie("username", name));
        // The same checks run for a browser with no cookie and for the forged one.
        foreach (var b in new[] { site.Browser(), forged })
        {
            foreach (string p in new[] { "user_default.aspx", "user_addblog.aspx", "user_adminblog.aspx", "user_editblog.aspx?blogid=1" })
            {
                b.Get("/user/" + p);
                Assert.Equal("../login.aspx", b.Redirect);
            }
            b.Get("/user/user_edituser.aspx");   // its own code sends to noroles first, its menu to login after
            Assert.Equal("../message.aspx?mess=noroles", b.Redirect);
        }
        string type = Type(m);   // leaves m on user_addblog.aspx
        (forged.Html, forged.Page) = (m.Html, m.Page);   // the member's form, posted after the cookie is gone
        // The real member's form, posted with only the forged cookie, is rejected before anything
        // is stored.
        forged.Post(new() { ["blogtitle"] = "x", ["blogtypeid"] = type, ["bloginfo"] = "b" }, "Submit1");
        Assert.Equal("../login.aspx", forged.Redirect);
        // No post exists under that member name.
        Assert.Equal("0", site.Sql("select count(*) from blogs where bloguser='" + name + "'"));
    }

    [Fact]
    public void Member_home_counts_posts_and_their_replies_and_a_post_with_replies_is_not_deleted()
    {
        var m = site.Member("home" + U());
        string type = Type(m);
        Add(m, type, "h" + U());
        string id = Add(m, type, "h" + U());   // the newest, first in the list
        // Login also fits the reply form on a post page: it types the shown code into yan and
        // presses Submit1, leaving one reply on the newest post.
        site.Browser().Login("/info_" + id + ".htm", new() { ["replyuser"] = "guest", ["replyinfo"] = "hello" });
        m.Get("/user/user_default.aspx");
        Assert.Contains("你发表的文章：2 篇", m.Html);
        Assert.Contains("你的文章的回复：1 条", m.Html);
        m.Get("/user/user_adminblog.aspx");
        // Del picks the first delete button, which belongs to the newest post, the one with the
        // reply.
        m.Post(new(), null, Del(m));
        Assert.Equal("此主题下有数据，无法删除，请先删除回复！", m.Alert);
        Assert.Equal("1", site.Sql("select count(*) from blogs where blogid=" + id));
    }

    [Fact]
    public void Add_post_stores_the_member_as_author_with_the_upload()
    {
        string name = "add" + U(), title = "a" + U();
        var m = site.Member(name);
        string id = Add(m, Type(m), title, ("upfile1", "p.gif", Gif));
        // The row names the member as bloguser, holds 1 in blogor and stores the body as posted.
        Assert.Equal(name + "|1|body " + title, site.Sql("select bloguser||'|'||blogor||'|'||bloginfo from blogs where blogid=" + id));
        string file = site.Sql("select blogupfile from blogs where blogid=" + id);
        // blogupfile is a path relative to the upfile folder, and the saved bytes match the
        // upload.
        Assert.Equal(Gif, File.ReadAllBytes(Path.Combine(site.Dir, "upfile", file)));
    }

    [Fact]
    public void Add_post_refuses_an_empty_body_and_an_upload_type_outside_uptype()
    {
        string name = "ref" + U();
        var m = site.Member(name);
        string type = Type(m);   // leaves m on user_addblog.aspx
        // The form leaves m on the add page, so this post needs no Get. The empty body is refused.
        m.Post(new() { ["blogtitle"] = "x", ["blogtypeid"] = type, ["bloginfo"] = "" }, "Submit1");
        Assert.Equal("请输入一些内容！", m.Alert);
        m.Get("/user/user_addblog.aspx");
        // A .exe file is outside the default uptype list, so the post is refused even with a
        // title, category and body.
        m.Post(new() { ["blogtitle"] = "x", ["blogtypeid"] = type, ["bloginfo"] = "b" }, "Submit1", null, ("upfile1", "x.exe", Gif));
        Assert.Equal("上传的文件格式只能是.jpg|.gif|.png|.rar|.zip!", m.Alert);
        Assert.Equal("0", site.Sql("select count(*) from blogs where bloguser='" + name + "'"));
    }

    [Fact]
    public void My_posts_lists_own_posts_30_a_page_and_deletes_a_post_with_its_files()
    {
        string name = "mine" + U();
        var m = site.Member(name);
        string type = Type(m), other = "o" + U();
        Add(site.Member("other" + U()), type, other);
        // Thirty rows named old1 to old30 are inserted straight into the table. With the post
        // added next, the member has 31, so page 1 shows 30 and the oldest, old1, moves to page 2.
        site.Sql("insert into blogs (blogtitle,blogtypeid,bloginfo,bloguser,blogor) select 'old'||value," + type + ",'b','" + name + "',1 from generate_series(1,30)");
        string id = Add(m, type, "d" + U(), ("upfile1", "a.zip", Gif), ("upfile2", "b.png", Gif));
        Assert.Equal(30, Regex.Matches(m.Html, "user_editblog.aspx\\?blogid=").Count);
        Assert.DoesNotContain(other, m.Html);
        // The closing bracket in >old1< keeps old10 to old19 from matching.
        Assert.DoesNotContain(">old1<", m.Html);
        Assert.Contains(">old1<", m.Get("/user/user_adminblog.aspx?page=2"));
        // blogupfile joins several uploads with |. Here it holds two files, both under upfile.
        var files = site.Sql("select blogupfile from blogs where blogid=" + id).Split('|').Select(f => Path.Combine(site.Dir, "upfile", f)).ToArray();
        Assert.All(files, f => Assert.True(File.Exists(f)));
        m.Get("/user/user_adminblog.aspx");
        // The newest post is the one with the two files, and deleting it removes both from disk.
        m.Post(new(), null, Del(m));
        Assert.Equal("0", site.Sql("select count(*) from blogs where blogid=" + id));
        Assert.All(files, f => Assert.False(File.Exists(f)));
    }

    [Fact]
    public void Edit_post_opens_only_own_posts_saves_them_and_goes_back()
    {
        var m = site.Member("ed" + U());
        string type = Type(m), type2 = Type(m), title = "e" + U();
        string id = Add(m, type, title, ("upfile1", "a.gif", Gif));
        var x = site.Member("x" + U());
        x.Get("/user/user_editblog.aspx?blogid=" + id);   // another member's post
        // Another member's post id sends the browser to the nourl message, both on opening and on
        // posting.
        Assert.Equal("../message.aspx?mess=nourl", x.Redirect);
        x.Post(new() { ["blogtitle"] = "x's", ["blogtypeid"] = type, ["bloginfo"] = "x" }, "Submit1");
        Assert.Equal("../message.aspx?mess=nourl", x.Redirect);
        Assert.Equal(title, site.Sql("select blogtitle from blogs where blogid=" + id));
        // The first upload's path is recorded so its removal can be checked once an edit replaces
        // it.
        string oldfile = Path.Combine(site.Dir, "upfile", site.Sql("select blogupfile from blogs where blogid=" + id));
        m.Get("/user/user_editblog.aspx?blogid=" + id);
        // The edit form opens filled with the post's title, category and body.
        Assert.Equal(new[] { title, type, "body " + title }, new[] { "blogtitle", "blogtypeid", "bloginfo" }.Select(f => m.Fields()[f]));
        // README has no extension, so the edit is refused with the upload-type alert.
        m.Post(new(), "Submit1", null, ("upfile1", "README", Gif));
        Assert.Equal("上传的文件格式只能是.jpg|.gif|.png|.rar|.zip!", m.Alert);
        m.Get("/user/user_editblog.aspx?blogid=" + id);
        m.Post(new() { ["blogtitle"] = title + "x", ["blogtypeid"] = type2, ["bloginfo"] = "<b>new</b>" }, "Submit1", null, ("upfile1", "n.jpg", Gif));
        Assert.Equal("user_adminblog.aspx", m.Redirect);
        var row = site.Sql("select blogtitle||'|'||blogtypeid||'|'||bloginfo||'|'||blogupfile from blogs where blogid=" + id).Split('|');
        // The body is stored HTML-encoded, while the title and category are stored as given.
        Assert.Equal(new[] { title + "x", type2, "&lt;b&gt;new&lt;/b&gt;" }, row[..3]);
        Assert.EndsWith(".jpg", row[3]);
        Assert.False(File.Exists(oldfile));   // the upload it replaced is gone
        m.Get("/user/user_editblog.aspx?blogid=" + id);
        // Submit2 answers with a script that goes back two history entries.
        Assert.Contains("history.go(-2)", m.Post(new(), "Submit2"));
    }

    [Fact]
    public void Edit_profile_shows_and_saves_the_member_details()
    {
        string name = "pro" + U();
        var m = site.Member(name);
        m.Get("/user/user_edituser.aspx");
        // The email field opens with the address site.Member registered for this name.
        Assert.Equal(name + "@example.com", m.Fields()["useremail"]);
        var values = new Dictionary<string, string> { ["useremail"] = "n@x.org", ["usersite"] = "http://x.org", ["userurl"] = "http://x.org/me.gif", ["usershow"] = "about me" };
        m.Post(values, "Submit1");
        Assert.Equal("修改会员信息成功！", m.Alert);
        m.Follow();
        Assert.All(values, v => Assert.Equal(v.Value, m.Fields()[v.Key]));
    }

    [Fact]
    public void Settings_page_shows_web_config_and_saves_it_back_for_the_site_to_use()
    {
        string config = Path.Combine(site.Dir, "Web.config");   // an owner's note in the file does not stop the save
        var time = File.GetLastWriteTimeUtc(config);   // kept, so that Global.asax does not restart for it
        File.WriteAllText(config, File.ReadAllText(config).Replace("<connectionStrings>", "<connectionStrings>\n    <!-- 站点设置 -->"));
        // The old write time is restored after the edit, so the comment is added without the
        // change triggering a restart.
        File.SetLastWriteTimeUtc(config, time);
        var a = site.Admin();
        a.Get("/admin/admin_editconfig.aspx");
        var old = new[] { "website", "cleanword", "uptype", "upsize", "pagecount", "yanblog" }.ToDictionary(f => f, f => a.Fields()[f]);
        // These are the default settings the rest of the suite relies on, and the finally block
        // puts them back.
        Assert.Equal(new[] { "QuameTro博客", "傻瓜|笨蛋", ".jpg|.gif|.png|.rar|.zip", "500", "10", "1" }, old.Values);
        string name = "站" + U();
        try
        {
            Config(new() { ["website"] = name, ["upsize"] = "1" });
            Assert.Contains("<add name=\"website\" connectionString=\"" + name + "\" />", File.ReadAllText(config));
            Assert.Contains("管理登录---" + name + "_Powered", site.Browser().Get("/admin/login.aspx"));
            var m = site.Member("cfg" + U());
            // upsize is 1, and the 2048-byte file is over 1 K, so the post is refused with that
            // limit in the alert.
            m.Post(new() { ["blogtitle"] = "big", ["blogtypeid"] = Type(m), ["bloginfo"] = "b" }, "Submit1", null, ("upfile1", "big.zip", new byte[2048]));
            Assert.Equal("上传的文件不能大于 1 K!", m.Alert);
        }
        finally { Config(old); }
    }

    [Fact]
    public void Approval_lists_waiting_posts_and_approves_or_deletes_the_checked_ones()
    {
        var m = site.Member("wait" + U());
        string type = Type(m), t1 = "w" + U(), t2 = "w" + U(), id1, id2;
        // With yanblog at 0, new posts wait for approval. The finally block sets it back to 1 even
        // if adding fails.
        Config(new() { ["yanblog"] = "0" });
        try { id1 = Add(m, type, t1); id2 = Add(m, type, t2); }
        finally { Config(new() { ["yanblog"] = "1" }); }
        Assert.Contains("验证", m.Html);   // the member's list marks it waiting
        Assert.DoesNotContain(t1, site.Browser().Get("/default.htm"));
        var a = site.Admin();
        // The approval page has a hidden field named P plus blogid for each post, where P is a
        // per-row prefix. The checkbox for that row is P plus xuan. The page is fetched again on
        // each call.
        string Box(string id) => Regex.Match(a.Get("/admin/admin_yanblog.aspx"), "name=\"([^\"]*)blogid\"[^>]*value=\"" + id + "\"").Groups[1].Value + "xuan";
        string box = Box(id1);
        Assert.Contains(t2, a.Html);
        // Submit1 approves the checked post, so it then appears on the home page.
        a.Post(new() { [box] = "on" }, "Submit1");
        Assert.Contains(t1, site.Browser().Get("/default.htm"));
        // Submit2 deletes the checked post. The already approved t1 has left the waiting list.
        a.Post(new() { [Box(id2)] = "on" }, "Submit2");
        Assert.DoesNotContain(t1, a.Html);
        Assert.Equal("0", site.Sql("select count(*) from blogs where blogid=" + id2));
    }
}
