/*
 * Lets an admin edit the text of ~/txt/flash/pic.js and manage the image files in ~/txt/flash/pic.
 * The first request with an adminuser cookie loads the script into TextArea1, lists the folder
 * through conn1.list2 and gives Submit3 a confirm prompt; a false answer cancels its postback.
 * Submit1 overwrites the script with the text area. Submit2 stores an upload under its client file
 * name when the extension appears in the uptype setting. Submit3 deletes the file named by the
 * list's selected value.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class admin_admin_addflash : System.Web.UI.Page
{
    protected admin_admin_menu Admin_menu1;
    protected HtmlTextArea TextArea1;
    protected HtmlInputSubmit Submit1;
    protected ListBox ListBox1;
    protected HtmlInputFile File1;
    protected HtmlInputSubmit Submit2;
    protected HtmlInputSubmit Submit3;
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
                //读取文本文件内容
                string path = Server.MapPath("~/txt/flash/pic.js");
                // Encoding.Default is the system ANSI code page. Submit1 writes back with the same
                // encoding, so the text round-trips without changing its bytes for characters that
                // code page can hold.
                System.IO.StreamReader objReader = new System.IO.StreamReader(path, System.Text.Encoding.Default);
                this.TextArea1.Value = objReader.ReadToEnd();
                objReader.Close();
                //把文章下面的图片用listbox显示出来
                string path2 = Server.MapPath("~/txt/flash/pic");
                // Filled only on first load, so after a postback the list keeps what view state
                // restored until the page reloads.
                conn1.list2(ListBox1, path2);
                //调用JavaScript代码的删除提示设计
                Submit3.Attributes.Add("onclick", "return confirm('你确定要进行删除操作吗？');");
            }
        }
    }

    //“保存文件”按钮
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //写入文本文件内容,第二个参数为false表示重写覆盖文本的所有内容
        string pathm = Server.MapPath("~/txt/flash/pic.js");
        // Passing false as the second argument truncates the file, so the text area becomes the
        // whole new content.
        System.IO.StreamWriter objWriter = new System.IO.StreamWriter(pathm, false, System.Text.Encoding.Default);
        objWriter.Write(this.TextArea1.Value);
        objWriter.Close();
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }

    //提交上传按钮
    protected void Submit2_ServerClick(object sender, EventArgs e)
    {
        string uppath = File1.PostedFile.FileName;
        // Keeps what follows the last backslash or slash, because some browsers send a full client
        // path; with no separator LastIndexOfAny returns -1 and the whole name is kept.
        string fileName = uppath.Substring(uppath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        // The stored name is this client name unchanged, so an upload replaces any file of the
        // same name already in the pic folder.
        string fileExt = System.IO.Path.GetExtension(fileName);
        //取web.config的串接字符
        string arrFilter = "" + System.Configuration.ConfigurationManager.ConnectionStrings["uptype"].ConnectionString.ToString() + "";
        //判断是否格式正确
        if (fileExt == "" || arrFilter.IndexOf(fileExt.ToString()) < 0)
        {
            // The failure branch alerts with the configured extension list and reloads without
            // saving anything.
            Jscript.Alert("上传的格式只能是 " + System.Configuration.ConfigurationManager.ConnectionStrings["uptype"].ConnectionString.ToString() + " !");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
        }
        else
        {
            //保存数据
            this.File1.PostedFile.SaveAs(Server.MapPath("../txt/flash/pic/" + fileName + ""));
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
        }
    }

    //删除图片按钮
    protected void Submit3_ServerClick(object sender, EventArgs e)
    {
        if (ListBox1.SelectedValue != "") //没有选中则不删除
        {
            // File.Delete takes SelectedValue as the path itself and does nothing if that file no
            // longer exists.
            System.IO.File.Delete("" + ListBox1.SelectedValue + "");
        }
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
}
