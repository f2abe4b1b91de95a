// Stand-in for the FCKeditor.Net rich-text editor control (FredCK.FCKeditorV2.FCKeditor),
// which no package registry here serves. It is not the editor: it renders a plain
// <textarea> holding Value and reads the posted value back on postback.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace FredCK.FCKeditorV2
{
    public class FCKeditor : Control, IPostBackDataHandler
    {
        public string Value
        {
            get { return (string)ViewState["Value"] ?? ""; }
            set { ViewState["Value"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<textarea name=\"" + UniqueID + "\" id=\"" + ClientID + "\" rows=\"15\" cols=\"80\">" + HttpUtility.HtmlEncode(Value) + "</textarea>");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            Value = postCollection[postDataKey] ?? "";
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
