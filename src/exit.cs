/*
 * Logs a visitor out by overwriting a login cookie and then sending the browser to the message
 * page. The "exit" query value picks the cookie: "admin" clears "adminuser" and "username" clears
 * "username". Any other value, or no value at all, leads to the "noroles" notice instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class exit : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            //登录退出处理
            if (Request.QueryString["exit"] != null)
            {
                if (Request.QueryString["exit"].ToString() == "admin")
                {
                    HttpCookie adminck = new HttpCookie("adminuser");
                    adminck.Value = "";
                    // An empty value with an expiry a year in the past makes the browser drop the
                    // stored cookie. The member branch below uses the same pattern.
                    adminck.Expires = DateTime.Now.AddYears(-1);
                    //Cookie超时值        
                    Response.Cookies.Add(adminck);
                    Jscript.Url("message.aspx?mess=exitlogin");
                }
                else if (Request.QueryString["exit"].ToString() == "username")
                {
                    HttpCookie usernameck = new HttpCookie("username");
                    usernameck.Value = "";
                    usernameck.Expires = DateTime.Now.AddYears(-1);
                    //Cookie超时值        
                    Response.Cookies.Add(usernameck);
                    Jscript.Url("message.aspx?mess=exitlogin");
                }
                else
                {
                    Jscript.Url("message.aspx?mess=noroles");
                }
            }
            else
            {
                Jscript.Url("message.aspx?mess=noroles");
            }
        }
    }
}
