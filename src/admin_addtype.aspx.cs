/*
 * Lets an admin list, add, rename, reorder and delete rows of the types table through a Repeater.
 * On the first non-postback load, all types are bound in typeorder order. The add button and each
 * row's edit and delete commands write to the database, then hand this page's own URL to
 * Jscript.Url. A request without an adminuser cookie gets the noroles message URL instead of the
 * list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class admin_admin_addtype : System.Web.UI.Page
{
    protected Repeater Repeater1;
    protected HtmlInputText typename;
    private Conn conn1 = new Conn();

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
                // The Repeater binds straight from the open reader in conn1.dr, so the reader and
                // connection are closed only after DataBind has consumed every row.
                conn1.Xiandatadr("select typeid,typename,typeorder from types order by typeorder asc");
                Repeater1.DataSource = conn1.dr;
                Repeater1.DataBind();
                conn1.dr.Close();
                conn1.conn.Close();
            }
        }

    }

    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        string name = Clean.Encode(typename.Value.ToString());
        conn1.ConnOpen();
        conn1.conn.Open();
        // Only typename is inserted, so a new type takes whatever typeorder the table supplies
        // until it is edited.
        conn1.comm = new SqlCommand("insert into types (typename) values (@typename)", conn1.conn);
        conn1.comm.Parameters.AddWithValue("@typename", name);
        conn1.comm.ExecuteNonQuery();
        conn1.conn.Close();
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }
    protected void Repeater1_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Button del = (Button)e.Item.FindControl("del");
            del.Attributes.Add("onclick", "return confirm('你确定要删除此分类吗？');");
        }
    }
    protected void Repeater1_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        // Both row inputs are read and parsed before the command is checked, so order text that
        // Convert.ToInt32 cannot parse throws even on delete.
        HtmlInputText typename1 = (HtmlInputText)e.Item.FindControl("typename1");
        HtmlInputText typeorder1 = (HtmlInputText)e.Item.FindControl("typeorder1");
        string name1 = Clean.Encode(typename1.Value.ToString());
        int order1 = Convert.ToInt32(Clean.Encode(typeorder1.Value.ToString()));
        if (e.CommandName == "editcmd") //修改
        {
            int typeId = Convert.ToInt32(e.CommandArgument.ToString()); //取得本行的编号
            conn1.ConnOpen();
            conn1.conn.Open();
            // The name is a parameter, while order and id are integers written into the SQL text,
            // e.g. order 5 and id 12 give typeorder='5' where typeid=12.
            conn1.comm = new SqlCommand("update types set typename=@typename,typeorder='" + order1 + "' where typeid=" + typeId.ToString() + "", conn1.conn);
            conn1.comm.Parameters.AddWithValue("@typename", name1);
            conn1.comm.ExecuteNonQuery();
            conn1.conn.Close();
            Jscript.Url("" + Request.Url.AbsoluteUri + "");
        }
        else //删除
        {
            int typeId = Convert.ToInt32(e.CommandArgument.ToString()); //取得本行的编号
            //判断此项有没博客
            string sql = "select count(blogid) from blogs where blogtypeid=" + typeId + "";
            // A type that any blog still uses (count above zero) is refused, so no blog is left
            // pointing at a removed type.
            int total = conn1.Count(sql);
            if (total > 0)
            {
                Jscript.Alert("此分类下有数据，无法删除！");
                Jscript.Url("" + Request.Url.AbsoluteUri + "");
            }
            else
            {
                conn1.Cmd("delete from types where typeid=" + typeId + "");//删除
                Jscript.Url("" + Request.Url.AbsoluteUri + "");
            }
        }
    }
}
