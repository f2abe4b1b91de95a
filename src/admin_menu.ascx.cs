/*
 * Runs in the Load phase of any page hosting this menu and stops the response when the adminuser
 * cookie is absent.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_admin_menu : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Cookies["adminuser"] == null)
            {
              Jscript.Url("../message.aspx?mess=noroles");
              Response.End();   //回发也到此为止，页面的按钮事件不再执行
            }
       
    }
}
