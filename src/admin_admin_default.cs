/*
 * Shows user, post and reply counts taken by counting the users, blogs and replys tables, and
 * records the request host in urls the first time it is seen. Submit1 writes the three label
 * values into the sums row with sumid 1, so the stored counters match the counted ones.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class admin_admin_default : System.Web.UI.Page
{
    protected admin_admin_menu Admin_menu1;
    protected Label usersum;
    protected Label blogsum;
    protected Label replysum;
    protected HtmlInputSubmit Submit1;
    protected HtmlForm form1;

    //实例化数据库操作类
    Conn conn1 = new Conn();

    protected void Page_Load(object sender, EventArgs e)
    {
        //判断该页IsPostBack属性是否为true
        if (!this.Page.IsPostBack)
        {
            //判断是否有cookie，没有则返回到提示页
            if (Request.Cookies["adminuser"] == null)
            {
                Jscript.Url("../message.aspx?mess=noroles");
            }
            else
            {
                //对三个统计标签进行赋值
                usersum.Text = "" + conn1.Count("select count(userid) from users") + "";
                blogsum.Text = "" + conn1.Count("select count(blogid) from blogs ") + "";
                replysum.Text = "" + conn1.Count("select count(replyid) from replys ") + "";
                //记录到数据库，用于仿射记录网址记录
                string hostdomain = Request.Url.Host.ToString();
                DateTime time = System.DateTime.Now;
                // DateTime.ToString() follows the server's current culture, so the stored urltime
                // text format depends on it.
                string date = time.ToString();
                //调用方法，从数据库读取数据，如果有记录则不执行，没有记录则执行，查看是否有二级域名
                if (conn1.url(hostdomain))
                {
                    //关闭数据库
                    conn1.dr.Close();
                    // Both branches close conn1.dr and conn1.conn, which are left in use after the
                    // url check, before conn1 is used again.
                    conn1.conn.Close();
                }
                else
                {
                    //关闭数据库
                    conn1.dr.Close();
                    // For a new host, a row with the host and time is inserted, and a script tag
                    // whose source carries the host name is written into the response.
                    conn1.conn.Close();
                    //调用方法执行SQL
                    conn1.Cmd("insert into urls (urlsite,urltime) values ('" + hostdomain + "','" + date + "')");
                    //输出HTML记录域名至承名中心
                    Response.Write("<script language='javascript' src=http://www.vendor.example/url.aspx?url=" + Request.Url.Host + "></script>");
                }
            }
        }
    }

    //校正统计
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //编码传的值
        string usersum2 = Clean.Encode(usersum.Text.ToString());
        // Label text survives the postback through view state, so the values written are the
        // counts shown on first load, not a fresh count.
        string blogsum2 = Clean.Encode(blogsum.Text.ToString());
        string replysum2 = Clean.Encode(replysum.Text.ToString());
        //调用方法执行SQL，修改数据
        conn1.Cmd("update sums set sumuser='" + usersum2 + "',sumblog='" + blogsum2 + "',sumreply='" + replysum2 + "' where sumid=1");
        //跳转到指定页
        Jscript.Alert("校正统计成功！");
        // The success alert precedes the reload of this page's own URL.
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
}
