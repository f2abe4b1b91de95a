/*
 * Guards the user menu control: a request without a "username" cookie is sent to the login page
 * and the response is ended; otherwise the decoded cookie value is exposed to the markup as
 * _username.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class user_user_menu : System.Web.UI.UserControl
{
    protected string _username;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Cookies["username"] == null)   //cookies如果为空处理
        {
            Jscript.Url("../login.aspx");           //页面加载刷新
            Response.End();   //回发也到此为止，页面的按钮事件不再执行
        }
        else
        {
            _username = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value));
        }
    }
}
