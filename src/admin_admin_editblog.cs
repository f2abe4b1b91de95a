/*
 * Edits the post identified by the blogid query value. The first request fills the form from the
 * blogs row, decodes bloginfo with Clean.Decode and keeps the stored '|'-joined attachment list in
 * the hidden blogupfile field. Submit1 saves new uploads the same way as the add page. When
 * nothing new was saved, it writes the fields back with the hidden list. Otherwise it passes each
 * previously listed name to Img.DeleteUpfile and stores the new list. Submit2 steps back two
 * entries in browser history.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public partial class admin_admin_editblog : System.Web.UI.Page
{
    protected admin_admin_menu Admin_menu1;
    protected HtmlInputText blogtitle;
    protected HtmlSelect blogtypeid;
    protected FredCK.FCKeditorV2.FCKeditor bloginfo;
    protected HtmlInputSubmit Submit1;
    protected HtmlInputSubmit Submit2;
    protected Label message;
    protected HtmlInputHidden blogupfile;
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
                //调用方法绑定blogtypeid下拉服务器控件
               conn1.Select(blogtypeid, "select typeid,typename from types", "typename", "typeid");
                // A missing blogid makes ToString throw NullReferenceException, and a non-numeric
                // one makes Convert.ToInt32 throw, so the page needs a numeric blogid.
                int blogid = Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));
                conn1.Xiandatadr("select blogtitle,blogtypeid,bloginfo,blogupfile from blogs where blogid=" + blogid + "");
                // With no matching row the loop body never runs and the form fields stay empty.
                while (conn1.dr.Read())
                {
                    blogtitle.Value = conn1.dr[0].ToString();
                    blogtypeid.Value = conn1.dr[1].ToString();
                    // Reverses the Clean.Encode applied on save, so the editor receives the post's
                    // markup rather than its encoded form.
                    bloginfo.Value = Clean.Decode(conn1.dr[2].ToString());
                    // The hidden field carries the current attachment list to Submit1 through the
                    // browser.
                    blogupfile.Value = conn1.dr[3].ToString();
                }
                conn1.dr.Close();
                conn1.conn.Close();
            }

        }
    }
    /// <summary>
    /// Upload rules match the add page: extension found in uptype, size at most 1024 * upsize
    /// bytes. A failing file sets the alert script and returns before the update, so the post keeps
    /// its old fields and attachments.
    /// </summary>
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //保存的文件名
        string saveFileName = "";
        //文件上传的目录
        string fileUrl = "~/upfile/";
        //从配置文件里面取出允许上传的文件扩展名，以“|”分割
        string arrFilter = System.Configuration.ConfigurationManager.ConnectionStrings["uptype"].ConnectionString.ToString();
        //从配置文件取出允许上传文件的大小
        int maxSize = Convert.ToInt32(System.Configuration.ConfigurationManager.ConnectionStrings["upsize"].ConnectionString.ToString());
        //遍历多文件
        for (int i = 0; i < Request.Files.Count; i++)
        {
            //Request.Files[i]表式当前上传的第几个文件
            if (Request.Files[i].ContentLength > 0)
            {
                //如果该目录不存在，则创建该目录。相当于文件夹
                if (!System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("" + fileUrl + "" + System.DateTime.Now.Year.ToString() + "/" + System.DateTime.Now.Month.ToString() + "")))
                {
                    System.IO.Directory.CreateDirectory(System.Web.HttpContext.Current.Server.MapPath("" + fileUrl + "" + System.DateTime.Now.Year.ToString() + "/" + System.DateTime.Now.Month.ToString() + ""));
                }
                //取得客户端上传的文件全路径
                string clientFileUrl = Request.Files[i].FileName;
                //取得文件后缀名
                string fileExt = System.IO.Path.GetExtension(clientFileUrl);
                //实例化随机数
                System.Random ran = new Random();
                //从当前时间生成文件名，相当于把时间作为文件名，再加上第几个文件，再加上随机数
                string saveFile = System.DateTime.Now.ToString("yyyyMMddHHmmss") + ran.Next(1, 200).ToString();
                //从webconfig配置文件里面取得允许上传的文件扩展名，再从Indexof看是否有文件，大于或等于0则表示有或类型正确
                if (fileExt == "" || arrFilter.IndexOf(fileExt.ToString()) < 0)
                {
                    message.Text = "<Script language='JavaScript'>alert('上传的文件格式只能是" + arrFilter + "!');</Script>";
                    // Files saved earlier in this loop stay on disk, but the returned handler
                    // records none of them.
                    return;
                }
                if (Request.Files[i].ContentLength > 1024 * maxSize)
                {
                    message.Text = "<Script language='JavaScript'>alert('上传的文件不能大于 " + maxSize + " K!');</Script>";
                    return;
                }
                //文件保存目录路径
                string saveFileUrl = "" + fileUrl + "" + System.DateTime.Now.Year.ToString() + "/" + System.DateTime.Now.Month.ToString() + "/" + saveFile.ToString() + "" + i + "" + fileExt + "";
                //把客户端文件上传到服务器指定的目录
                Request.Files[i].SaveAs(Server.MapPath("" + saveFileUrl + ""));
                //在此把上传的图片名称转存，在最后一行把|去掉
                saveFileName = saveFileName + "" + System.DateTime.Now.Year.ToString() + "/" + System.DateTime.Now.Month.ToString() + "/" + saveFile.ToString() + "" + i + "" + fileExt + "|";

            }
        }

        string blogtitle2 = Clean.Encode(blogtitle.Value.ToString());
        int blogtypeid2 = Convert.ToInt32(Clean.Encode(blogtypeid.Value.ToString()));
        string bloginfo2 = Clean.Encode(bloginfo.Value.ToString());
        // The blogid is read again from the query string, so the postback URL must still carry it.
        int blogid = Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));

        //判断有没有图片更新
        if (saveFileName == "")
        {
            // Single quotes in the hidden value are doubled so the value stays one literal inside
            // the SQL string.
            string blogupfile3 = blogupfile.Value.Replace("'", "''");
            string sql = "update blogs set blogtitle='" + blogtitle2 + "',blogtypeid='" + blogtypeid2 + "',bloginfo='" + bloginfo2 + "',blogupfile='" + blogupfile3 + "' where blogid=" + blogid + "";
            conn1.Cmd(sql);
        }
        else
        {
            //判断原有的图片是否有
            if (blogupfile.Value == "")
            {

            }
            else
            {
                //先把原有图片清除，再更新图片
                string theFile = blogupfile.Value.ToString();
                // Splitting on '|' turns y/3/A0.jpg|y/3/B1.png into two names, each handed to
                // Img.DeleteUpfile.
                string[] theFiles = theFile.Split('|');
                foreach (string fileName in theFiles)
                {
                    // Old attachments are removed only after every new file in this request has
                    // been saved.
                    Img.DeleteUpfile(fileName); //只删upfile目录里的文件
                }
            }
            // Drops the trailing '|' added after the last saved path; the new list replaces the
            // old one entirely.
            string blogupfile2 = saveFileName.Remove(saveFileName.Length - 1);
            string sql = "update blogs set blogtitle='" + blogtitle2 + "',blogtypeid='" + blogtypeid2 + "',bloginfo='" + bloginfo2 + "',blogupfile='" + blogupfile2 + "' where blogid=" + blogid + "";
            conn1.Cmd(sql);
        }

        Jscript.Alert("修改文章内容成功，点击确定继续！");
        // After saving, control goes to admin_adminblog.aspx instead of reloading this page.
        Jscript.Url("admin_adminblog.aspx");

    }
    protected void Submit2_ServerClick(object sender, EventArgs e)
    {
        // The postback that runs this script is itself a history entry, so -1 would only return to
        // this edit page's first load; -2 goes one step further back.
        Response.Write("<script>history.go(-2);</script>");
    }
}
