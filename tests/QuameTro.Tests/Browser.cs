using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace QuameTro.Tests;

// Fills and posts back Web Forms pages as a browser would, keeping cookies.
public sealed class Browser
{
    public readonly CookieContainer Cookies = new();
    readonly HttpClient http;
    public Uri Page;
    public string Html = "";

    public Browser(string root)
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { BaseAddress = new Uri(root) };
        Page = http.BaseAddress;
    }

    public string Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Page, url)));

    // Posts the current page's form: its fields as shown, then the values given (null leaves a field out), then the button pressed
    // (or, for a LinkButton, its name as __EVENTTARGET); files make it a multipart post.
    public string Post(Dictionary<string, string> values, string button = null, string target = null, params (string name, string file, byte[] data)[] files)
    {
        var form = Fields();
        foreach (var v in values) if (v.Value == null) form.Remove(v.Key); else form[v.Key] = v.Value;
        if (button != null) form[button] = "submit";
        if (target != null) form["__EVENTTARGET"] = target;
        string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        HttpContent body = new FormUrlEncodedContent(form);
        if (files.Length > 0)
        {
            var multi = new MultipartFormDataContent();
            foreach (var f in form) multi.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files)
            {
                var file = new ByteArrayContent(f.data);
                file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                multi.Add(file, f.name, f.file);
            }
            body = multi;
        }
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(Page, action)) { Content = body });
    }

    // What the page's form would send: inputs, checked boxes, text areas and selected options.
    public Dictionary<string, string> Fields()
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
        {
            string name = Attr(m.Value, "name"), type = Attr(m.Value, "type") ?? "text";
            if (name == null || type == "submit" || type == "file" || type == "button" || (type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
            form[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value.StartsWith("\r\n") ? m.Groups[2].Value.Substring(2) : m.Groups[2].Value);
        foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var chosen = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>");
            if (!chosen.Success) chosen = Regex.Match(m.Groups[2].Value, "<option[^>]*>");
            if (chosen.Success) form[m.Groups[1].Value] = Attr(chosen.Value, "value");
        }
        return form;
    }

    // Where Jscript.Url sends the browser (its JavaScript string read back), and what Jscript.Alert says.
    public string Redirect => WebUtility.HtmlDecode(Regex.Unescape(Regex.Match(Html, "location.href='([^']*)'").Groups[1].Value));
    public string Alert => Regex.Match(Html, @"alert\([""']([^""']*)[""']\)").Groups[1].Value;
    public string Follow() => Get(Redirect);

    public string Cookie(string name) => Cookies.GetCookies(Page)[name]?.Value;

    // A login form with the code shown on the page typed into yan.
    public string Login(string url, Dictionary<string, string> values, string code = null)
    {
        Get(url);
        values["yan"] = code ?? Regex.Match(Html, "id=\"yanzenma\">(\\d+)<").Groups[1].Value;
        return Post(values, "Submit1");
    }

    static string Attr(string tag, string name)
    {
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    string Send(HttpRequestMessage request)
    {
        var response = http.Send(request);
        Page = response.RequestMessage.RequestUri;
        return Html = response.Content.ReadAsStringAsync().Result;
    }
}
