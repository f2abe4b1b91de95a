/*
 * Manages administrator accounts. On the first, non-postback request with an adminuser cookie,
 * ListBox1 is filled from the admins table. Submit1 builds an insert whose adminpass holds the MD5
 * hex digest of the encoded password and whose adminroles is '1'. Submit2 targets the row whose
 * adminid is selected in the list. Both handlers end by handing the page's own absolute URL to
 * Jscript.Url.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class admin_admin_addadmin : System.Web.UI.Page
{
    protected admin_admin_menu Admin_menu1;
    protected HtmlInputText adminuser;
    protected HtmlInputPassword adminpass;
    protected HtmlInputPassword readminpass;
    protected ListBox ListBox1;
    protected HtmlInputSubmit Submit1;
    protected HtmlInputSubmit Submit2;
    protected HtmlForm form1;

    //实例化数据库操作类
    Conn conn1 = new Conn();

    /// <summary>
    /// The cookie check and the list binding run only when IsPostBack is false, so a button
    /// postback neither rechecks the cookie nor rebinds the list.
    /// </summary>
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
                // Each item shows adminuser and carries adminid as its value, which Submit2 later
                // parses as an integer.
                conn1.List1(ListBox1, "select adminid,adminuser from admins", "adminuser", "adminid");
            }
        }
    }

    //添加管理员
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //编码从文本框页面传过来并赋值给变量
        string adminuser2 = Clean.Encode(adminuser.Value.ToString());
        //把密码md5加密
        string adminpass2 = FormsAuthentication.HashPasswordForStoringInConfigFile("" + Clean.Encode(adminpass.Value).ToString() + "", "md5");
        //调用方法执行SQL
        conn1.Cmd("insert into admins (adminuser,adminpass,adminroles) values ('" + adminuser2 + "','" + adminpass2 + "','1')");
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }

    //删除管理员
    protected void Submit2_ServerClick(object sender, EventArgs e)
    {
        // SelectedValue is an empty string when no item is chosen, so the delete is skipped but
        // the URL step below still runs.
        if (ListBox1.SelectedValue != "") //没有选中则不删除
        {
            // Convert.ToInt32 throws FormatException for a non-numeric value; the values come from
            // the adminid column bound on first load.
            int adminid = Convert.ToInt32(ListBox1.SelectedValue.ToString());
            //调用方法执行SQL
            conn1.Cmd("delete from admins where adminid=" + adminid + "");
        }
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
}
