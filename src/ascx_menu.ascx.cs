/*
 * Side menu control that fills two lists on first load. Repeater1 gets the 20 published entries
 * with the highest bloghot, and Repeater2 gets the 20 most recent replies by replytime. linkinfo
 * then reads a text file into _link. Each ItemCreated handler copies the current row into the
 * shared protected fields, shortening titles to 20 characters and tag-stripped reply text to 25
 * characters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.IO;

public partial class ascx_menu : System.Web.UI.UserControl
{
    protected Repeater Repeater1;
    protected Repeater Repeater2;
    private Conn conn1 = new Conn();
    protected string _blogtitle, _replyinfo, _link;
    protected int _blogid, _replyblogid;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            string hotblogsql = "select top 20 blogid,blogtitle from blogs where blogor=1 order by bloghot desc";
            Repeater1.DataSource = conn1.Xiandatadv(hotblogsql, "hotblog");
            Repeater1.DataBind();
            // Replies come from all entries, with no filter on entry status.
            string newreplysql = "select top 20 replyinfo,replyblogid from replys order by replytime desc";
            Repeater2.DataSource = conn1.Xiandatadv(newreplysql, "newreply");
            Repeater2.DataBind();
            linkinfo();
        }
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            // DataItem is only set while the repeater is being data-bound; recreated items skip
            // the assignments.
            DataRowView tmp = (System.Data.DataRowView)e.Item.DataItem;
            if (tmp != null)
            {
                _blogid = Convert.ToInt32(tmp["blogid"].ToString());
                // For example, a 32-character title becomes its first 20 characters followed by
                // "...".
                if (tmp["blogtitle"].ToString().Length > 20)  //如果字符大于20则取20个字符
                {
                    _blogtitle = tmp["blogtitle"].ToString().Substring(0, 20) + "...";
                }
                else
                {
                    _blogtitle = tmp["blogtitle"].ToString();
                }
            }
        }
    }
    protected void Repeater2_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            DataRowView tmp = (System.Data.DataRowView)e.Item.DataItem;
            if (tmp != null)
            {
                // Reply text goes through Clean.Decode and then loses everything between angle
                // brackets; the 25-character test and the cut both apply to that result.
                if (Regex.Replace(Clean.Decode(tmp["replyinfo"].ToString()), "<[^>]*>", "").Length > 25)
                {
                    _replyinfo = Regex.Replace(Clean.Decode(tmp["replyinfo"].ToString()), "<[^>]*>", "").Substring(0, 25) + "...";
                }
                else
                {
                    _replyinfo = Regex.Replace(Clean.Decode(tmp["replyinfo"].ToString()), "<[^>]*>", "");
                }
                _replyblogid = Convert.ToInt32(tmp["replyblogid"].ToString());
            }
        }
    }
    /// <summary>
    /// Resolves txt/link/link.txt with Server.MapPath, reads the whole file with the system's
    /// default code page and stores it in _link after Clean.Decode. A missing file throws; the
    /// reader is only closed after a successful read.
    /// </summary>
    private void linkinfo()
    {
        string fileName = Server.MapPath("txt/link/link.txt");
        StreamReader sr = new StreamReader(fileName, System.Text.Encoding.Default);
        _link = Clean.Decode(sr.ReadToEnd());
        sr.Close();
    }
}
