/*
 * Picks the theme folder name for the admin pages and reads that theme's header and footer text
 * files from App_Themes. Each of the three static methods makes the same choice. The "skin" cookie
 * value is used when the cookie exists and names an existing folder under ~/App_Themes. Otherwise
 * the "skin" entry of the connectionStrings section is used. adminhead returns adminhead.txt
 * unchanged, while adminfoot also swaps the $banquan placeholder for Powered.powered.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
public class Adminskin
{
    public Adminskin() { }
    /// <summary>
    /// Returns only the theme name. For example, a cookie value "blue" is kept when
    /// ~/App_Themes/blue exists; a missing cookie or a name with no such folder falls back to the
    /// configured name.
    /// </summary>
    public static string skin()
    {
        string blogskin;
        if (HttpContext.Current.Request.Cookies["skin"] == null)  //Cookies判断
        {
            // The default theme is read from connectionStrings, not appSettings, so a "skin" entry
            // must exist there; if it is missing, the indexer gives null and reading
            // ConnectionString throws.
            blogskin = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();    //配置文件中的项目
        }
        else if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("~/App_Themes/" + HttpContext.Current.Request.Cookies["skin"].Value + "")))   //当不存在时
        {
            blogskin = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();   //配置文件中的项目
        }
        else
        {
            blogskin = HttpContext.Current.Request.Cookies["skin"].Value;   //浏览器缓存目录
        }
        return blogskin;

    }
    /// <summary>
    /// 读取后台页头
    /// </summary>
    public static string adminhead()
    {
        // This is the same cookie-then-config theme rule as skin(), written out again here and in
        // adminfoot, so a change to the rule has to be made in all three methods.
        string blogskin;
        if (HttpContext.Current.Request.Cookies["skin"] == null)  //Cookies判断
        {
            blogskin = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();    //配置文件中的项目
        }
        else if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("~/App_Themes/" + HttpContext.Current.Request.Cookies["skin"].Value + "")))   //当不存在时
        {
            blogskin = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();   //配置文件中的项目
        }
        else
        {
            blogskin = HttpContext.Current.Request.Cookies["skin"].Value;   //浏览器缓存目录
        }
        //路径目录App_Themes下文件目录
        string pathtemplate = HttpContext.Current.Server.MapPath("~/App_Themes/" + blogskin + "/adminhead.txt");  //读取hmtl头部和底部目录
        // Encoding.Default is the server's default ANSI code page, so theme text files must be
        // saved in that encoding for non-ASCII text to read correctly; a theme folder without
        // adminhead.txt makes this constructor throw FileNotFoundException.
        StreamReader sr = new StreamReader(pathtemplate, System.Text.Encoding.Default);  //读取，代码形式声明文件编码为系统默认编码                   
        string str = sr.ReadToEnd();
        sr.Close();                           
        return str;  //输出
    }
    /// <summary>
    /// ReadFoot
    /// </summary>
    public static string adminfoot()
    {
        string blogskin;
        if (HttpContext.Current.Request.Cookies["skin"] == null)  //Cookies判断
        {
            blogskin = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();    //配置文件中的项目
        }
        else if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("~/App_Themes/" + HttpContext.Current.Request.Cookies["skin"].Value + "")))   //当不存在时
        {
            blogskin = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();   //配置文件中的项目
        }
        else
        {
            blogskin = HttpContext.Current.Request.Cookies["skin"].Value;   //浏览器缓存目录
        }
        //路径目录App_Themes下文件目录
        string pathtemplate = HttpContext.Current.Server.MapPath("~/App_Themes/" + blogskin + "/adminfoot.txt");  //读取hmtl头部和底部目录
        StreamReader sr = new StreamReader(pathtemplate, System.Text.Encoding.Default);  //读取，代码形式声明文件编码为系统默认编码                   
        string str = sr.ReadToEnd();
        sr.Close();

        // Every occurrence of the literal text $banquan is replaced; a footer without it comes
        // back unchanged.
        str = str.Replace("$banquan", "" + Powered.powered + "");//页脚
        return str;  //输出
    }
}
