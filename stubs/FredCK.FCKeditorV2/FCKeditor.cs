// Stand-in for the FCKeditor server control (FredCK.FCKeditorV2.FCKeditor): a plain
// textarea whose posted text is the control's Value, the one member the pages use.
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

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<textarea name=\"" + UniqueID + "\" id=\"" + ClientID + "\" rows=\"12\" cols=\"80\">");
            writer.Write(HttpUtility.HtmlEncode(Value));
            writer.Write("</textarea>");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Value) return false;
            Value = posted;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }
}
