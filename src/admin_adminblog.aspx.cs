/*
 * Lists every blog, newest first, 30 per page, with its type name, attachment flag and approval
 * state, and lets an admin delete one. Page_Load counts all blogs, works out the page total for
 * the pager script in _fenye, and binds one page of joined blogs and types rows. ItemCreated
 * copies each row into page fields and into a hidden blogupfile input. On the delete postback,
 * ItemCommand reads that hidden value back to remove attachment files before deleting the database
 * rows.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;


public partial class admin_admin_adminblog : System.Web.UI.Page
{
    protected Repeater Repeater1;
    private Conn conn1 = new Conn();
    /// <summary>
    /// These fields hold only the row currently being created, since ItemCreated overwrites them
    /// for each Repeater item.
    /// </summary>
    protected string _blogtitle, _blogtypename, _bloguser, _bloguptype, _blogtime, _blogor, _fenye;
    protected int _blogid, _blogtypeid, _bloghot, _blogreplysum;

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
                //判断当前页数有没有传入值，如果没有则为第1页
                int blogpage = 1;
                if (HttpContext.Current.Request.QueryString["page"] != null)
                {
                    try
                    {
                        // Values below 1 become 1, and text that fails to convert (not a number,
                        // or beyond Int32) falls into the catch, so blogpage is always at least 1.
                        blogpage = Math.Max(1, Convert.ToInt32(HttpContext.Current.Request.QueryString["page"]));
                    }
                    catch
                    {
                        blogpage = 1;
                    }
                }
                //调用分页程序
                string sumsql = "select count(blogid) from blogs";
                int sumpage = conn1.Count(sumsql);
                int pagecount = 30; //每页显示多少条
                int pagesum;  //分页总数
                // Rounds up: 61 blogs at 30 per page give 61 % 30 = 1, so pagesum = 2 + 1 = 3,
                // while 60 blogs give exactly 2.
                if (sumpage % pagecount == 0)
                {
                    pagesum = sumpage / pagecount;
                }
                else
                {
                    pagesum = sumpage / pagecount + 1;
                }
                _fenye = "<strong><script language='javascript'>pager('admin_adminblog.aspx?'," + blogpage + "," + pagesum + ");</script></strong>";
                // With no blogs the Repeater is never bound, so no rows show while _fenye still
                // carries pagesum 0.
                if (sumpage != 0)
                {
                    string sql;
                    if (blogpage == 1)
                    {
                        sql = "select top  " + pagecount + " blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloguser,blogs.blogupfile,blogs.bloghot,blogs.blogreplysum,blogs.blogtime,blogs.blogor from types,blogs where blogs.blogtypeid=types.typeid order by blogs.blogid desc";
                    }
                    else
                    {
                        // Later pages skip the ids of the first (blogpage - 1) * 30 rows in the
                        // same order, e.g. page 3 excludes the top 60 and takes rows 61 to 90. A
                        // page past the last returns no rows.
                        sql = "select top " + pagecount + "  blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloguser,blogs.blogupfile,blogs.bloghot,blogs.blogreplysum,blogs.blogtime,blogs.blogor from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogid not in (select top " + (blogpage - 1) * pagecount + " blogs.blogid from types,blogs where blogs.blogtypeid=types.typeid order by blogs.blogid desc) order by blogs.blogid desc";
                    }
                    Repeater1.DataSource = conn1.Xiandatadv(sql, "blogs");
                    Repeater1.DataBind();
                }
            }
        }
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            // DataItem is set only while the Repeater is data-bound; when items are rebuilt from
            // view state on postback it is null, which the drv check guards.
            DataRowView drv = (DataRowView)e.Item.DataItem;
            HtmlInputHidden blogupfile = (HtmlInputHidden)e.Item.FindControl("blogupfile");
            LinkButton del = (LinkButton)e.Item.FindControl("del");
            del.Attributes.Add("onclick", "return confirm('你确定要此删除文章吗，同时删除此上传附件和回复，此操作不可恢复？');");
            if (drv != null)
            {
                _blogid = Convert.ToInt32(drv["blogid"].ToString());
                // Titles over 15 characters keep their first 15 plus "...", so a 20-character
                // title shows as 18 characters.
                if (drv["blogtitle"].ToString().Length > 15)
                {
                    _blogtitle = drv["blogtitle"].ToString().Substring(0, 15) + "...";
                }
                else
                {
                    _blogtitle = drv["blogtitle"].ToString();
                }
                _blogtypename = drv["typename"].ToString();
                _blogtypeid = Convert.ToInt32(drv["blogtypeid"].ToString());
                _bloguser = drv["bloguser"].ToString();
                // Keeping the attachment list in a hidden input lets ItemCommand read it on the
                // delete postback, when no data row is available.
                blogupfile.Value = drv["blogupfile"].ToString();
                if (drv["blogupfile"].ToString() != "")
                {
                    _bloguptype = "<img src='../images/gif.gif' alt='有上传附件'/>";
                }
                else
                {
                    _bloguptype = "<img src='../images/no.gif' alt='无上传附件'/>";
                }
                _bloghot = Convert.ToInt32(drv["bloghot"].ToString());
                _blogreplysum = Convert.ToInt32(drv["blogreplysum"].ToString());
                _blogtime = Convert.ToDateTime(drv["blogtime"].ToString()).ToShortDateString();
                if (drv["blogor"].ToString() == "0")
                {
                    _blogor = "<span style='color:#ff6600'>验证</span>";
                }
                else
                {
                    _blogor = "通过";
                }

            }
        }
    }
    protected void Repeater1_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "delcmd") //删除
        {
            int logId = Convert.ToInt32(e.CommandArgument.ToString()); //取得本行的编号
            //判断此项有没回复如果有不能删除
            string sql = "select count(replyid) from replys where replyblogid=" + logId + "";
            int total = conn1.Count(sql);
            if (total > 0)
            {
                Jscript.Alert("此主题下有数据，无法删除，请先删除回复！");
                Jscript.Url("" + Request.Url.AbsoluteUri + "");
            }
            else
            {
                //取得附件名称和路径
                HtmlInputHidden blogupfile = (HtmlInputHidden)e.Item.FindControl("blogupfile");
                //有附件
                if (blogupfile.Value != "")
                {
                    //字符串分解，保存所有的附件目录
                    string userfiles = blogupfile.Value.ToString();
                    string[] theFiles;
                    // The stored value separates file names with '|', so "a.jpg|b.rar" yields two
                    // calls to Img.DeleteUpfile.
                    theFiles = userfiles.Split('|');
                    foreach (string fileName in theFiles)
                    {
                        Img.DeleteUpfile(fileName); //只删upfile目录里的文件
                    }
                }
                // One batch removes the blog and its replies and decrements sumblog on the sums
                // row with sumid 1. The files were deleted before this runs.
                conn1.Cmd("delete from blogs where blogid=" + logId + ";delete from replys where replyblogid=" + logId + ";update sums set sumblog=sumblog-1 where sumid=1");
                Jscript.Url("" + Request.Url.AbsoluteUri + "");
            }
        }
    }
}
