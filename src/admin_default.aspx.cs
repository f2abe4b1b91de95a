/*
 * Admits only requests carrying an adminuser cookie and sends others to the nologin message. A
 * cookie whose adminlevel value equals the tested level string goes to the noroles message
 * instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["adminuser"] == null)
            {
                Jscript.Url("../message.aspx?mess=nologin");
            }
            else
            {
                if (Request.Cookies["adminuser"].Values["adminlevel"] == "系统管理员")
                {
                    Jscript.Url("../message.aspx?mess=noroles");
                }
            }
        }
    }
}
