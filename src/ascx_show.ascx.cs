/*
 * On first load, reads a notice text file into _gginfo and reads the four site totals from the
 * sums row with sumid 1 into the int fields, using the reader and connection exposed by Conn.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

public partial class ascx_show : System.Web.UI.UserControl
{
    private Conn conn1 = new Conn();
    protected string _gginfo;
    protected int _sumuser, _sumblog, _sumreply, _sumip;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            string path = HttpContext.Current.Server.MapPath("~/txt/gg/gg.txt");
            StreamReader sr = new StreamReader(path, Encoding.Default);
            // The file text is used as read, with no decoding or tag stripping.
            _gginfo = sr.ReadToEnd();
            sr.Close();
            conn1.Xiandatadr("select sumuser,sumblog,sumreply,sumip from sums where sumid=1");
            // If no row has sumid 1, the loop never runs and all four totals stay 0.
            while (conn1.dr.Read())
            {
                _sumuser = Convert.ToInt32(conn1.dr[0].ToString());
                _sumblog = Convert.ToInt32(conn1.dr[1].ToString());
                _sumreply = Convert.ToInt32(conn1.dr[2].ToString());
                _sumip = Convert.ToInt32(conn1.dr[3].ToString());
            }
            // The reader and connection used by Xiandatadr are closed here once reading is done.
            conn1.dr.Close();
            conn1.conn.Close();
        }
    }
}
