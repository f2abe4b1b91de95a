/*
 * Drives the administrator tool pages of an installed site through Browser sessions and checks the
 * HTML they return along with the files and database rows they change. Each test that edits a
 * shared file reads its content first and writes it back in a finally block, so later tests in the
 * "site" collection still find the original. Uploads use Browser.Post's multipart path. Post
 * always fills the form from the current Html, so after a response that only carries an alert or a
 * location.href script, the test calls Follow to get back to a page with a form before it posts
 * again.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace QuameTro.Tests;

// The admin's tool pages: administrators, notice, slideshow, links, backup, theme.
[Collection("site")]
public class AdminToolsTests(InstalledSite site)
{
    [Fact]
    public void Admin_added_with_md5_password_can_log_in_and_is_deleted_from_the_list()
    {
        var a = site.Admin();
        Assert.Contains(">admin</option>", a.Get("admin_addadmin.aspx"));
        a.Post(new() { ["adminuser"] = "boss2", ["adminpass"] = "pw2024", ["readminpass"] = "pw2024" }, "Submit1");
        // The option value of the new administrator is its id. Submit2 later takes that id as the
        // ListBox1 selection to delete.
        string id = Regex.Match(a.Follow(), "<option value=\"(\\d+)\">boss2</option>").Groups[1].Value;
        Assert.NotEqual("", id);
        // The password is stored as upper-case hex of the MD5 of its UTF-8 bytes, which is the
        // form Convert.ToHexString produces.
        Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("pw2024"))), site.Sql("select adminpass from admins where adminuser='boss2'"));
        // A new Browser has its own cookie container, so this login does not share the signed-in
        // admin's session.
        var other = site.Browser();
        other.Login("admin/login.aspx", new() { ["adminuser"] = "boss2", ["adminpass"] = "pw2024" });
        Assert.Equal("admin_default.aspx", other.Redirect);
        // The followed admin home page must render without a script that sends the browser
        // elsewhere.
        Assert.DoesNotContain("location.href", other.Follow());

        a.Post(new() { ["ListBox1"] = id }, "Submit2");
        Assert.DoesNotContain(">boss2<", a.Follow());
        other = site.Browser();
        other.Login("admin/login.aspx", new() { ["adminuser"] = "boss2", ["adminpass"] = "pw2024" });
        // Once the row is deleted, the same credentials only get the wrong-credentials alert.
        Assert.Equal("用户名和密码不对，请重新输入！", other.Alert);
    }

    [Fact]
    public void Notice_is_saved_and_shown_on_the_home_page()
    {
        // The notice file is read before the test so the finally block can restore it for other
        // tests.
        string file = Path.Combine(site.Dir, "txt/gg/gg.txt"), old = File.ReadAllText(file);
        var a = site.Admin();
        a.Get("admin_addgg.aspx");
        try
        {
            a.Post(new() { ["TextArea1"] = "<b>新公告 gg-77</b>" }, "Submit1");
            // The admin page shows the saved notice HTML-encoded inside its form. The home page
            // embeds the same markup raw.
            Assert.Contains("&lt;b&gt;新公告 gg-77&lt;/b&gt;", a.Follow());
            Assert.Contains("<b>新公告 gg-77</b>", site.Browser().Get("default.htm"));
        }
        finally { File.WriteAllText(file, old); }
    }

    [Fact]
    public void Notice_image_uploads_refuses_other_types_and_deletes_the_selected_file()
    {
        string dir = Path.Combine(site.Dir, "txt/gg/images");
        var a = site.Admin();
        Assert.Contains("enctype=\"multipart/form-data\"", a.Get("admin_addgg.aspx"));
        // Empty values plus one file turn the post into multipart/form-data, with Submit2 as the
        // pressed button.
        a.Post(new(), "Submit2", null, ("File1", "note7.png", new byte[] { 1, 2, 3 }));
        // An empty Alert means the response held no alert(...) call, so the upload was accepted.
        Assert.Equal("", a.Alert);
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "note7.png")));
        // The option values of the delete list are paths ending in the folder and file name. The
        // captured value is posted back as the ListBox1 selection.
        string path = Regex.Match(a.Follow(), "<option value=\"([^\"]*/note7\\.png)\"").Groups[1].Value;
        Assert.EndsWith("txt/gg/images/note7.png", path);
        a.Post(new(), "Submit2", null, ("File1", "pics/note8.png", new byte[] { 4 }));   // the client's folder is left out
        Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(dir, "note8.png")));
        // This second upload is removed directly so that only note7.png goes through the page's
        // delete.
        File.Delete(Path.Combine(dir, "note8.png"));
        // Follow reloads the form, because the upload response is not a page that Post can fill.
        a.Follow();

        // A name ending in .aspx is refused by its extension, and nothing is written.
        a.Post(new(), "Submit2", null, ("File1", "evil7.aspx", new byte[] { 1 }));
        Assert.Equal("上传的格式只能是 .jpg|.gif|.png|.rar|.zip !", a.Alert);
        Assert.False(File.Exists(Path.Combine(dir, "evil7.aspx")));
        a.Follow();
        // A name with no extension at all gets the same refusal.
        a.Post(new(), "Submit2", null, ("File1", "README", new byte[] { 1 }));
        Assert.Equal("上传的格式只能是 .jpg|.gif|.png|.rar|.zip !", a.Alert);

        a.Follow();
        // A null value makes Post drop ListBox1 from the form. The page then redirects to its own
        // address and deletes nothing.
        a.Post(new() { ["ListBox1"] = null }, "Submit3");   // nothing selected
        Assert.Equal(a.Page.AbsoluteUri, a.Redirect);
        a.Follow();
        a.Post(new() { ["ListBox1"] = path }, "Submit3");
        Assert.False(File.Exists(Path.Combine(dir, "note7.png")));
        Assert.DoesNotContain("note7.png", a.Follow());
        // gg.gif, a file already in the folder, survives, so only the selected file is removed.
        Assert.True(File.Exists(Path.Combine(dir, "gg.gif")));
    }

    /// <summary>
    /// Each row gives the page, the text file it edits, its upload folder (with forward slashes, as
    /// in the option paths) and the page that shows the saved text.
    /// </summary>
    [Theory]
    [InlineData("admin_addflash.aspx", "txt/flash/pic.js", "txt/flash/pic", "txt/flash/pic.js")]
    [InlineData("admin_adminlink.aspx", "txt/link/link.txt", "txt/link", "default.htm")]
    public void Slideshow_and_links_pages_write_their_own_file_and_folder(string page, string text, string folder, string shownAt)
    {
        string file = Path.Combine(site.Dir, text), old = File.ReadAllText(file);
        var a = site.Admin();
        a.Get(page);
        // Trim lets the check ignore leading and trailing whitespace the page may not keep around
        // the file content.
        Assert.Contains(System.Net.WebUtility.HtmlEncode(old.Trim()), a.Html);
        try
        {
            a.Post(new() { ["TextArea1"] = "<i>own-" + page + "</i>" }, "Submit1");
            // Unlike the notice page's display, the file holds the text exactly as typed, not
            // encoded.
            Assert.Equal("<i>own-" + page + "</i>", File.ReadAllText(file));
            Assert.Contains("<i>own-" + page + "</i>", site.Browser().Get(shownAt));
        }
        finally { File.WriteAllText(file, old); }
        // The page is reloaded after the finally block so the upload part posts from a fresh form.
        a.Get(page);
        a.Post(new(), "Submit2", null, ("File1", "up/own8.zip", new byte[] { 8 }));   // the client's folder is left out
        Assert.True(File.Exists(Path.Combine(site.Dir, folder, "own8.zip")));
        string path = Regex.Match(a.Follow(), "<option value=\"([^\"]*/own8\\.zip)\"").Groups[1].Value;
        Assert.EndsWith(folder + "/own8.zip", path);
        a.Post(new() { ["ListBox1"] = path }, "Submit3");
        Assert.False(File.Exists(Path.Combine(site.Dir, folder, "own8.zip")));
        a.Follow();
        a.Post(new(), "Submit2", null, ("File1", "README", new byte[] { 8 }));
        // Only the start of the refusal alert is compared for both pages.
        Assert.StartsWith("上传的格式只能是", a.Alert);
        a.Follow();
        a.Post(new() { ["ListBox1"] = null }, "Submit3");
        Assert.Equal(a.Page.AbsoluteUri, a.Redirect);
    }

    [Fact]
    public void Backup_copies_the_database_to_app_data_and_says_when_it_cannot()
    {
        string data = Path.Combine(site.Dir, "App_Data");
        var a = site.Admin();
        a.Get("admin_backup.aspx");
        // The backups already present are recorded so the new one can be picked out by set
        // difference.
        var before = Directory.GetFiles(data, "*.bak");
        a.Post(new() { ["sql_name"] = "quametro" }, "Submit1");
        Assert.StartsWith("备份成功！", a.Alert);
        string bak = Assert.Single(Directory.GetFiles(data, "*.bak").Except(before));
        // The new file name is exactly 14 digits followed by .bak.
        Assert.Matches(@"^\d{14}\.bak$", Path.GetFileName(bak));
        // Opening the copy with the sqlite3 command-line tool and reading admin id 1 shows it is a
        // usable database, not just a file with the right name.
        var p = Process.Start(new ProcessStartInfo("sqlite3", new[] { bak, "select adminuser from admins where adminid=1" }) { RedirectStandardOutput = true });
        Assert.Equal("admin", p.StandardOutput.ReadToEnd().Trim());

        a.Follow();
        // With App_Data moved away, the backup has no target folder and the page must alert
        // failure. The finally block moves the folder back.
        Directory.Move(data, data + ".away");
        try
        {
            a.Post(new() { ["sql_name"] = "quametro" }, "Submit1");
            Assert.Equal("备份失败!", a.Alert);
        }
        finally { Directory.Move(data + ".away", data); }
    }

    [Fact]
    public void Theme_head_foot_and_member_head_are_edited_and_shown()
    {
        string theme = Path.Combine(site.Dir, "App_Themes/default");
        // The three theme files are kept by name so the finally block can write each one back.
        var old = new[] { "head.txt", "foot.txt", "userhead.txt" }.ToDictionary(f => f, f => File.ReadAllText(Path.Combine(theme, f)));
        var a = site.Admin();
        a.Get("admin_editthem.aspx");
        // Fields HTML-decodes text areas and drops one leading CRLF, so each area compares equal
        // to its file.
        Assert.Equal(old["head.txt"], a.Fields()["TextArea1"]);
        Assert.Equal(old["foot.txt"], a.Fields()["TextArea2"]);
        Assert.Equal(old["userhead.txt"], a.Fields()["TextArea3"]);
        try
        {
            a.Post(new() { ["TextArea1"] = old["head.txt"] + "<p>head-t9</p>", ["TextArea2"] = "<p>foot-t9</p>" + old["foot.txt"] }, "Submit1");
            string page = site.Browser().Get("login.aspx");
            Assert.Contains("<p>head-t9</p>", page);
            Assert.Contains("<p>foot-t9</p>", page);
            // Follow returns to the editor, so the Submit2 post uses a fresh form for the member
            // head.
            a.Follow();
            a.Post(new() { ["TextArea3"] = "<p>userhead-t9</p>" }, "Submit2");
            Assert.Contains("<p>userhead-t9</p>", site.Member("theme9").Get("user/user_default.aspx"));
        }
        finally
        {
            foreach (var f in old) File.WriteAllText(Path.Combine(theme, f.Key), f.Value);
        }
    }
}
