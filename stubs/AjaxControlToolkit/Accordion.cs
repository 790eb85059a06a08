// Stand-in for AjaxControlToolkit's Accordion and AccordionPane (not served by any registry):
// plain server-side containers. Each pane renders as a div holding its child controls; the pane
// at SelectedIndex is marked open (class "accordionSelected"), the others closed.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(false), PersistChildren(true)]
    public class Accordion : WebControl
    {
        public Accordion() : base(HtmlTextWriterTag.Div) { }

        public int SelectedIndex
        {
            get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int i = 0;
            foreach (Control c in Controls)
            {
                AccordionPane pane = c as AccordionPane;
                if (pane != null)
                {
                    pane.CssClass = i == SelectedIndex ? "accordionSelected" : "accordionClosed";
                    i++;
                }
                c.RenderControl(writer);
            }
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class AccordionPane : WebControl
    {
        public AccordionPane() : base(HtmlTextWriterTag.Div) { }
    }
}
