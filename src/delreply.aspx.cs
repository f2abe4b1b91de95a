/*
 * Deletes one reply when an adminuser cookie is present, lowers the entry's reply count and the
 * site's reply total by one each, then sends the browser back to the entry page.
 */
using System;

public partial class delreply : System.Web.UI.Page
{
    private Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            if (Request.Cookies["adminuser"] == null) //判断cookies不存在则跳转到提示页面
            {
                Jscript.Url("message.aspx?mess=noroles");
            }
            else
            {
                // A missing blogid or replyid query value throws before anything is deleted.
                int blogid = Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));
                int replyid = Convert.ToInt32(Clean.Encode(Request.QueryString["replyid"].ToString()));
                // The three statements are sent as one batch: remove the reply, decrement
                // blogs.blogreplysum, decrement sums.sumreply.
                conn1.Cmd("delete from replys where replyid=" + replyid + ";update blogs set blogreplysum=blogreplysum-1 where blogid=" + blogid + ";update sums set sumreply=sumreply-1 where sumid=1");
                Jscript.Url("info_" + blogid + ".htm");
            }
        }
    }
}
