/*
 * Lets a logged-in user post a new article with optional attachments. On first load it checks the
 * "username" cookie and fills the category list from the types table. On submit it saves each
 * uploaded file under ~/upfile/<year>/<month>/ and builds a "|"-separated list of their relative
 * paths. It then inserts one blogs row and raises the article counter in sums in the same command.
 * The approval flag blogor comes from the "yanblog" configuration entry.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class user_user_addblog : System.Web.UI.Page
{
    protected HtmlInputText blogtitle;
    protected HtmlSelect blogtypeid;
    protected FredCK.FCKeditorV2.FCKeditor bloginfo;
    protected Label message;
    Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        // The cookie check and the category binding run only on the first request, not on the
        // submit postback.
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["username"] == null)   //cookies如果为空处理
            {
                Jscript.Url("../login.aspx");           //页面加载刷新
            }
            else
            {
                conn1.Select(blogtypeid, "select typeid,typename from types", "typename", "typeid");
            }
        }
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        // An empty editor stops the post before any file is saved; the alert reaches the browser
        // as a script written into the message label.
        if (bloginfo.Value == "")
        {
            this.message.Text = "<Script language='JavaScript'>alert('请输入一些内容！');</Script>";
            return;
        }
        #region 文章上传文件处理
        string upfileurl = "";
        string uppath = "~/upfile/";     //上传目录，这里是项目运行根目录的upfile文件夹下；存放目录上传目录，必须先存在；如果不存在，没下面的处理自动创建目录
        string uptype = System.Configuration.ConfigurationManager.ConnectionStrings["uptype"].ConnectionString.ToString();   //后缀；配置文件中的项目
        int upsize = System.Convert.ToInt32(System.Configuration.ConfigurationManager.ConnectionStrings["upsize"].ConnectionString.ToString());   //大小；配置文件中的项目
        // Each file is saved as soon as it passes both checks, so a later file that fails returns
        // before the insert while files saved earlier in the loop stay on disk.
        for (int i = 0; i < Request.Files.Count; i++)
        {
            if (Request.Files[i].ContentLength > 0)
            {
                // The month is not zero-padded, so files uploaded in March go to a folder ending
                // in "/3".
                if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("" + uppath + "" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "")))  //判断目录是否存在，不存在则创建
                {
                    System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("" + uppath + "" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "")); //存在文件后面ASP.NET自动生成文件夹
                }
                string filename = Request.Files[i].FileName;
                string filetype = System.IO.Path.GetExtension(filename);//后缀，没有点时为空
                Random rd = new Random(); //产生随机数方法
                // The name is the current time to the second plus a random number from 1 to 199;
                // the loop index is appended when the path is built. For example, random 57 and
                // index 0 give "<stamp>570.jpg".
                string uploadname = DateTime.Now.ToString("yyyyMMddHHmmss") + rd.Next(1, 200).ToString(); //当前年月日
                // IndexOf is a case-sensitive substring test on the configured text, so an
                // extension passes whenever it appears anywhere in uptype. For example, ".jp"
                // passes against ".jpg|.gif".
                if (filetype == "" || uptype.IndexOf(filetype.ToString()) < 0)  //如果没有后缀，或新文件名的后缀在uptype中不存在，返回一个<0的数
                {
                    this.message.Text = "<Script language='JavaScript'>alert('上传的文件格式只能是" + uptype + "!');</Script>";
                    return;
                }
                // upsize is taken as kilobytes; for example, upsize 500 allows files up to 512000
                // bytes.
                if (Request.Files[i].ContentLength > 1024 * upsize) //如果新文件的大小大于„size 
                {
                    this.message.Text = "<Script language='JavaScript'>alert('上传的文件不能大于 " + upsize + " K!');</Script>";
                    return;
                }
                string filepath = "" + uppath + "" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + uploadname.ToString() + i + filetype + ""; //ASP.NET目录结构，声明文件地址和名字
                Request.Files[i].SaveAs(Server.MapPath("" + filepath + "")); //保存文件；位置在ASP.NET目录
                //返回值
                upfileurl = upfileurl + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + uploadname.ToString() + i + filetype + "|";//返回值
            }
        }
        #endregion 文章上传文件处理
        string blogtitle1 = Clean.Encode(blogtitle.Value.ToString());
        int blogtypeid1 = System.Convert.ToInt32(Clean.Encode(blogtypeid.Value.ToString()));
        string bloginfo1 = Clean.Encode(bloginfo.Value.ToString());
        // The cookie name goes through Clean.Encode and URL decoding, then has single quotes
        // doubled because it is placed inside a SQL string literal.
        string bloguser1 = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value.ToString())).Replace("'", "''");
        int BlogOr = System.Convert.ToInt32(System.Configuration.ConfigurationManager.ConnectionStrings["yanblog"].ConnectionString.ToString());
        string sql;
        // Without uploads, the blogupfile column is left out of the insert.
        if (upfileurl == "")
        {
            sql = "insert into blogs (blogtitle,blogtypeid,bloginfo,bloguser,blogor) values ('" + blogtitle1 + "','" + blogtypeid1 + "','" + bloginfo1 + "','" + bloguser1 + "','" + BlogOr + "');update sums set sumblog=sumblog+1 where sumid=1";
        }
        else
        {
            // Removing the trailing "|" leaves a stored value such as
            // "<year>/3/a0.jpg|<year>/3/b1.zip", which the edit and delete pages split on "|".
            string condelname = upfileurl.Remove(upfileurl.Length - 1);     //删除最后一个“|”
            sql = "insert into blogs (blogtitle,blogtypeid,bloginfo,blogupfile,bloguser,blogor) values ('" + blogtitle1 + "','" + blogtypeid1 + "','" + bloginfo1 + "','" + condelname + "','" + bloguser1 + "','" + BlogOr + "');update sums set sumblog=sumblog+1 where sumid=1";
        }
        conn1.Cmd(sql);
        Jscript.Alert("添加文章内容成功，点击确定继续！");
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
}
