/*
 * Registers a member. Every field passes through Clean.Encode and the password is then MD5-hashed
 * before the name is looked up. A taken name shows an alert through the label. Otherwise one batch
 * inserts the user with the client address and raises sumuser, and the browser moves to the login
 * page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public class reguser : System.Web.UI.Page
{
    protected HtmlInputText username;
    protected HtmlInputPassword userpass;
    protected HtmlInputPassword reuserpass;
    protected HtmlInputText useremail;
    protected HtmlInputText usersite;
    protected HtmlInputText userurl;
    protected HtmlTextArea usershow;
    protected HtmlInputSubmit Submit1;
    protected Label message;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    private Conn conn1 = new Conn();

    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //注册处理
        string rname = Clean.Encode(this.username.Value.ToString());
        //正则处理提交代码
        string rpass = FormsAuthentication.HashPasswordForStoringInConfigFile("" + Clean.Encode(this.userpass.Value).ToString() + "", "md5");
        string remail = Clean.Encode(this.useremail.Value.ToString());
        string rsite = Clean.Encode(this.usersite.Value.ToString());
        string rurl = Clean.Encode(this.userurl.Value.ToString());
        string rshow = Clean.Encode(this.usershow.Value.ToString());
        string rip = Request.UserHostAddress.ToString();
            // yanreg leaves its reader and connection open, so both branches close them first. Cmd
            // then opens a fresh connection for the insert.
            if (conn1.yanreg("select username from users where username='" + rname + "'") == true)
            {
                conn1.dr.Close();
                conn1.conn.Close();
                this.message.Text = "<Script language='JavaScript'>alert('此用户名已经被注册，请重新填写一个新的');</Script>";
            }
            else
            {
                conn1.dr.Close();
                conn1.conn.Close();
                conn1.Cmd("insert into users (username,userpass,useremail,usersite,userurl,usershow,userip) values ('" + rname + "','" + rpass + "','" + remail + "','" + rsite + "','" + rurl + "','" + rshow + "','" + rip + "');update sums set sumuser=sumuser+1 where sumid=1");
                // The alert shows the name as typed, while the stored name is the encoded one; for
                // example, "a<b" is saved as "a&lt;b".
                Jscript.Alert("会员：" + this.username.Value + " 注册成功，点击确定登录！");
                Jscript.Url("login.aspx");
            }
    }
}
