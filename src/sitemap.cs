/*
 * Serves an XML sitemap. It has one entry for the site root, then up to 50 entries for the newest
 * posts by blogtime, each linking to its info_ page with the post date as lastmod. The XML is
 * assembled as text in a StringBuilder and written as the whole response with a text/xml content
 * type.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public class sitemap : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            Response.ContentType = "text/xml";
            Response.Write(GetSitemap());
        }
    }
    private Conn conn1 = new Conn();

    public string GetSitemap()
    {//输出网站地图源代码
        conn1.ConnOpen();
        // The query is set up directly on conn1's public fields. Fill opens and closes the
        // connection itself, so nothing is left open.
        conn1.comm = new SqlCommand("select top 50 blogid,blogtime from blogs order by blogtime desc", conn1.conn);
        conn1.da = new SqlDataAdapter();
        conn1.da.SelectCommand = conn1.comm;
        conn1.ds = new DataSet();
        conn1.da.Fill(conn1.ds, "rss");

        System.Text.StringBuilder strrss = new System.Text.StringBuilder();

        strrss.Append("<?xml version='1.0' encoding='UTF-8'?>\r\n");
        strrss.Append("<urlset xmlns='http://www.google.com/schemas/sitemap/0.84'>\r\n");
        strrss.Append("<url>\r\n");
        strrss.Append("<loc>http://" + Request.ServerVariables["SERVER_NAME"] + "</loc>\r\n");
        strrss.Append("<lastmod>2007-09-01</lastmod>\r\n");
        strrss.Append("<changefreq>always</changefreq>\r\n");
        strrss.Append("<priority>0.8</priority>\r\n");
        strrss.Append("</url>\r\n");
        foreach (DataRow dr in conn1.ds.Tables[0].Rows)
        {
            string artiid = Clean.Encode(dr["blogid"].ToString());
            // Convert.ToDateTime parses the text form of blogtime under the current culture. Only
            // the date is kept, so a post made at 14:30 on some day yields just that day as
            // yyyy-MM-dd.
            DateTime time = Convert.ToDateTime(dr["blogtime"].ToString());
            string timetext = time.ToString("yyyy-MM-dd");
            strrss.Append("<url>\r\n");
            strrss.Append("<loc>http://" + Request.ServerVariables["SERVER_NAME"] + "/info_" + artiid + ".htm</loc>\r\n");
            strrss.Append("<lastmod>" + timetext + "</lastmod>\r\n");
            strrss.Append("<changefreq>always</changefreq>\r\n");
            strrss.Append("</url>\r\n");
        }
        strrss.Append("</urlset>\r\n");
        return strrss.ToString();
    }
}
