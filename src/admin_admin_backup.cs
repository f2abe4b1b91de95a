/*
 * Backs up the SQL Server database named in sql_name to a .bak file in the site's App_Data folder
 * named after the current time. The backup runs as a parameterized BACKUP DATABASE command on
 * conn1's connection. Any exception is caught, the connection closed and a failure alert written.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class admin_admin_backup : System.Web.UI.Page
{
    protected admin_admin_menu Admin_menu1;
    protected HtmlInputText sql_name;
    protected HtmlInputSubmit Submit1;
    protected HtmlForm form1;

    Conn conn1= new Conn();
    
    /// <summary>
    /// Unlike the other admin pages, the cookie check runs on every request, including the backup
    /// postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //判断是否有cookie，没有则返回到提示页
        if (Request.Cookies["adminuser"] == null)
        {
            Jscript.Url("../message.aspx?mess=noroles");
        }
    }

    //备份按钮
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        //取得备份的数据文件名称
        DateTime time = System.DateTime.Now;
        string dt = time.ToString("yyyyMMddHHmmss");
        // With a yyyyMMddHHmmss stamp S, the target is <site root>/App_Data/S.bak. BACKUP writes
        // through the database server, so the mapped path has to be reachable and writable from
        // that server.
        string path = Server.MapPath("../") + "App_Data/" + dt + ".bak";
        //编码从文本传过来的值
        string dbname = Clean.Encode(sql_name.Value).ToString();
        //调用try方法捕获错误
        try
        {
            //调用方法先关闭数据库
            conn1.ConnOpen();
            //写备份的SQL
            string cmdText = "backup database @sql_name to disk =@path";
            //调用方法，执行SQL
            conn1.comm = new System.Data.SqlClient.SqlCommand(cmdText, conn1.conn);
            // Database name and path go in as parameters rather than being joined into the command
            // text.
            conn1.comm.Parameters.Add("@sql_name", SqlDbType.VarChar).Value = dbname;
            conn1.comm.Parameters.Add("@path", SqlDbType.VarChar).Value = path;
            // The connection is opened explicitly just before execution; the catch block closes it
            // again, and SqlConnection.Close is harmless on a connection that never opened.
            conn1.conn.Open();
            conn1.comm.ExecuteNonQuery();
            conn1.conn.Close();
            //提示备份成功
            Jscript.Alert("备份成功！数据库备份在App_Data文件下以时间命名的.bak文件！");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
        }
        catch
        {
            conn1.conn.Close();
            //备份失败
            Response.Write("<script>alert(\"备份失败!\");</script>");
            Jscript.Url("" + Request.Url.AbsoluteUri + "");

        }
    }
}
