/*
 * Lists blogs whose blogor is 0, newest first, 30 per page, and lets an admin approve or delete
 * all ticked rows at once. Page_Load counts these blogs for the pager script in _fenye and binds
 * one page of joined blogs and types rows. ItemCreated turns each row into display fields. Both
 * submit handlers walk the Repeater's items on postback, read each row's checkbox and hidden blog
 * id, and run one statement per ticked row over a single open connection.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class admin_admin_yanblog : System.Web.UI.Page
{
    protected Repeater Repeater1;
    protected HtmlInputSubmit Submit2;
    private Conn conn1 = new Conn();
    protected string _blogtitle, _blogtypename, _bloguser, _bloguptype, _blogtime, _blogor, _fenye;
    protected int _blogid, _blogtypeid, _bloghot, _blogreplysum;
    /// <summary>
    /// Holds only the checkbox state of the row handled in the current loop step.
    /// </summary>
    protected bool IsChecked = false;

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
                        // page=0 or page=-2 becomes 1, and page=abc throws a FormatException in
                        // Convert and becomes 1 in the catch.
                        blogpage = Math.Max(1, Convert.ToInt32(HttpContext.Current.Request.QueryString["page"]));
                    }
                    catch
                    {
                        blogpage = 1;
                    }
                }
                //调用分页程序
                string sumsql = "select count(blogid) from blogs where blogor=0";
                int sumpage = conn1.Count(sumsql);
                int pagecount = 30; //每页显示多少条
                int pagesum;  //分页总数
                // The page count rounds up, e.g. 31 pending blogs give 31 / 30 + 1 = 2 pages.
                if (sumpage % pagecount == 0)
                {
                    pagesum = sumpage / pagecount;
                }
                else
                {
                    pagesum = sumpage / pagecount + 1;
                }
                _fenye = "<strong><script language='javascript'>pager('admin_yanblog.aspx?'," + blogpage + "," + pagesum + ");</script></strong>";
                if (sumpage != 0)
                {
                    string sql;
                    if (blogpage == 1)
                    {
                        sql = "select top  " + pagecount + " blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloguser,blogs.blogupfile,blogs.bloghot,blogs.blogreplysum,blogs.blogtime,blogs.blogor from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogor=0 order by blogs.blogid desc";
                    }
                    else
                    {
                        // The inner query must use the same blogor=0 filter and order as the outer
                        // one, or the skipped ids would not match the rows shown on earlier pages.
                        // For example, page 2 skips the 30 newest pending blogs and shows the next
                        // 30.
                        sql = "select top " + pagecount + "  blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloguser,blogs.blogupfile,blogs.bloghot,blogs.blogreplysum,blogs.blogtime,blogs.blogor from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogor=0 and blogs.blogid not in (select top " + (blogpage - 1) * pagecount + " blogs.blogid from types,blogs where blogs.blogtypeid=types.typeid and blogs.blogor=0 order by blogs.blogid desc) order by blogs.blogid desc";
                    }
                    Repeater1.DataSource = conn1.Xiandatadv(sql, "blogs");
                    Repeater1.DataBind();
                }
            }
        }
        // Set on every request, so the delete button keeps its confirm prompt on postbacks as
        // well.
        Submit2.Attributes.Add("onclick", "return confirm('你确定要此删除文章吗，此操作不可恢复？');");
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            // DataItem is null when items are recreated from view state on postback, so these
            // fields are filled only during DataBind on first load.
            DataRowView drv = (DataRowView)e.Item.DataItem;
            if (drv != null)
            {
                _blogid = Convert.ToInt32(drv["blogid"].ToString());
                // A title longer than 15 characters keeps its first 15 plus "...", while exactly
                // 15 characters are shown whole.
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

    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //通过审核
        conn1.ConnOpen();
        conn1.conn.Open();
        // On postback Repeater1.Items is rebuilt from view state and the posted form, so each
        // checkbox reports what the admin ticked.
        foreach (RepeaterItem item in Repeater1.Items)
        {
            HtmlInputCheckBox xuan = (HtmlInputCheckBox)item.FindControl("xuan");
            IsChecked = xuan.Checked;
            HtmlInputHidden blogid = (HtmlInputHidden)item.FindControl("blogid");
            // Each row's id is parsed before its checkbox is tested, so an id that cannot be
            // parsed throws even for an unticked row.
            int blogid1 = Convert.ToInt32(blogid.Value.ToString());
            if (IsChecked == true)
            {
                // Setting blogor to 1 drops the blog from this list, which shows only blogor 0.
                String sql = "update  blogs set blogor=1 where blogid=" + blogid1 + "";
                conn1.comm = new SqlCommand(sql, conn1.conn);
                conn1.comm.ExecuteNonQuery();
            }
        }
        conn1.conn.Close();
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }

    protected void Submit2_ServerClick(object sender, EventArgs e)
    {
        //通过删除
        conn1.ConnOpen();
        conn1.conn.Open();
        foreach (RepeaterItem item in Repeater1.Items)
        {
            HtmlInputCheckBox xuan = (HtmlInputCheckBox)item.FindControl("xuan");
            IsChecked = xuan.Checked;
            HtmlInputHidden blogid = (HtmlInputHidden)item.FindControl("blogid");
            int blogid1 = Convert.ToInt32(blogid.Value.ToString());
            if (IsChecked == true)
            {
                // Each ticked blog is deleted, and each deletion also decrements sumblog in sums
                // by one.
                String sql = "delete from blogs where blogid=" + blogid1 + ";update sums set sumblog=sumblog-1";
                conn1.comm = new SqlCommand(sql, conn1.conn);
                conn1.comm.ExecuteNonQuery();
            }
        }
        conn1.conn.Close();
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
}
