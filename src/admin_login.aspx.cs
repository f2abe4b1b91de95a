/*
 * Signs an admin in by first checking a four-digit code, then matching the name and the MD5 hash
 * of the password against the admins table with a parameterized query. A match writes an adminuser
 * cookie holding the protected, URL-encoded name and passes admin_default.aspx to Jscript.Url. A
 * mismatch shows an alert and passes the page's own URL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Cryptography;

public partial class admin_login : System.Web.UI.Page
{
    protected HtmlInputText adminuser;
    protected HtmlInputPassword adminpass;
    protected HtmlInputText yan;
    protected Label yanzenma;
    private Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        //生成4位随机验证码
        if (!Page.IsPostBack)
        {
            Page.Title = "管理登录---" + Powered.website;
            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomBytes);
            }
            // Four random bytes form a UInt32, and % 8999 gives 0 to 8998, so codes run from 1000
            // to 9998, e.g. 20000 % 8999 = 2002 gives 3002. The Label keeps this Text in view
            // state, and the submit handler compares the typed code against it on postback.
            yanzenma.Text = (1000 + BitConverter.ToUInt32(randomBytes, 0) % 8999).ToString();
        }
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        string admins = Clean.Encode(adminuser.Value).ToString();
        string adminpsd = Clean.Encode(adminpass.Value).ToString();
        // The hash is taken of the Clean.Encode output, so stored adminpass values must be the
        // hash of that same encoded form.
        string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(adminpsd, "md5");
        //验证码
        if (yan.Value != yanzenma.Text) //验证码
        {
            Jscript.Alert("验证码不对请填写正确！");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
            return;
        }
        //验证是否管理系统用户
        conn1.ConnOpen();
        conn1.conn.Open();
        conn1.comm = new SqlCommand("select adminuser,adminpass from admins where adminuser=@adminuser and adminpass=@adminpass", conn1.conn);
        conn1.comm.Parameters.AddWithValue("@adminuser", admins);
        conn1.comm.Parameters.AddWithValue("@adminpass", pwd);
        SqlDataReader reader = conn1.comm.ExecuteReader();
        // Only whether a first row exists matters; the reader and connection are closed before any
        // cookie is written.
        bool found = reader.Read();
        reader.Close();
        conn1.conn.Close();

        if (found)
        {
            //保存用户到cookie
            HttpCookie cook = new HttpCookie("adminuser");
            // The UTF-8 bytes of the URL-encoded name are protected with the purpose "adminuser"
            // and turned into URL-safe text. Reading the value back needs MachineKey.Unprotect
            // with the same purpose.
            cook.Value = HttpServerUtility.UrlTokenEncode(MachineKey.Protect(System.Text.Encoding.UTF8.GetBytes(Server.UrlEncode(admins.ToString())), "adminuser")); //签名，Global.asax验证后读回
            Response.Cookies.Add(cook);
            //保存结束
            Jscript.Url("admin_default.aspx");
        }
        else
        {

            Jscript.Alert("用户名和密码不对，请重新输入！");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
        }
    }
}
