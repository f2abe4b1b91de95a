/*
 * Shows the logged-in user's article count and the total replies across those articles, read with
 * two queries against blogs for the cookie's username.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class user_user_default : System.Web.UI.Page
{
    Conn conn1 = new Conn();
    protected int _myblogsum;
    protected int _myreplysum;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["username"] == null)   //cookies如果为空处理
            {
                Jscript.Url("../login.aspx");
            }
            else
            {
                string username = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value)).Replace("'", "''");
                _myblogsum = conn1.Count("select count(blogid) from blogs where bloguser='" + username + "'");   //发表主题统计

                // The sum query runs only when the user has articles, because SUM over no rows
                // yields NULL in SQL; with zero articles the reply total is set to 0 directly.
                if (_myblogsum > 0)    //判断
                {
                    _myreplysum = conn1.Count("select sum(blogreplysum) from blogs where bloguser='" + username + "'");//发表回复统计
                }
                else
                {
                    _myreplysum = 0;//回复最主要是发表主题回复总数
                }

            }
        }
    }
}
