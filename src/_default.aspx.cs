/*
 * Lists published blog entries (blogor=1), highest blogid first, one page at a time. Page_Load
 * reads the page number from the query string, counts the matching rows, works out the page count
 * from the configured page size and binds one page of blog rows joined to their type to Repeater1.
 * Repeater1_ItemCreated then runs once for each bound row and copies that row's values into the
 * protected fields, shortening the title and the tag-stripped body. These fields are shared by
 * every item, so at any moment they hold only the values of the item being built.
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
using System.Text.RegularExpressions;

public partial class _default : System.Web.UI.Page
{
    protected Repeater Repeater1;
    private Conn conn1 = new Conn();
    protected int _blogid, _blogtypeid, _bloghot, _blogreplysum;
    /// <summary>
    /// _fenye receives the client-side pager script; _newblog receives either an image tag or an
    /// empty string for the current item.
    /// </summary>
    protected string _blogtitle, _bloginfo, _blogtypename, _bloguser, _blogtime, _fenye, _newblog;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            int page = 1;
            if (System.Web.HttpContext.Current.Request.QueryString["page"] != null)
            {
                try
                {
                    // A non-numeric value throws and falls back to page 1, and zero or negative
                    // values are raised to 1 by Math.Max; a number past the last page is kept and
                    // simply matches no rows.
                    page = Math.Max(1, Convert.ToInt32(HttpContext.Current.Request.QueryString["page"]));
                }
                catch
                {
                    page = 1;
                }
            }
            string sqlsum = "select count(blogid) from blogs where blogor=1";
            int sum = conn1.Count(sqlsum);  //总记录数
            // The page size is read from a connection-string entry named pagecount; a value of
            // zero would make the modulo below throw.
            int PageSize = Convert.ToInt32(ConfigurationManager.ConnectionStrings["pagecount"].ConnectionString.ToString()); //从配置文件获取每页显示的记录数
            int pagecount;  //总页数
            // Ceiling division: 23 rows at 10 per page gives 23 % 10 = 3, so pagecount = 2 + 1 =
            // 3; 20 rows gives exactly 2.
            if (sum % PageSize == 0)
            {
                pagecount = sum / PageSize;
            }
            else
            {
                pagecount = (sum / PageSize) + 1;
            }
            // The pager is rendered in the browser by the pager() script, which gets the base
            // address, the current page and the total page count.
            _fenye = "<strong><script language='javascript'>pager('default.htm?'," + page + "," + pagecount + ");</script></strong>";
            // With no published entries the repeater is never bound, so no items are rendered.
            if (sum != 0)
            {
                string sql;
                if (page == 1)
                {
                    sql = "select top  " + PageSize + " blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloginfo,blogs.bloghot,blogs.blogreplysum,blogs.bloguser,blogs.blogtime from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogor=1 order by blogs.blogid desc";
                }
                else
                {
                    // Later pages skip the earlier ones: the inner query takes the first
                    // (page-1)*PageSize ids in the same descending order and the outer query
                    // excludes them. For page 3 at 10 per page, 20 ids are skipped and the next 10
                    // are returned.
                    sql = "select top " + PageSize + " blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloginfo,blogs.bloghot,blogs.blogreplysum,blogs.bloguser,blogs.blogtime from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogor=1 and blogs.blogid not in (select top " + (page - 1) * PageSize + " blogs.blogid from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogor=1 order by blogs.blogid desc) order by blogs.blogid desc";
                }
                Repeater1.DataSource = conn1.Xiandatadv(sql, "blogs");
                Repeater1.DataBind();
            }
        }
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            DataRowView tmp = (System.Data.DataRowView)e.Item.DataItem;
            // DataItem is null when items are recreated on postback without binding, so the fields
            // are only filled during DataBind.
            if (tmp != null)
            {
                _blogid = Convert.ToInt32(tmp["blogid"].ToString());
                if (tmp["blogtitle"].ToString().Length > 25)  //如果字符大于25则取25个字符
                {
                    _blogtitle = tmp["blogtitle"].ToString().Substring(0, 25) + "...";
                }
                else
                {
                    _blogtitle = tmp["blogtitle"].ToString();
                }
                _blogtypename = tmp["typename"].ToString();
                // The body goes through Clean.Decode and then loses everything between angle
                // brackets; the 150-character test and the cut both use that stripped text. For
                // example, 400 stripped characters become the first 150 plus "...".
                if (Regex.Replace(Clean.Decode(tmp["bloginfo"].ToString()), "<[^>]*>", "").Length > 150)
                {
                    _bloginfo = Regex.Replace(Clean.Decode(tmp["bloginfo"].ToString()), "<[^>]*>", "").Substring(0, 150) + "...";
                }
                else
                {
                    _bloginfo = Regex.Replace(Clean.Decode(tmp["bloginfo"].ToString()), "<[^>]*>", "");
                }
                _blogtypeid = Convert.ToInt32(tmp["blogtypeid"].ToString());
                _bloghot = Convert.ToInt32(tmp["bloghot"].ToString());
                _blogreplysum = Convert.ToInt32(tmp["blogreplysum"].ToString());
                _bloguser = tmp["bloguser"].ToString();
                _blogtime = tmp["blogtime"].ToString();
                // Compare is not below zero when the timestamp is at or after today's midnight, so
                // entries dated today get the image.
                if (!(DateTime.Compare(Convert.ToDateTime(tmp["blogtime"].ToString()), System.DateTime.Today) < 0))  //判断该日志是否是今天的
                {
                    _newblog = "<img src='App_Themes/default/images/new.gif' alt='今天最新'>";
                }
                else
                {
                    _newblog = "";
                }
            }
        }
    }
}
