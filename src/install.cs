/*
 * Runs the one-time setup. The first load puts the bundled SQL script into a hidden field.
 * Submitting writes the entered server, database, user and password into the "Conn" connection
 * string in Web.config, runs the script, and adds the administrator and the counters row. Once
 * that succeeds, it deletes the setup page and the script and moves to the admin login. Any
 * exception in those steps shows a failure alert and reloads the setup page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.SqlClient;

public class install : System.Web.UI.Page
{
    protected HtmlInputText local_ip;
    protected HtmlInputText local_name;
    protected HtmlInputText local_user;
    protected HtmlInputText local_pass;
    protected HtmlInputText name;
    protected HtmlInputText pass;
    protected HtmlInputSubmit Submit1;
    protected HtmlInputHidden mayisql;
    protected HtmlForm form1;

    private Conn conn1 = new Conn();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            //绑定数据库文件
            string path = Server.MapPath("quametro.sql");
            // Encoding.Default reads the script in the server's current ANSI code page, so the
            // file has to be saved in that encoding.
            System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
            mayisql.Value = sr.ReadToEnd();
            sr.Close();
        }
    }

    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        try
        {
            //修改web.config字符串
            string strpath = Server.MapPath("Web.config");
            XmlDocument doc = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities referenced from
            // the file.
            doc.XmlResolver = null;
            doc.Load(strpath);
            XmlNodeList nodeList = doc.DocumentElement.SelectNodes("*"); //只取元素，注释等节点不是XmlElement
            foreach (System.Xml.XmlElement el in nodeList)
            {
                if (el.Name.ToLower() == "connectionstrings")
                {
                    XmlNodeList addNodes = el.SelectNodes("add"); //只取add，clear等没有name
                    if (addNodes.Count > 0)
                    {
                        foreach (System.Xml.XmlElement subel in addNodes)
                        {
                            // Only an add element named "Conn" gets a new connectionString, and
                            // other entries keep their values. An add element without a name
                            // attribute throws here and ends in the catch block.
                            switch (subel.Attributes["name"].InnerXml)
                            {
                                case "Conn":
                                    XmlAttribute connectionString = subel.Attributes["connectionString"];
                                    connectionString.Value = "Server=" + this.local_ip.Value + ";Database=" + this.local_name.Value + ";User ID=" + this.local_user.Value + ";Password=" + this.local_pass.Value + "";
                                    break;
                            }
                        }
                    }
                }
            }

            doc.Save(strpath);
            //执行注册语句
            string username = Clean.Encode(this.name.Value);
            // The password goes through Clean.Encode and is then MD5-hashed to hexadecimal, the
            // same steps reguser uses for members, so login checks must apply the same
            // transformation.
            string userpass = FormsAuthentication.HashPasswordForStoringInConfigFile("" + Clean.Encode(this.pass.Value).ToString() + "", "md5");

            string adminsql = System.IO.File.ReadAllText(Server.MapPath("quametro.sql"), System.Text.Encoding.Default);//数据库文件，不用客户端回传的隐藏域
            string linksql = "insert into admins (adminuser,adminpass,adminroles) values ('" + username + "','" + userpass + "','3');insert into sums (sumuser,sumblog,sumreply,sumip) values ('0','0','0','0')";//执行语句

            conn1.Cmd(adminsql);
            conn1.Cmd(linksql);
            Jscript.Alert("安装程序成功，你的管理员名： " + this.name.Value + " 密码：" + this.pass.Value + " ，点击确定删除安装文件并登录后台！");

            // The files are deleted only after both batches have run without throwing. If either
            // batch fails, the files stay and the catch sends the user back to retry.
            System.IO.File.Delete(Server.MapPath("install.aspx"));
            System.IO.File.Delete(Server.MapPath("quametro.sql"));
            Jscript.Url("admin/login.aspx");
        }
        catch
        {
            Jscript.Alert("安装数据库时失败！");
            Jscript.Url("install.aspx");
        }
    }
}
