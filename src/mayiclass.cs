/*
 * Shared helpers for the pages. Jscript writes inline script for alerts and browser redirects, and
 * Clean encodes and decodes text. Powered, Userskin and Skin build page headers and footers from
 * theme files picked by a "skin" cookie, and Color wraps titles in colored spans. Conn wraps every
 * database call and keeps its connection, command, reader and data objects in public fields. A
 * caller of Xiandatadr, yanreg, yanlogin or url therefore reads conn1.dr and must close both dr
 * and conn itself.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public class Jscript
{
	/// <summary>
	/// JS警示
	/// </summary>
	/// <param name="message">警示内容</param>
	public Jscript()
	{ 
	}
	public static void Alert(string message)
	{
		// JavaScriptStringEncode keeps quotes and line breaks in the message from ending the alert
		// literal. The script is written at the current point of the response output.
		string script = "<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');</Script>";
		System.Web.HttpContext.Current.Response.Write(script);
	}
	/// <summary>
	/// js转向
	/// </summary>
	/// <param name="strurl">转向url</param>
	public static void Url(string strurl)
	{
		// The redirect happens in the browser when the script runs, so the server goes on
		// executing the rest of the calling method and page after this returns.
		string script = "<script language='javascript'>location.href='" + HttpUtility.JavaScriptStringEncode(strurl) + "';</script>";
		System.Web.HttpContext.Current.Response.Write(script);
	}
}

public class Clean
{
	/// <summary>
	/// 字符清理处理
	/// </summary>
	/// <param name="str">字符</param>
	/// <returns></returns>
	public Clean()
	{
	}
	public static string Encode(string str)
	{
		//清理str中的HTML代码
		str = str.Replace("&", "&amp;");
		// The ampersand was replaced first so that the entities added here are not encoded twice:
		// "a<b" becomes "a&lt;b", not "a&amp;lt;b". Decode has no rule for "&apos;", so an encoded
		// apostrophe stays an entity after decoding.
		str = str.Replace("'", "&apos;");
		str = str.Replace("\"", "&quot;");
		str = str.Replace("<", "&lt;");
		str = str.Replace(">", "&gt;");

		//清理str中的SQL语句
		str = str.Trim();
		str = str.Replace("script", "s cript");
		//正则剔除字符
		str = System.Text.RegularExpressions.Regex.Replace(str, "^" + System.Configuration.ConfigurationManager.ConnectionStrings["cleanword"].ConnectionString.ToString() + "$", "*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		return str;
	}
	/// <summary>
	/// "&amp;amp;" is restored first, so "&amp;amp;lt;" becomes "&amp;lt;" after this step and then
	/// "&lt;" at the "&amp;lt;" step. Besides reversing Encode, "&amp;nbsp;" becomes a plain space.
	/// </summary>
	public static string Decode(string str)
	{
		str = str.Replace("&amp;", "&");
		str = str.Replace("&quot;", "\"");
		str = str.Replace("&lt;", "<");
		str = str.Replace("&gt;", ">");
		str = str.Replace("&nbsp;", " ");
		return str;
	}
}
public class Powered
{
	/// <summary>
	/// 签标
	/// </summary>
	/// <param name="website"></param>
	/// <param name="powered"></param>
	public Powered()
	{
	}
	/// <summary>
	/// This field is built from the "website" connection string entry when the class is first used.
	/// </summary>
	public static string website = System.Configuration.ConfigurationManager.ConnectionStrings["website"].ConnectionString.ToString() + "_Powered by：www.blogsite.example";
	/// <summary>
	/// This is the markup that Userskin.userfoot and Skin.foot put in place of "$banquan" in theme
	/// footer files.
	/// </summary>
	public static string powered = "<a href='http://www.blogsite.example' target='_blank' style='color:#ff3300'/>QuameTro-BLOG 1.0</a>";
}
public class Userskin
{
	/// <summary>
	/// 会员中心页
	/// </summary>
	/// <returns></returns>
	public Userskin()
	{ 
	}
	private static bool IsThemeName(string name)
	{//皮肤名只能是App_Themes下的一级目录名
		// Rejects empty names, "." and "..", and any character not allowed in a file name, which
		// includes the path separators. What passes can only be a single folder name below
		// App_Themes.
		return !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
	}
	/// <summary>
	/// The cookie is used only when it passes IsThemeName and the folder exists under ~/App_Themes;
	/// otherwise the "skin" connection string entry is the default. For example, a cookie "blue"
	/// with ~/App_Themes/blue present gives "blue", while "../x" gives the configured default.
	/// </summary>
	public static string skin()
	{//用户头
		string strs;
		if (System.Web.HttpContext.Current.Request.Cookies["skin"] == null)
		{
			strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
		}
		else
		{
			if (!IsThemeName(System.Web.HttpContext.Current.Request.Cookies["skin"].Value) || System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + System.Web.HttpContext.Current.Request.Cookies["skin"].Value + "")) == false)
			{
				strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
			}
			else
			{
				strs = System.Web.HttpContext.Current.Request.Cookies["skin"].Value;
			}
		}
		return strs;
	}
	/// <summary>
	/// Picks the theme the same way skin() does and returns the whole of userhead.txt from it.
	/// StreamReader throws if that file is missing.
	/// </summary>
	public static string userhead()
	{//用户头
		string strs;
		if (System.Web.HttpContext.Current.Request.Cookies["skin"] == null)
		{
			strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
		}
		else
		{
			if (!IsThemeName(System.Web.HttpContext.Current.Request.Cookies["skin"].Value) || System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + System.Web.HttpContext.Current.Request.Cookies["skin"].Value + "")) == false)
			{
				strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
			}
			else
			{
				strs = System.Web.HttpContext.Current.Request.Cookies["skin"].Value;
			}
		}
		string path = System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + strs + "/userhead.txt");
		System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
		string strcss = sr.ReadToEnd();
		sr.Close();
		return strcss;
	}
	public static string userfoot()
	{//用户尾
		string strs;
		if (System.Web.HttpContext.Current.Request.Cookies["skin"] == null)
		{
			strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
		}
		else
		{
			if (!IsThemeName(System.Web.HttpContext.Current.Request.Cookies["skin"].Value) || System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + System.Web.HttpContext.Current.Request.Cookies["skin"].Value + "")) == false)
			{
				strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
			}
			else
			{
				strs = System.Web.HttpContext.Current.Request.Cookies["skin"].Value;
			}
		}
		string path = System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + strs + "/userfoot.txt");
		System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
		string strcss = sr.ReadToEnd();
		sr.Close();
		// Every "$banquan" marker in the footer file is replaced with Powered.powered.
		strcss = strcss.Replace("$banquan", "" + Powered.powered + "");
		return strcss;
	}
}
public class Color
{
	/// <summary>
	/// 主题色方法
	/// </summary>
	/// <param name="Select1">主题</param>
	/// <param name="dr">数值</param>
	/// <returns></returns>
	public Color()
	{
	}
	public void Select(System.Web.UI.HtmlControls.HtmlSelect Select1)
	{
		// Inserts seven options at positions 0 to 6, ahead of any existing items. Values "1" to
		// "6" are the ones color() maps to a span color, and "0" leaves a title plain.
		Select1.Items.Insert(0, new ListItem("[无色]", "0"));
		Select1.Items.Insert(1, new ListItem("[红色]", "1"));
		Select1.Items.Insert(2, new ListItem("[绿色]", "2"));
		Select1.Items.Insert(3, new ListItem("[蓝色]", "3"));
		Select1.Items.Insert(4, new ListItem("[紫色]", "4"));
		Select1.Items.Insert(5, new ListItem("[橙色]", "5"));
		Select1.Items.Insert(6, new ListItem("[粉红]", "6"));
	}
	public static string color(string strcolor,string strtitle)
	{
		// Any value other than "1" to "6", including "0" and null, returns the title unchanged.
		// For example, ("3", "Hi") returns "Hi" wrapped in a #0000ff span.
		if (strcolor == "1")
		{
			strtitle = "<span style='color:#ff0000'>" + strtitle + "</span>";
		}
		else if (strcolor == "2")
		{
			strtitle = "<span style='color:#006400;'>" + strtitle + "</span>";
		}
		else if (strcolor == "3")
		{
			strtitle = "<span style='color:#0000ff;'>" + strtitle + "</span>";
		}
		else if (strcolor == "4")
		{
			strtitle = "<span style='color:#9400d3;'>" + strtitle + "</span>";
		}
		else if (strcolor == "5")
		{
			strtitle = "<span style='color:#ff6600;'>" + strtitle + "</span>";
		}
		else if (strcolor == "6")
		{
			strtitle = "<span style='color:#ff44ab;'>" + strtitle + "</span>";
		}
		return strtitle;
	}
}

/// <summary>
/// Every query method calls ConnOpen, which replaces conn with a new, unopened connection built
/// from the "Conn" entry. After a second query, the public fields refer only to the newer objects.
/// </summary>
public class Conn
{
	public Conn()
	{
	}
	public SqlConnection conn;
	public SqlCommand comm;
	public SqlDataAdapter da;
	public SqlDataReader dr;

	public DataSet ds;
	public DataView dv;
	/// <summary>
	/// 连接数据库
	/// </summary>
	public void ConnOpen()
	{
		conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Conn"].ConnectionString.ToString());
	}
	/// <summary>
	/// 执行SQL语句
	/// </summary>
	/// <param name="strcmd">SQL语句</param>
	public void Cmd(string strcmd)
	{
		ConnOpen();
		comm = new SqlCommand(strcmd, conn);
		// Several statements joined with ';' run as one batch, and the connection is opened and
		// closed around the single ExecuteNonQuery.
		conn.Open();
		comm.ExecuteNonQuery();
		conn.Close();
	}
	/// <summary>
	/// 返回第一行第一列
	/// </summary>
	/// <param name="strcmd">SQL语句</param>
	public int Count(string strcmd)
	{
		ConnOpen();
		comm = new SqlCommand(strcmd, conn);
		conn.Open();
		// A query that returns no rows gives a null scalar, which Convert.ToInt32 turns into 0.
		int count = Convert.ToInt32(comm.ExecuteScalar());
		conn.Close();
		return count;
	}
	/// <summary>
	/// 返回数值
	/// </summary>
	/// <param name="strcmd">SQL语句</param>
	public SqlDataReader Xiandatadr(string strcmd)
	{
		ConnOpen();
		comm = new SqlCommand(strcmd, conn);
		conn.Open();
		// The connection stays open for the returned reader, which is also stored in dr. The
		// caller closes conn1.dr and conn1.conn, as info does.
		dr = comm.ExecuteReader();
		return dr;
	}
	/// <summary>
	/// 返回DATAVIEW数值
	/// </summary>
	/// <param name="strcmd">SQL语句</param>
	/// <param name="strtable">数据表</param>
	/// <returns></returns>
	public DataView Xiandatadv(string strcmd, string strtable)
	{
		ConnOpen();
		comm = new SqlCommand(strcmd, conn);
		da = new SqlDataAdapter();
		da.SelectCommand = comm;
		ds = new DataSet();
		// Fill opens the connection itself when it is closed and closes it again afterwards, so no
		// explicit Open is needed here or in Xiandatads.
		da.Fill(ds, "strtable");
		dv = ds.Tables["strtable"].DefaultView;
		return dv;
	}
	/// <summary>
	/// 返回DATASET数值
	/// </summary>
	/// <param name="strcmd">SQL语句</param>
	public DataSet Xiandatads(string strcmd)
	{
		ConnOpen();
		comm = new SqlCommand(strcmd, conn);
		da = new SqlDataAdapter();
		da.SelectCommand = comm;
		ds = new DataSet();
		da.Fill(ds);
		return ds;
	}
	/// <summary>
	/// 判断注册
	/// </summary>
	/// <param name="strsql"></param>
	/// <returns></returns>
	public bool yanreg(string strsql)
	{
		Xiandatadr(strsql);
		// The result is true when the query returns at least one row. Both the reader and the
		// connection remain open either way, so the caller closes them, as reguser does.
		if (dr.Read())
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// 判断登录
	/// </summary>
	/// <param name="strsql"></param>
	/// <returns></returns>
	public bool yanlogin(string strsql)
	{
		// This uses the same row test as yanreg, and the caller must close the reader and
		// connection afterwards.
		Xiandatadr(strsql);
		if (dr.Read())
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public void Select(System.Web.UI.HtmlControls.HtmlSelect Select1, string strsql, string strtext, string strword)
	{//下拉框
		Xiandatadr(strsql);
		Select1.DataTextField = strtext;
		Select1.DataValueField = strword;
		Select1.DataSource = dr;
		Select1.DataBind();
		// After binding the rows, a "0" placeholder is put at the top and selected. This method
		// closes the reader and connection itself.
		Select1.Items.Insert(0, new ListItem("≡ 当前分类 ≡", "0"));
		Select1.Items.FindByValue("0").Selected = true;
		dr.Close();
		conn.Close();
	}
	public void List1(System.Web.UI.WebControls.ListBox ListBox1, string strsql, string strtext, string strword)
	{//列表框
		Xiandatadr(strsql);
		ListBox1.DataTextField = strtext;
		ListBox1.DataValueField = strword;
		ListBox1.DataSource = dr;
		ListBox1.DataBind();
		ListBox1.Items.Insert(0, new ListItem("≡ 当前列表 ≡", "0"));
		ListBox1.Items.FindByValue("0").Selected = true;
		dr.Close();
		conn.Close();
	}
	public void list2(System.Web.UI.WebControls.ListBox ListBox1, string strfilepath)
	{//列表框2
		ArrayList flist = new ArrayList();
		// No text or value field is set, so each item shows the full file path returned by
		// GetFiles as both its text and its value.
		string[] fPaths = System.IO.Directory.GetFiles(strfilepath);
		flist.AddRange(fPaths);
		ListBox1.DataSource = flist;
		ListBox1.DataBind();
		ListBox1.Items.Insert(0, new ListItem("≡ 当前图片列表 ≡", "0"));
		ListBox1.Items.FindByValue("0").Selected = true;
	}
	public void sumip()
	{
		Cmd("update sums set sumip=sumip+1 where sumid=1");
	}
	/// <summary>
	/// 会员自己的文章的附件，不是他的文章返回null
	/// </summary>
	public string blogupfile(int blogid, string bloguser)
	{
		ConnOpen();
		comm = new SqlCommand("select blogupfile from blogs where blogid=@blogid and bloguser=@bloguser", conn);
		comm.Parameters.AddWithValue("@blogid", blogid);
		comm.Parameters.AddWithValue("@bloguser", bloguser);
		conn.Open();
		// ExecuteScalar returns null when no row matches both the id and the user, so another
		// member's post gives null. A NULL column comes back as DBNull, whose ToString gives "".
		object upfile = comm.ExecuteScalar();
		conn.Close();
		return upfile == null ? null : upfile.ToString();
	}
	public bool url(string strurl)
	{
		ConnOpen();
		comm = new SqlCommand("select urlsite from urls where urlsite=@urlsite", conn);
		comm.Parameters.AddWithValue("@urlsite", strurl);
		conn.Open();
		dr = comm.ExecuteReader();
		// The result is true when urlsite matches the argument exactly. The reader and connection
		// are left open for the caller to close.
		if (dr.Read())
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}

public class Skin
{
	/// <summary>
	/// 皮肤
	/// </summary>
	/// <param name="head">头模板</param>
	/// <param name="foot">尾模板</param>
	/// <returns></returns>
	public Skin()
	{ 
	}
	private static bool IsThemeName(string name)
	{//皮肤名只能是App_Themes下的一级目录名
		return !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
	}
	public static string skin()
	{//模板头
		string strs;
		if (System.Web.HttpContext.Current.Request.Cookies["skin"] == null)
		{
			strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
		}
		else
		{
			// The theme is picked by the same rule as Userskin.skin: a valid cookie naming an
			// existing App_Themes folder, or else the configured default.
			if (!IsThemeName(System.Web.HttpContext.Current.Request.Cookies["skin"].Value) || System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + System.Web.HttpContext.Current.Request.Cookies["skin"].Value + "")) == false)
			{
				strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
			}
			else
			{
				strs = System.Web.HttpContext.Current.Request.Cookies["skin"].Value;
			}
		}
		return strs;
	}
	public static string head()
	{//模板头
		string strs;
		if (System.Web.HttpContext.Current.Request.Cookies["skin"] == null)
		{
			strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
		}
		else
		{
			if (!IsThemeName(System.Web.HttpContext.Current.Request.Cookies["skin"].Value) || System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + System.Web.HttpContext.Current.Request.Cookies["skin"].Value + "")) == false)
			{
				strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
			}
			else
			{
				strs = System.Web.HttpContext.Current.Request.Cookies["skin"].Value;
			}
		}		
		// head.txt from the chosen theme is read whole and returned after the IP counting below.
		string path = System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + strs + "/head.txt");
		System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
		string strcss = sr.ReadToEnd();
		sr.Close();
		//换IP
		DateTime dtn = System.DateTime.Now;
		// The comparison matches only during the minute the local short time reads "00:00" in the
		// current culture's format. In that minute an already expired "ip" cookie is sent, so the
		// browser drops its counter cookie.
		if (dtn.ToShortTimeString() == "00:00")
		{
			HttpCookie iccookie = new HttpCookie("ip");
			iccookie.Value = System.Web.HttpContext.Current.Request.UserHostAddress.ToString();
			iccookie.Expires = DateTime.Now.AddDays(-1);
			System.Web.HttpContext.Current.Response.Cookies.Add(iccookie);
		}
		// A request without the "ip" cookie gets one lasting a day and adds one to sumip through
		// Conn.sumip. Each browser is therefore counted about once a day while it keeps the
		// cookie.
		if (System.Web.HttpContext.Current.Request.Cookies["ip"] == null)
		{
			HttpCookie iccookie = new HttpCookie("ip");
			iccookie.Value = System.Web.HttpContext.Current.Request.UserHostAddress.ToString();
			iccookie.Expires = DateTime.Now.AddDays(1);
			System.Web.HttpContext.Current.Response.Cookies.Add(iccookie);
			Conn conn1 = new Conn();
			conn1.sumip();
		}
		return strcss;
	}
	public static string foot()
	{//模板尾
		string strs;
		if (System.Web.HttpContext.Current.Request.Cookies["skin"] == null)
		{
			strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
		}
		else
		{
			if (!IsThemeName(System.Web.HttpContext.Current.Request.Cookies["skin"].Value) || System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + System.Web.HttpContext.Current.Request.Cookies["skin"].Value + "")) == false)
			{
				strs = System.Configuration.ConfigurationManager.ConnectionStrings["skin"].ConnectionString.ToString();
			}
			else
			{
				strs = System.Web.HttpContext.Current.Request.Cookies["skin"].Value;
			}
		}
		string path = System.Web.HttpContext.Current.Server.MapPath("~/App_Themes/" + strs + "/foot.txt");
		System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
		string strcss = sr.ReadToEnd();
		sr.Close();
		// As in Userskin.userfoot, "$banquan" in foot.txt becomes Powered.powered.
		strcss = strcss.Replace("$banquan", "" + Powered.powered + "");
		return strcss;
	}
}
