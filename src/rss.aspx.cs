/*
 * Serves an RSS 2.0 feed of the 50 entries with the latest blogtime. Page_Load sets the text/xml
 * content type and writes the string returned by GetRSS. GetRSS fills a DataSet through Conn's
 * public command, adapter and dataset fields, then appends a channel header and one item per row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

public partial class rss : System.Web.UI.Page
{
    private Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            Response.ContentType = "text/xml";
            Response.Write(GetRSS());
        }
    }
    public string GetRSS()
    {
        // The connection is opened first because the command is built on conn1.conn and filled
        // straight away.
        conn1.ConnOpen();
        // No blogor filter is applied, so entries of any status are included.
        conn1.comm = new SqlCommand("select top 50 blogid,blogtitle,blogtime from blogs order by blogtime desc", conn1.conn);
        conn1.da = new SqlDataAdapter();
        conn1.da.SelectCommand = conn1.comm;
        conn1.ds = new DataSet();
        conn1.da.Fill(conn1.ds, "rss");
        StringBuilder sb = new StringBuilder();
        sb.Append("<?xml version=\"1.0\" encoding=\"gb2312\" standalone=\"yes\" ?>\r\n");
        sb.Append("<rss version='2.0' xmlns:dc=\"http://purl.org/dc/elements/1.1/\"\r\n");
        sb.Append("xmlns:trackback=\"http://madskills.com/public/xml/rss/module/trackback/\"\r\n");
        sb.Append("xmlns:wfw=\"http://wellformedweb.org/CommentAPI/\" xmlns:slash=\"http://purl.org/rss/1.0/modules/slash/\">\r\n");
        sb.Append("<channel>\r\n");
        sb.Append("<title>MaYi网络</title>\r\n");
        // The channel link is built from the SERVER_NAME server variable, so it follows the host
        // of the request.
        sb.Append("<link>http://" + Request.ServerVariables["SERVER_NAME"] + "</link>\r\n");
        sb.Append("<description>最新50条信息</description>\r\n");
        sb.Append("<copyright>版权所有：www.quametro.example</copyright>\r\n");
        foreach (DataRow dr in conn1.ds.Tables[0].Rows)
        {
            // Each value passes through Clean.Encode before it is placed in element text.
            string blogid = Clean.Encode(dr["blogid"].ToString());
            string blogtitle = Clean.Encode(dr["blogtitle"].ToString());
            string blogtime = Clean.Encode(dr["blogtime"].ToString());
            sb.Append("<item>\r\n");
            sb.Append("<title>" + blogtitle + "</title>\r\n");
            // An item for blogid 7 links to /info_7.htm on the same host.
            sb.Append("<link>http://" + Request.ServerVariables["SERVER_NAME"] + "/info_" + blogid + ".htm</link>\r\n");
            // blogtime is written in its default string form.
            sb.Append("<PubDate>" + blogtime + "</PubDate>\r\n");
            sb.Append("</item>\r\n");
        }
        sb.Append("</channel>\r\n");
        sb.Append("</rss>");
        return sb.ToString();
    }
}
