/*
 * Shows and updates the contact fields of the logged-in user's row in users. First load fills
 * email, site, url and self-description from the database, and submit writes the encoded values
 * back for the username taken from the cookie. Unlike the other user pages, a missing cookie leads
 * to message.aspx with mess=noroles instead of the login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class user_user_edituser : System.Web.UI.Page
{
    protected HtmlInputText username;
    protected HtmlInputText useremail;
    protected HtmlInputText usersite;
    protected HtmlInputText userurl;
    protected HtmlTextArea usershow;
    Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["username"] == null)   //cookies如果为空处理
            {
                Jscript.Url("../message.aspx?mess=noroles");
                //页面加载刷新
            }
            else
            {
                //文本赋值数据库默认
                string username1 = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value)).Replace("'", "''");
                // The visible username field shows the decoded cookie value without quote
                // doubling; submit ignores this field and takes the name from the cookie again.
                username.Value = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value));
                conn1.Xiandatadr("select useremail,usersite,userurl,usershow from users where username='" + username1 + "'");
                // With a while loop, the last of several rows sharing the name would win; when no
                // row matches, the fields keep the values from the markup.
                while (conn1.dr.Read())
                {
                    useremail.Value = conn1.dr[0].ToString();
                    usersite.Value = conn1.dr[1].ToString();
                    userurl.Value = conn1.dr[2].ToString();
                    usershow.Value = conn1.dr[3].ToString();

                }
                conn1.dr.Close();//调用中段读取后关闭，
                conn1.conn.Close();
            }
        }
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        // Submit expects the "username" cookie to be present, since its value picks the row to
        // update.
        string username1 = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value)).Replace("'", "''");
        string useremail1 = Clean.Encode(useremail.Value.ToString());
        string usersite1 = Clean.Encode(usersite.Value.ToString());
        string userurl1 = Clean.Encode(userurl.Value.ToString());
        string usershow1 = Clean.Encode(usershow.Value.ToString());


        conn1.Cmd("update users set useremail='" + useremail1 + "',usersite='" + usersite1 + "',userurl='" + userurl1 + "',usershow='" + usershow1 + "' where username='" + username1 + "'");
        Jscript.Alert("修改会员信息成功！");
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
}
