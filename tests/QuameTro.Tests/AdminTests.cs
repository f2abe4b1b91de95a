/*
 * Drives the blog's admin pages through Browser clients against the installed site shared by the
 * "site" test collection. It checks admin login, the refusal of unsigned or member cookies,
 * dashboard counts, categories, adding, listing, deleting and editing posts. Results are read from
 * alert text, redirects, page HTML and form fields. They are then checked against direct SQL
 * through site.Sql and against files under the site's upfile folder. AddBlog, Listed and Target
 * hold the shared steps: filling the add-post form, finding a post's id and attachment in the
 * admin list by title, and picking a post's delete postback target.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace QuameTro.Tests;

[Collection("site")]
public class AdminTests(InstalledSite site)
{
    /// <summary>
    /// A thousand zero bytes serve as upload content, because the tests only compare the stored
    /// bytes with what was sent.
    /// </summary>
    static readonly byte[] Jpg = new byte[1000];

    /// <summary>
    /// Loads the add-post form first so the post goes to that form, then submits title, category id
    /// and an HTML body built from the title. files are (field, file name, bytes) triples, and the
    /// result is whatever Post returns.
    /// </summary>
    static string AddBlog(Browser b, string title, string type, params (string, string, byte[])[] files)
    {
        b.Get("admin_addblog.aspx");
        return b.Post(new() { ["blogtitle"] = title, ["blogtypeid"] = type, ["bloginfo"] = "<p>正文" + title + "</p>" }, "Submit1", null, files);
    }

    // The post's id and attachment as the post list (page 1 unless given) shows them.
    static (string id, string file) Listed(Browser b, string title, int page = 1)
    {
        b.Get("admin_adminblog.aspx?page=" + page);
        // Matches the title's info_N.htm link, then the first blogupfile input in the same table
        // row, since (?!</tr>) stops the lazy scan at the row's end. Group 1 is the id and group 2
        // the input's value, which is empty without a value attribute. The title is inserted
        // unescaped, so it must hold no regex metacharacters.
        var m = Regex.Match(b.Html, "info_(\\d+)\\.htm\" target=\"_blank\">" + title + "<(?:(?!</tr>).)*?name=\"[^\"]*blogupfile\"(?:[^>]*value=\"([^\"]*)\")?", RegexOptions.Singleline);
        return m.Success ? (m.Groups[1].Value, m.Groups[2].Value) : (null, null);
    }

    /// <summary>
    /// Takes the first __doPostBack target after the first blogid=id in the page. &amp;#39; is the
    /// HTML-encoded quote around the control name.
    /// </summary>
    static string Target(string html, string id) =>
        Regex.Match(html, "blogid=" + id + "\".*?__doPostBack\\(&#39;([^&]*)&#39;", RegexOptions.Singleline).Groups[1].Value;

    string Upfile(string file) => Path.Combine(site.Dir, "upfile", file);

    [Fact]
    public void Admin_login_needs_the_shown_code_and_the_right_password()
    {
        var b = site.Browser();
        // A wrong password must fail first. Then the call with the extra "x" argument must fail on
        // the verification code even with the right password, and it must set no adminuser cookie.
        b.Login("/admin/login.aspx", new() { ["adminuser"] = "admin", ["adminpass"] = "wrong" });
        Assert.Equal("用户名和密码不对，请重新输入！", b.Alert);
        b.Login("/admin/login.aspx", new() { ["adminuser"] = "admin", ["adminpass"] = "admin888" }, "x");
        Assert.Equal("验证码不对请填写正确！", b.Alert);
        Assert.Null(b.Cookie("adminuser"));
        b.Login("/admin/login.aspx", new() { ["adminuser"] = "admin", ["adminpass"] = "admin888" });
        Assert.Equal("admin_default.aspx", b.Redirect);
        Assert.NotEqual("admin", b.Cookie("adminuser"));   // signed, not the plain name
        Assert.DoesNotContain("location.href", b.Follow());
    }

    [Fact]
    public void Admin_pages_send_a_browser_without_a_signed_admin_cookie_to_noroles_and_ignore_its_posts()
    {
        var b = site.Browser();
        var forged = site.Browser();
        forged.Cookies.Add(new Uri(site.Url), new System.Net.Cookie("adminuser", "admin"));
        var member = site.Member("admin");   // a member's signed cookie of the same name is no admin's
        member.Cookies.Add(new Uri(site.Url), new System.Net.Cookie("adminuser", member.Cookie("username")));
        // Every admin page is fetched by three clients: one with no cookie, one with a plain-text
        // adminuser cookie, and one with a member's signed cookie stored under the admin cookie
        // name. All three must get the noroles redirect script.
        foreach (var page in new[] { "admin_default.aspx", "default.aspx", "admin_addtype.aspx", "admin_addblog.aspx", "admin_adminblog.aspx", "admin_editblog.aspx?blogid=1" })
            foreach (var x in new[] { b, forged, member })
            {
                x.Get("/admin/" + page);
                Assert.Contains("location.href='../message.aspx?mess=noroles'", x.Html);
            }
        // The notice file is read before the post so the test can show the unauthorised post left
        // it unchanged.
        string file = Path.Combine(site.Dir, "txt/gg/gg.txt"), old = File.ReadAllText(file);
        var a = site.Admin();
        a.Get("admin_addgg.aspx");
        (b.Html, b.Page) = (a.Html, a.Page);   // the notice form, posted without the cookie
        b.Post(new() { ["TextArea1"] = "没登录" }, "Submit1");
        Assert.Equal("../message.aspx?mess=noroles", b.Redirect);
        Assert.Equal(old, File.ReadAllText(file));
    }

    [Fact]
    public void Landing_page_shows_the_admin_menu()
    {
        var html = site.Admin().Get("default.aspx");
        Assert.DoesNotContain("location.href", html);
        Assert.Contains("<a href=\"admin_adminblog.aspx\">", html);
    }

    [Fact]
    public void Dashboard_counts_and_recalibrates_the_sums()
    {
        var b = site.Admin();
        b.Get("admin_default.aspx");
        string Label(string id) => Regex.Match(b.Html, "id=\"" + id + "\">(\\d+)<").Groups[1].Value;
        string counts = Label("usersum") + "|" + Label("blogsum") + "|" + Label("replysum");
        Assert.Equal(site.Sql("select (select count(*) from users),(select count(*) from blogs),(select count(*) from replys)"), counts);
        // Overwriting the sums with 999 means only the recalibrate post can bring back the counts
        // read earlier, and those counts were already checked against count(*).
        site.Sql("update sums set sumuser=999,sumblog=999,sumreply=999 where sumid=1");
        b.Post(new(), "Submit1");
        Assert.Equal("校正统计成功！", b.Alert);
        Assert.Equal(counts, site.Sql("select sumuser,sumblog,sumreply from sums where sumid=1"));
    }

    [Fact]
    public void Categories_are_added_edited_and_deleted_unless_they_hold_posts()
    {
        var b = site.Admin();
        // 类甲 gets a post, so its later deletion must be refused; 类乙 stays empty and must be
        // deletable.
        string full = Site.AddType(b, "类甲"), empty = Site.AddType(b, "类乙");
        AddBlog(b, "分类里的文章", full);
        b.Get("admin_addtype.aspx");
        // Finds the Repeater row prefix, Repeater1$ctl followed by digits, whose typename1 input
        // holds the given name. Field and button names are built from that prefix, so rows are
        // looked up again after each change.
        string Row(string name) => Regex.Match(b.Html, "name=\"(Repeater1\\$ctl\\d+)\\$typename1\"[^>]*value=\"" + name + "\"").Groups[1].Value;
        string row = Row("类甲");
        b.Post(new() { [row + "$typename1"] = "类丙", [row + "$typeorder1"] = "7" }, row + "$edit");
        // Follow loads the page the post led to, so Row and Fields read the updated list.
        b.Follow();
        Assert.Equal("7", b.Fields()[Row("类丙") + "$typeorder1"]);
        b.Post(new(), Row("类丙") + "$del");
        Assert.Equal("此分类下有数据，无法删除！", b.Alert);
        b.Follow();
        b.Post(new(), Row("类乙") + "$del");
        b.Follow();
        Assert.Contains("value=\"类丙\"", b.Html);
        Assert.DoesNotContain("value=\"类乙\"", b.Html);
    }

    [Fact]
    public void Add_post_stores_its_upload_by_month_and_refuses_bad_files()
    {
        var b = site.Admin();
        string type = Site.AddType(b, "附件类");
        AddBlog(b, "带附件", type, ("upfile1", "pic.jpg", Jpg));
        Assert.Equal("添加文章内容成功，点击确定继续！", b.Alert);
        Assert.Contains("enctype=\"multipart/form-data\"", b.Html);
        var (_, file) = Listed(b, "带附件");
        // Uploads go under year/month/, with the month unpadded as DateTime.Month gives it.
        Assert.StartsWith(DateTime.Now.Year + "/" + DateTime.Now.Month + "/", file);
        Assert.EndsWith(".jpg", file);
        Assert.Equal(Jpg, File.ReadAllBytes(Upfile(file)));

        AddBlog(b, "坏扩展名", type, ("upfile1", "run.exe", Jpg));
        Assert.Equal("上传的文件格式只能是.jpg|.gif|.png|.rar|.zip!", b.Alert);
        // 501 KB is just over the 500 K limit named in the alert.
        AddBlog(b, "太大了", type, ("upfile1", "big.jpg", new byte[501 * 1024]));
        Assert.Equal("上传的文件不能大于 500 K!", b.Alert);
        Assert.Null(Listed(b, "坏扩展名").id);
        Assert.Null(Listed(b, "太大了").id);
    }

    [Fact]
    public void Post_list_pages_by_30_and_deletes_posts_without_replies()
    {
        var b = site.Admin();
        string type = Site.AddType(b, "列表类");
        AddBlog(b, "要删的", type, ("upfile1", "a.zip", Jpg));
        // After thirty newer posts, 要删的 must appear on page 2 and no longer on page 1, so the list
        // holds 30 posts per page.
        for (int i = 0; i < 30; i++) AddBlog(b, "填充" + i, type);
        var (id, file) = Listed(b, "要删的", 2);
        Assert.True(File.Exists(Upfile(file)));
        Assert.Null(Listed(b, "要删的").id);
        // The page count is the ceiling of count/30: for example, 61 posts give (61 + 29) / 30 = 3
        // pages.
        int pages = (int.Parse(site.Sql("select count(*) from blogs")) + 29) / 30;
        Assert.Contains("pager('admin_adminblog.aspx?',1," + pages + ")", b.Html);

        b.Get("admin_adminblog.aspx?page=2");
        // The post sends no button, only the delete event target that Target picked out for this
        // id.
        b.Post(new(), null, Target(b.Html, id));
        Assert.Null(Listed(b, "要删的", 2).id);
        // Deleting the post must also remove its uploaded file.
        Assert.False(File.Exists(Upfile(file)));

        site.Member("admin");
        AddBlog(b, "有回复的", type);
        string replied = Listed(b, "有回复的").id;
        // Posts a reply on the public info page, so the post now has a reply and its deletion must
        // be refused.
        site.Browser().Login("info_" + replied + ".htm", new() { ["replyuser"] = "路人", ["replyinfo"] = "回复一下" });
        b.Get("admin_adminblog.aspx");
        b.Post(new(), null, Target(b.Html, replied));
        Assert.Equal("此主题下有数据，无法删除，请先删除回复！", b.Alert);
        Assert.NotNull(Listed(b, "有回复的").id);
    }

    [Fact]
    public void Edit_post_shows_its_values_saves_them_and_replaces_the_upload()
    {
        var b = site.Admin();
        string type = Site.AddType(b, "编辑类"), other = Site.AddType(b, "编辑类二");
        AddBlog(b, "改前标题", type, ("upfile1", "old.gif", Jpg));
        var (id, old) = Listed(b, "改前标题");
        b.Get("admin_editblog.aspx?blogid=" + id);
        var f = b.Fields();
        Assert.Contains("enctype=\"multipart/form-data\"", b.Html);
        Assert.Equal(("改前标题", type, "<p>正文改前标题</p>", old), (f["blogtitle"], f["blogtypeid"], f["bloginfo"], f["blogupfile"]));
        // README has no extension, so the format check rejects the upload, and the rejected title
        // must not be saved.
        b.Post(new() { ["blogtitle"] = "无点" }, "Submit1", null, ("upfile1", "README", Jpg));
        Assert.Equal("上传的文件格式只能是.jpg|.gif|.png|.rar|.zip!", b.Alert);
        // Reloads the edit form so the next post starts from the saved values, not from the
        // rejected post's reply.
        b.Get("admin_editblog.aspx?blogid=" + id);
        b.Post(new() { ["blogtitle"] = "改后标题", ["blogtypeid"] = other, ["bloginfo"] = "新正文" }, "Submit1", null, ("upfile1", "new.png", new byte[] { 1, 2 }));
        Assert.Equal("修改文章内容成功，点击确定继续！", b.Alert);
        Assert.Equal("admin_adminblog.aspx", b.Redirect);
        // Saving with a new upload must delete the old file.
        Assert.False(File.Exists(Upfile(old)));
        b.Get("admin_editblog.aspx?blogid=" + id);
        f = b.Fields();
        Assert.Equal(("改后标题", other, "新正文"), (f["blogtitle"], f["blogtypeid"], f["bloginfo"]));
        Assert.EndsWith(".png", f["blogupfile"]);
        Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Upfile(f["blogupfile"])));
        // Submit2 must answer with a script that goes back two pages.
        b.Post(new(), "Submit2");
        Assert.Contains("history.go(-2)", b.Html);
    }
}
