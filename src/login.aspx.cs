/*
 * Signs a member in after a four-digit code check by matching the name and the MD5 hash of the
 * password against the users table. A match writes a protected username cookie and passes
 * user/user_default.aspx to Jscript.Url. Otherwise an alert is shown and the page's own URL is
 * passed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class login : System.Web.UI.Page
{
    protected HtmlInputText username;
    protected HtmlInputPassword userpass;
    protected HtmlInputText yan;
    protected Label yanzenma;
    private Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            Random random = new Random();
            // Random.Next excludes its upper bound, so codes run from 1000 to 9998, and the Label
            // keeps this value in view state for the submit check.
            yanzenma.Text = random.Next(1000, 9999).ToString();
        }
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        string username = Clean.Encode(this.username.Value).ToString();
        string userpass = FormsAuthentication.HashPasswordForStoringInConfigFile("" + Clean.Encode(this.userpass.Value).ToString() + "", "md5");
        if (this.yan.Value != yanzenma.Text)
        {
            Jscript.Alert("验证码不对请填写正确！");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
            return;
        }
        // Single quotes in the name are doubled before it goes into the SQL text, so a'b becomes
        // a''b inside the literal.
        if (conn1.yanlogin("select username,userpass from users where username='" + username.Replace("'", "''") + "' and userpass='" + userpass + "'") == true)
        {
            conn1.dr.Close();
            conn1.conn.Close();
            HttpCookie cookie = new HttpCookie("username");
            // Same scheme as the admin cookie but with the purpose "username", so each cookie can
            // be unprotected only with its own purpose.
            cookie.Value = HttpServerUtility.UrlTokenEncode(MachineKey.Protect(System.Text.Encoding.UTF8.GetBytes(Server.UrlEncode(username.ToString())), "username")); //签名，Global.asax验证后读回
            Response.Cookies.Add(cookie);
            Jscript.Url("user/user_default.aspx");
        }
        else
        {
            conn1.dr.Close();
            conn1.conn.Close();
            Jscript.Alert("用户名和密码不对，请重新输入！");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
        }
    }
}
