/*
 * Shows and edits six site settings kept as named entries under connectionStrings in Web.config.
 * On first load, ConfigurationManager copies each entry into its text box. The submit handler
 * loads Web.config as XML, overwrites the connectionString attribute of the add elements with
 * matching names using the posted box values, and saves the file. Entries with other names are
 * left as they are.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class admin_admin_editconfig : System.Web.UI.Page
{
    protected HtmlInputText website;
    protected HtmlInputText cleanword;
    protected HtmlInputText uptype;
    protected HtmlInputText upsize;
    protected HtmlInputText pagecount;
    protected HtmlInputText yanblog;
    protected HtmlInputSubmit Submit1;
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
                // Each lookup throws if its named entry is missing, since the ConnectionStrings
                // indexer then returns null.
                website.Value = ConfigurationManager.ConnectionStrings["website"].ConnectionString.ToString();
                cleanword.Value = ConfigurationManager.ConnectionStrings["cleanword"].ConnectionString.ToString();
                uptype.Value = ConfigurationManager.ConnectionStrings["uptype"].ConnectionString.ToString();
                upsize.Value = ConfigurationManager.ConnectionStrings["upsize"].ConnectionString.ToString();
                pagecount.Value = ConfigurationManager.ConnectionStrings["pagecount"].ConnectionString.ToString();
                yanblog.Value = ConfigurationManager.ConnectionStrings["yanblog"].ConnectionString.ToString();
            }
        }
        // This sits outside the first-load branch, so the confirm prompt is attached on postbacks
        // too and rendered with every response.
        Submit1.Attributes.Add("onclick", "return confirm('你确定要修改配置吗？');"); //先做判断再保存
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        string strpath = Server.MapPath("~/Web.config");
        XmlDocument xds = new XmlDocument();
        // With no resolver, loading does not fetch external DTDs or entities the file refers to.
        xds.XmlResolver = null;
        xds.Load(strpath);
        XmlNodeList nodeList = xds.DocumentElement.SelectNodes("*"); //只取元素，注释等节点不是XmlElement
        // Every child element of the root is visited, but only connectionStrings, compared
        // case-insensitively, is changed.
        foreach (XmlElement xe in nodeList)
        {
            if (xe.Name.ToLower() == "connectionstrings")
            {
                XmlNodeList addNodes = xe.SelectNodes("add"); //只取add，clear等没有name
                if (addNodes.Count > 0)
                {
                    foreach (XmlElement addElement in addNodes)
                    {
                        // The name attribute's InnerXml is matched against the six keys; an add
                        // element without a name attribute would throw here.
                        string n = addElement.Attributes["name"].InnerXml;
                        switch (n)
                        {
                            case "website":
                                addElement.Attributes["connectionString"].Value = website.Value;
                                break;
                            case "cleanword":
                                addElement.Attributes["connectionString"].Value = cleanword.Value;
                                break;
                            case "uptype":
                                addElement.Attributes["connectionString"].Value = uptype.Value;
                                break;
                            case "upsize":
                                addElement.Attributes["connectionString"].Value = upsize.Value;
                                break;
                            case "pagecount":
                                addElement.Attributes["connectionString"].Value = pagecount.Value;
                                break;
                            case "yanblog":
                                addElement.Attributes["connectionString"].Value = yanblog.Value;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        // Overwriting the running application's Web.config makes ASP.NET restart the application,
        // so later requests see the new values.
        xds.Save(strpath);
        Jscript.Url("" + Request.Url.AbsoluteUri + "");
    }

}
