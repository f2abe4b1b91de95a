/*
 * Shows one fixed notice chosen by the "mess" query value, which pages such as exit and info pass
 * when they redirect here. The known keys are nologin, nourl, exitlogin, noroles, noid and notype.
 * An unknown or missing key leaves the label's markup text unchanged.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class message : System.Web.UI.Page
{
    protected Label mess;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.QueryString["mess"] == "nologin")
            {
                // This text holds links, and the Label renders its text as HTML, so they appear as
                // links.
                this.mess.Text = "请先<a href='reguser.aspx'>注册</a>或<a href='login.aspx'>登录</a>！";
            }
            if (Request.QueryString["mess"] == "nourl")
            {
                this.mess.Text = "请不要在地址栏输入字符！";
            }
            if (Request.QueryString["mess"] == "exitlogin")
            {
                this.mess.Text = "你已经安全退出本站，你登录信息已清空！";
            }
            if (Request.QueryString["mess"] == "noroles")
            {
                this.mess.Text = "对不起，你没有权限操作！";
            }
            if (Request.QueryString["mess"] == "noid")
            {
                this.mess.Text = "对不起，你指定的主题不存在！";
            }
            if (Request.QueryString["mess"] == "notype")
            {
                this.mess.Text = "对不起，你指定的分类无数据！";
            }
        }
    }
}
