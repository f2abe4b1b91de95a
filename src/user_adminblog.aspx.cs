/*
 * Lists the logged-in user's own articles 30 per page and deletes one on request. Page_Load counts
 * the user's rows, works out the page count and the requested page, and writes a pager script call
 * into _fenye. It then binds one page of joined blogs and types rows to Repeater1. For each row,
 * Repeater1_ItemCreated copies column values into the page's protected fields and a hidden
 * blogupfile input. The delete command refuses articles that have replies, checks ownership
 * through conn1.blogupfile, removes the attachment files and then deletes the rows.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class user_user_adminblog : System.Web.UI.Page
{
    protected Repeater Repeater1;
    Conn conn1 = new Conn();
    protected string _blogtitle;         //文章标题字符串
    protected string _blogtypename;      //文章类型字符串
    protected string _bloguser;          //用户字符串 
    protected string _bloguptype;        //文章附件字符串
    protected string _blogtime;          //发表时间字符串
    protected string _blogor;            //是否为通过用户 
    #region 全局变量处理开始
    /// <summary>
    /// These fields are overwritten for each repeater row, so they hold the values of the item
    /// created most recently.
    /// </summary>
    protected int _blogid;       //主题id
    protected int _blogtypeid;   //主题类型id
    protected int _bloghot;      //主题是否为热门文章
    protected int _blogreplysum; //回复数 
    protected string _fenye;

    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Request.Cookies["username"] == null)   //cookies如果为空处理
            {
                Jscript.Url("../login.aspx");           //页面加载刷新
            }
            else
            {
                // The name has quotes doubled because it is concatenated into both the count query
                // and the paging queries below.
                string username = Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value.ToString())).Replace("'", "''");
                string sqlselect = "select count(blogid) from blogs where bloguser='" + username + "'";//calss _bloguser 得到目前登录会员数据

                int intsum = conn1.Count(sqlselect);
                int intpagenum = 30;     //每页显示数量
                int intpagepost = 0;     //intpagepost数量
                // This is ceiling division. For example, 61 articles at 30 per page give 2 with
                // remainder 1, so 3 pages; 60 articles give exactly 2 pages; 0 articles give 0
                // pages.
                if (intsum % intpagenum == 0)
                {
                    intpagepost = intsum / intpagenum;
                }
                else
                {
                    intpagepost = intsum / intpagenum + 1;
                }
                int intpagepage;
                if (System.Web.HttpContext.Current.Request.QueryString["page"] != null)
                {
                    try//如果非数字会跳到else
                    {
                        // A value below 1 becomes 1, and non-numeric or out-of-range text throws
                        // and falls back to 1 in the catch. There is no upper bound, so a page
                        // past the last one gives an empty list.
                        intpagepage = Math.Max(1, System.Convert.ToInt32(System.Web.HttpContext.Current.Request.QueryString["page"])); //记录页数，小于1时为1
                    }
                    catch
                    {
                        intpagepage = 1;            //小于10页或请求不为数字时，设置1
                    }
                }
                else
                {
                    intpagepage = 1;            //小于10页没数据时，设置1
                }
                // pager is called with the current page number and the total page count.
                _fenye = "<strong><script language='javascript'>pager('user_adminblog.aspx?'," + intpagepage + "," + intpagepost + ");</script></strong>";
                // With zero articles no query runs and the repeater stays unbound.
                if (intsum != 0)   //如果数量肯定会出现数据条数 
                {
                    string strsql;
                    if (intpagepage == 1)
                    {
                        strsql = "select top  " + intpagenum + " blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloguser,blogs.blogupfile,blogs.bloghot,blogs.blogreplysum,blogs.blogtime,blogs.blogor from types,blogs where blogs.blogtypeid=types.typeid and blogs.bloguser='" + username + "'order by blogs.blogid desc";
                    }//如果当前Page为1或刷新，不要跳页，读取顺序倒序
                    else
                    {
                        // Paging uses TOP with NOT IN. For page 3, the inner query takes this
                        // user's newest 60 blogids and the outer query returns the next 30. Both
                        // parts order by blogid desc so they stay aligned.
                        strsql = "select top " + intpagenum + "  blogs.blogid,blogs.blogtitle,types.typename,blogs.blogtypeid,blogs.bloguser,blogs.blogupfile,blogs.bloghot,blogs.blogreplysum,blogs.blogtime,blogs.blogor from types,blogs where blogs.blogtypeid=types.typeid and blogs.bloguser='" + username + "'and blogs.blogid not in (select top " + (intpagepage - 1) * intpagenum + " blogs.blogid from types,blogs where blogs.blogtypeid=types.typeid and blogs.bloguser='" + username + "'order by blogs.blogid desc) order by blogs.blogid desc";

                    }
                    Repeater1.DataSource = conn1.Xiandatadv(strsql, "blogs");
                    Repeater1.DataBind();
                }
            }
        }
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            // DataItem is set only while the repeater is being data-bound; when items are rebuilt
            // from view state on a postback it is null. The null check below skips the field
            // copying in that case, while the confirm prompt is still attached to the delete
            // button.
            DataRowView drv = (DataRowView)e.Item.DataItem;
            HtmlInputHidden img = ((HtmlInputHidden)e.Item.FindControl("blogupfile"));   //主题附件，隐藏控制
            LinkButton del = (LinkButton)e.Item.FindControl("del");                      //删除按钮
            del.Attributes.Add("onclick", "return confirm('你确定要此删除文章吗，同时删除此上传附件和回复，此操作不可恢复？');");
            if (drv != null)
            {
                //显示数据 
                _blogid = System.Convert.ToInt32(drv["blogid"].ToString());   //显示数据文章id;通过表架构取中间linkbutton删除调用
                // Titles longer than 15 characters are cut to their first 15 characters followed
                // by "..."; a title of exactly 15 characters is shown whole.
                if ((drv["blogtitle"].ToString()).Length > 15)   //如果文章标题>15，截取处理
                {
                    _blogtitle = drv["blogtitle"].ToString().Substring(0, 15) + "...";   //添加省略号
                }
                else
                {
                    _blogtitle = drv["blogtitle"].ToString();
                }
                _blogtypename = drv["typename"].ToString();   //显示数据类型名称
                _blogtypeid = System.Convert.ToInt32(drv["blogtypeid"].ToString());     //显示数据类型id
                _bloguser = drv["bloguser"].ToString();       //显示数据会员
                // The hidden input carries the row's attachment list, but the delete handler
                // replaces it with the database value before using it.
                img.Value = drv["blogupfile"].ToString();     //显示数据，附件，赋值给本页前台HtmlInputHiddenblogupfile控制的Value
                if (drv["blogupfile"].ToString() != "")       //如果附件隐藏域返回值不为空
                {
                    _bloguptype = "<img src='../images/gif.gif' alt='有上传附件'/>"; //返回值显示图片，有附件
                }
                else
                {
                    _bloguptype = "<img src='../images/no.gif' alt='无上传附件'/>"; //否则返回值显示图片，无附件
                }
                _bloghot = System.Convert.ToInt32(drv["bloghot"].ToString());    //热门文章
                _blogreplysum = System.Convert.ToInt32(drv["blogreplysum"].ToString()); //主题回复数

                // blogtime is reparsed from its string form using the server culture, and only the
                // short date is kept.
                _blogtime = Convert.ToDateTime(drv["blogtime"].ToString()).ToShortDateString();//时间，Convert.ToDateTime转换时间类型
                // A blogor of "0" is shown as pending verification in orange; any other value
                // counts as approved.
                if (drv["blogor"].ToString() == "0")                             //如果为0显示提示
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
    protected void Repeater1_ItemCommand(Object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "delcmd")
        {
            // CommandArgument must be the numeric blogid set in the markup; non-numeric text makes
            // ToInt32 throw.
            int delblogid = System.Convert.ToInt32(e.CommandArgument.ToString());           //主题id

            //判断回复，这个必须在第一个位置
            string sqlselect = "select count(replyid) from replys where replyblogid=" + delblogid + "";   //没有回复执行下面的
            int intsum = conn1.Count(sqlselect);
            if (intsum > 0)
            {
                Jscript.Alert("此主题下有数据，无法删除，请先删除回复！");
                Jscript.Url("" + Request.Url.AbsoluteUri + "");
                return;
            }
            //判断回复


            #region 删除主题和附件数据隐藏域

            //删除主题附件
            HtmlInputHidden imgblog = ((HtmlInputHidden)e.Item.FindControl("blogupfile"));   //删除主题附件
            // A null result from conn1.blogupfile for this id and cookie user stops the delete
            // with a redirect before any file or row is touched.
            string upfile = conn1.blogupfile(delblogid, Server.UrlDecode(Clean.Encode(Request.Cookies["username"].Value.ToString())));
            if (upfile == null)   //只能删除自己的文章
            {
                Jscript.Url("../message.aspx?mess=nourl");
                return;
            }
            imgblog.Value = upfile;   //附件以数据库为准
            if (imgblog.Value == "")   //如果附件隐藏域返回值为空
            {
                //不删除
            }
            else   //如果附件隐藏域返回值不为空
            {
                string fileblogup = imgblog.Value.ToString();
                //声明附件名返回值
                string[] fileblogupfile = fileblogup.Split('|');//截取附件名返回值
                foreach (string filedelblogup in fileblogupfile)//声明截取后变量名，循环删除
                {
                    Img.DeleteUpfile(filedelblogup);//Server.MapPath：存储，项目默认上传目录方法，相当于HttpContext.Current.Server.MapPath
                }
            }
            #endregion
            //删除数据执行语句，删除主题和删除回复相关的数据
            conn1.Cmd("delete from blogs where blogid=" + delblogid + ";delete from replys where replyblogid=" + delblogid + ";update sums set sumblog=sumblog-1 where sumid=1");
            // Reloading the same URL rebinds the list without the deleted article.
            Jscript.Url("" + Request.Url.AbsoluteUri + "");//页面加载刷新

        }
    }
}
