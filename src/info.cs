/*
 * Shows one blog post with its author's avatar and profile text, counts the view, and takes reader
 * replies. Page_Load reads blogid from the query string and runs one batch that selects the post
 * joined to its author and raises the post's heat value. It then fills the protected fields that
 * the page markup renders. Submit1_ServerClick checks the typed code against the four-digit number
 * in the label, stores the reply, raises the reply counters, and keeps the reply name in a cookie.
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

public class info : System.Web.UI.Page
{
    protected int _blogid;
    protected int _bloghot;//热值
    protected string _userurl;//头像
    protected string _usershow;//会员中心
    protected string _blogtitle;//标题
    protected string _bloginfo;//内容
    protected string _blogupfile;//图片
    protected string _bloguser;//会员
    protected string _blogtime;//时间
    protected string _description;//搞索引文字

    protected ascx_reply Reply1;
    protected HtmlInputText replyuser;
    protected HtmlTextArea replyinfo;
    protected HtmlInputText yan;
    protected Label yanzenma;
    protected HtmlInputSubmit Submit1;
    protected ascx_menu1 Menu1_1;
    protected HtmlForm form1;

    private Conn conn1 = new Conn();
    private Img img1 = new Img();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.QueryString["blogid"] == null)
            {
                Jscript.Url("message.aspx?mess=nourl");
            }
            else
            {
                if (Request.Cookies["userreply"] == null)
                {
                    replyuser.Value = "";
                }
                else
                {
                    // Submit1_ServerClick writes this cookie URL-encoded, so it is decoded here to
                    // prefill the reply name.
                    replyuser.Value = Server.UrlDecode(Request.Cookies["userreply"].Value.ToString());
                }
                //随机验证码
                Random random = new Random();
                // Next excludes its upper bound, so the code runs from 1000 to 9998. It is set
                // only on the first load, and Submit1_ServerClick compares against whatever text
                // the label still holds after the postback.
                this.yanzenma.Text = random.Next(1000, 9999).ToString();
                // Convert.ToInt32 throws on anything that is not a whole number, so a non-numeric
                // blogid stops here before any SQL is built.
                int artid = Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));//ID传送
                // The heat update is appended to the same batch as the select, so displaying a
                // post also raises its bloghot by one.
                conn1.Xiandatadr("select users.userurl,users.usershow,blogs.blogtitle,blogs.bloginfo,blogs.blogupfile,blogs.bloguser,blogs.bloghot,blogs.blogtime from users,blogs where blogs.bloguser=users.username and blogs.blogid=" + artid + ";update blogs set bloghot=bloghot+1 where blogid=" + artid + "");
                if (conn1.dr.Read())
                {
                    _userurl = conn1.dr[0].ToString();
                    _usershow = conn1.dr[1].ToString();
                    _blogtitle = conn1.dr[2].ToString();
                    _bloginfo = Clean.Decode(conn1.dr[3].ToString());
                    //处理图片标签
                    if (conn1.dr[4].ToString() != "")
                    {
                        // The upload column holds file names separated by '|'. Each name goes to
                        // img1.upfiletype together with the text built so far, and the result is
                        // appended. For example, "a.jpg|b.gif" makes two calls.
                        string[] fname = conn1.dr[4].ToString().Split('|');
                        foreach (string name in fname)
                        {
                            _blogupfile = _blogupfile + img1.upfiletype(name, _blogupfile);
                        }
                    }
                    else
                    {
                        _blogupfile = "";
                    }
                    _bloguser = conn1.dr[5].ToString();
                    _bloghot = Convert.ToInt32(conn1.dr[6].ToString());
                    _blogtime = conn1.dr[7].ToString();
                    // Xiandatadr leaves the reader and connection open, so the page closes both
                    // once all eight columns are copied.
                    conn1.dr.Close();
                    conn1.conn.Close();
                    //搜索引擎(有些字符串有需要通配)
                    if (System.Text.RegularExpressions.Regex.Replace(Clean.Decode(_bloginfo), "<[^>]*>", "").Replace("\r\n", "").Length > 150)
                    {
                        _description = System.Text.RegularExpressions.Regex.Replace(Clean.Decode(_bloginfo), "<[^>]*>", "").Replace("\r\n", "").Substring(0, 150) + "...";
                    }
                    else
                    {
                        _description = System.Text.RegularExpressions.Regex.Replace(Clean.Decode(_bloginfo), "<[^>]*>", "").Replace("\r\n", "");
                    }
                }
                else
                {
                    // When no post matches, the reader and connection still have to be closed
                    // before redirecting to the "noid" notice.
                    conn1.dr.Close();
                    conn1.conn.Close();
                    Jscript.Url("message.aspx?mess=noid");
                }
            }
        }
    }

    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        // The post id is read from the query string again on postback, since no form field carries
        // it.
        int arts = Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));//ID传送
        // On a mismatch the method writes an alert and a redirect back to the post's info_ page,
        // and nothing is stored.
        if (yan.Value != this.yanzenma.Text)
        {
            Jscript.Alert("验证码不对请填写正确！");
            Jscript.Url("info_" + arts + ".htm");
        }
        else
        {
            string rnames = Clean.Encode(this.replyuser.Value.ToString());
            string rinfos = Clean.Encode(this.replyinfo.Value.ToString());
            // One batch inserts the reply, raises this post's blogreplysum and raises the
            // site-wide sumreply.
            conn1.Cmd("insert into replys (replyinfo,replyblogid,replyuser) values ('" + rinfos + "','" + arts + "','" + rnames + "');update blogs set blogreplysum=blogreplysum+1 where blogid=" + arts + ";update sums set sumreply=sumreply+1");
            HttpCookie ccookie = new HttpCookie("userreply");
            // The already encoded name is URL-encoded into the cookie that Page_Load decodes to
            // prefill the field.
            ccookie.Value = Server.UrlEncode(rnames.ToString());
            Response.Cookies.Add(ccookie);
            Jscript.Url("info_" + arts + ".htm");
        }
    }
}
