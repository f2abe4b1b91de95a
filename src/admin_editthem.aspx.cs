/*
 * Lets an admin edit three theme text files, head, foot and userhead, under App_Themes/default.
 * First load reads each file whole into its own text area. Submit1 writes back head and foot, and
 * Submit2 writes back userhead, each time replacing the file's whole content.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

public partial class admin_admin_editthem : System.Web.UI.Page
{
    protected HtmlTextArea TextArea1;
    protected HtmlTextArea TextArea2;
    protected HtmlTextArea TextArea3;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["adminuser"] == null)
            {
                Jscript.Url("../message.aspx?mess=noroles");
            }
            else
            {
                //读取头尾 heade.txt foot.txt
                string srehead = Server.MapPath("~/App_Themes/default/head.txt");
                // Encoding.Default is the system ANSI code page on .NET Framework, and the writers
                // below use the same encoding, so reading and saving share one byte form.
                StreamReader smyhead = new StreamReader(srehead, System.Text.Encoding.Default);
                TextArea1.Value = smyhead.ReadToEnd();
                smyhead.Close();
                string srefoot = Server.MapPath("~/App_Themes/default/foot.txt");
                StreamReader smyfoot = new StreamReader(srefoot, System.Text.Encoding.Default);
                TextArea2.Value = smyfoot.ReadToEnd();
                smyfoot.Close();
                //读取用户模块
                userthem();
            }
        }
    }
    //读取用户模块
    private void userthem()
    {

        //读取用户模块
        string surehead = Server.MapPath("~/App_Themes/default/userhead.txt");
        StreamReader suserhead = new StreamReader(surehead, System.Text.Encoding.Default);
        TextArea3.Value = suserhead.ReadToEnd();
        suserhead.Close();
    }

    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //保存头尾 
        //web 目录里
        //heade.txt
        string shead = Server.MapPath("~/App_Themes/default/head.txt");
        // The false argument overwrites instead of appending, so afterwards the file holds exactly
        // the text area's content.
        StreamWriter sheads = new StreamWriter(shead, false, System.Text.Encoding.Default);
        sheads.Write(TextArea1.Value);
        sheads.Close();
        //foot.txt
        string sfoot = Server.MapPath("~/App_Themes/default/foot.txt");
        StreamWriter sfoots = new StreamWriter(sfoot, false, System.Text.Encoding.Default);
        sfoots.Write(TextArea2.Value);
        sfoots.Close();
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
    protected void Submit2_ServerClick(object sender, EventArgs e)
    {
        //保存用户
        string suserhead = Server.MapPath("~/App_Themes/default/userhead.txt");
        StreamWriter suserheads = new StreamWriter(suserhead, false, System.Text.Encoding.Default);
        suserheads.Write(TextArea3.Value);
        // Unlike Submit1, this handler makes no Jscript.Url call, so the postback page renders
        // with the submitted text still in the area.
        suserheads.Close();
    }
}
