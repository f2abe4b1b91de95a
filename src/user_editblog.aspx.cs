/*
 * Lets a user edit one of their own articles, identified by the blogid query value. First load
 * fills the category list. If a blogs row matches both the id and the cookie user, it copies that
 * row's title, category, decoded body and attachment list into the form; otherwise it redirects to
 * message.aspx. On submit it re-reads the stored attachment list through conn1.blogupfile, saves
 * any new uploads under ~/upfile/<year>/<month>/, and updates the row. New uploads replace the
 * whole attachment list and the old files are deleted; without uploads the stored list is kept.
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

public partial class user_user_editblog : System.Web.UI.Page
{
    protected HtmlInputText blogtitle;
    protected HtmlSelect blogtypeid;
    protected FredCK.FCKeditorV2.FCKeditor bloginfo;
    protected Label message;
    protected HtmlInputHidden blogupfile;
    Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["username"] == null)   //cookies如果为空处理
            {
                Jscript.Url("../login.aspx");   //页面加载刷新
            }
            else
            {
                conn1.Select(blogtypeid, "select typeid,typename from types", "typename", "typeid");
                // A missing blogid makes ToString throw on null, and a non-numeric value makes
                // ToInt32 throw.
                int blogid = System.Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));//读取默认
                string username = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value.ToString())).Replace("'", "''");
                conn1.Xiandatadr("select blogtitle,blogtypeid,bloginfo,blogupfile from blogs where blogid=" + blogid + " and bloguser='" + username + "'");
                // The reader and connection are closed in both branches before any redirect, so
                // the shared conn1 objects are released either way.
                if (conn1.dr.Read())
                {
                    blogtitle.Value = conn1.dr[0].ToString();  //文章标题
                    blogtypeid.Value = conn1.dr[1].ToString(); //文章类型id
                    // The body passes through Clean.Decode here and through Clean.Encode again on
                    // submit, so stored text and editor text go through these two steps as a pair.
                    bloginfo.Value = Clean.Decode(conn1.dr[2].ToString());//文章内容
                    blogupfile.Value = conn1.dr[3].ToString(); //原有附件
                    conn1.dr.Close();
                    conn1.conn.Close();
                }
                else
                {
                    conn1.dr.Close();
                    conn1.conn.Close();
                    Jscript.Url("../message.aspx?mess=nourl");
                    return;
                }

            }
        }
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //只能修改自己的文章，原有附件以数据库为准
        string upfile = conn1.blogupfile(System.Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString())), Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value.ToString())));
        // Ownership is checked again on submit instead of relying on the form's hidden input; a
        // null result redirects before any upload is saved.
        if (upfile == null)
        {
            Jscript.Url("../message.aspx?mess=nourl");
            return;
        }
        // From here on, the hidden field holds the database list, which decides which old files
        // are deleted.
        blogupfile.Value = upfile;
        //文章上传文件处理开始
        string upfileurl = "";
        string uppath = "~/upfile/";     //上传目录，这里是项目运行根目录的upfile文件夹下；存放目录上传目录，必须先存在；如果不存在，没下面的处理自动创建目录
        string uptype = System.Configuration.ConfigurationManager.ConnectionStrings["uptype"].ConnectionString.ToString();   //后缀；配置文件中的项目
        int upsize = System.Convert.ToInt32(System.Configuration.ConfigurationManager.ConnectionStrings["upsize"].ConnectionString.ToString());   //大小；配置文件中的项目
        // This is the same upload loop as on the add page: each accepted file is saved at once,
        // and a failing check returns before the update runs.
        for (int i = 0; i < Request.Files.Count; i++)
        {
            if (Request.Files[i].ContentLength > 0)
            {
                if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("" + uppath + "" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "")))  //判断目录是否存在，不存在则创建
                {
                    System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("" + uppath + "" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "")); //存在文件后面ASP.NET自动生成文件夹
                }
                string filename = Request.Files[i].FileName;
                string filetype = System.IO.Path.GetExtension(filename);//后缀，没有点时为空
                Random rd = new Random(); //产生随机数方法
                string uploadname = DateTime.Now.ToString("yyyyMMddHHmmss") + rd.Next(1, 200).ToString(); //当前年月日
                if (filetype == "" || uptype.IndexOf(filetype.ToString()) < 0)  //如果没有后缀，或新文件名的后缀在uptype中不存在，返回一个<0的数
                {
                    this.message.Text = "<Script language='JavaScript'>alert('上传的文件格式只能是" + uptype + "!');</Script>";
                    return;
                }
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
        //文章上传文件处理结束
        //修改数据开始
        string blogtitle1 = Clean.Encode(blogtitle.Value.ToString());
        int blogtypeid1 = System.Convert.ToInt32(Clean.Encode(blogtypeid.Value.ToString()));
        string bloginfo1 = Clean.Encode(bloginfo.Value.ToString());
        int blogid1 = System.Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));
        int BlogOr = System.Convert.ToInt32(System.Configuration.ConfigurationManager.ConnectionStrings["yanblog"].ConnectionString.ToString());
        //修改数据结束
        string sql;
        // Without new uploads, the existing list is written back with single quotes doubled, so
        // the old attachments stay attached.
        if (upfileurl == "")         //如果返回值为空
        {
            string condelnamel = blogupfile.Value.Replace("'", "''");
            sql = "update blogs set blogtitle='" + blogtitle1 + "',blogtypeid='" + blogtypeid1 + "',bloginfo='" + bloginfo1 + "',blogupfile='" + condelnamel + "',blogor='" + BlogOr + "' where blogid=" + blogid1 + "";
        }
        else//如果返回值不为空
        {
            #region 删除原来的文件
            // Old files are deleted only when new uploads arrived, and this happens before the
            // update statement runs.
            if (blogupfile.Value == "")  //如果有隐藏域返回值为空
            {
                //不删除（隐藏域返回值,返回）；因为没附件无法删除文件
            }
            else  //否则如果隐藏域不为空
            {
                string blogupfile1 = blogupfile.Value.ToString();     //声明主题附件名返回值，隐藏域存储的
                string[] fileblogupfile = blogupfile1.Split('|');       //截取回复附件名返回值；隐藏域存储的返回值，分隔符
                foreach (string filedelblogup in fileblogupfile)
                {
                    Img.DeleteUpfile(filedelblogup);   //Server.MapPath：存储；项目默认上传目录方法，相当于HttpContext.Current.Server.MapPath
                }
            }
            #endregion
            #region 执行数据库语句
            // For example, two uploads build "<year>/5/x0.png|<year>/5/y1.rar|", and removing the
            // last character drops the trailing "|".
            string condelname = upfileurl.Remove(upfileurl.Length - 1);     //删除最后一个“|”
            // blogor is reset from the "yanblog" setting on every edit, so an approved article
            // shows as pending again when that setting is 0.
            sql = "update blogs set blogtitle='" + blogtitle1 + "',blogtypeid='" + blogtypeid1 + "',bloginfo='" + bloginfo1 + "',blogupfile='" + condelname + "',blogor='" + BlogOr + "' where blogid=" + blogid1 + "";
            #endregion
        }
        conn1.Cmd(sql);
        Jscript.Alert("修改文章内容成功，点击确定继续！");
        Jscript.Url("user_adminblog.aspx");
    }
    protected void Submit2_ServerClick(object sender, EventArgs e)
    {
        // Response.Write in the click handler puts this script ahead of the rendered page output,
        // and the browser then goes two entries back in its history.
        Response.Write("<script>history.go(-2);</script>");
    }
}
