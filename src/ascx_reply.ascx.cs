/*
 * Lists the replies to one entry, oldest first, one page at a time. Page_Load reads blogid and
 * page from the query string, counts that entry's replies, builds the pager markup and binds one
 * page to Repeater1. Repeater1_ItemCreated copies each row into the protected fields, with the
 * reply text decoded and stripped of tags but never shortened.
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

public partial class ascx_reply : System.Web.UI.UserControl
{
    protected Repeater Repeater1;
    private Conn conn1 = new Conn();
    protected int _replyid, _replyblogid;
    protected string _replyinfo, _replyuser, _replytime, _fenye;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            if (Request.QueryString["blogid"] == null) return; //info.aspx 已转向 message.aspx?mess=nourl
            // The value passes through Clean.Encode before Convert.ToInt32, so a non-numeric
            // blogid throws here.
            int blogid = Convert.ToInt32(Clean.Encode(Request.QueryString["blogid"].ToString()));
            int page = 1;
            if (System.Web.HttpContext.Current.Request.QueryString["page"] != null)
            {
                try
                {
                    // Invalid or non-positive page values fall back to 1.
                    page = Math.Max(1, Convert.ToInt32(HttpContext.Current.Request.QueryString["page"]));
                }
                catch
                {
                    page = 1;
                }
            }
            string sqlsum = "select count(replyid) from replys where replyblogid=" + blogid + "";
            int sum = conn1.Count(sqlsum);  //总记录数
            int PageSize = Convert.ToInt32(ConfigurationManager.ConnectionStrings["pagecount"].ConnectionString.ToString()); //从配置文件获取每页显示的记录数
            int pagecount;  //总页数
            // Ceiling division: 7 replies at 5 per page gives 7 % 5 = 2, so pagecount = 1 + 1 = 2.
            if (sum % PageSize == 0)
            {
                pagecount = sum / PageSize;
            }
            else
            {
                pagecount = (sum / PageSize) + 1;
            }

            // The pager base address carries the entry id; blogid 12 gives 'info_12.htm?'.
            _fenye = "<strong><script language='javascript'>pager('info_" + blogid + ".htm?'," + page + "," + pagecount + ");</script></strong>";
            // An entry with no replies leaves Repeater1 unbound and renders no items.
            if (sum != 0)
            {
                string sql;
                if (page == 1)
                {
                    // Ascending replyid puts the oldest reply first.
                    sql = "select top  " + PageSize + " replyid,replyinfo,replyblogid,replyuser,replytime from replys where replyblogid=" + blogid + " order by replyid asc";
                }
                else
                {
                    // The inner query takes the first (page-1)*PageSize reply ids of this entry in
                    // ascending order and the outer query excludes them; page 2 at 5 per page
                    // skips 5 ids and returns the next 5.
                    sql = "select top " + PageSize + " replyid,replyinfo,replyblogid,replyuser,replytime from replys where replyblogid=" + blogid + " and replyid not in (select top " + (page - 1) * PageSize + " replyid from replys where replyblogid=" + blogid + " order by replyid asc) order by replyid asc";
                }
                Repeater1.DataSource = conn1.Xiandatadv(sql, "replys");
                Repeater1.DataBind();
            }
        }
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            DataRowView tmp = (System.Data.DataRowView)e.Item.DataItem;
            if (tmp != null)
            {
                _replyid = Convert.ToInt32(tmp["replyid"].ToString());
                // The full reply text is kept, with tags stripped but no length limit.
                _replyinfo = Regex.Replace(Clean.Decode(tmp["replyinfo"].ToString()), "<[^>]*>", "");
                _replyblogid = Convert.ToInt32(tmp["replyblogid"].ToString());
                _replyuser = tmp["replyuser"].ToString();
                _replytime = tmp["replytime"].ToString();
            }
        }
    }
}
