// Stand-in for the AjaxControlToolkit Accordion and AccordionPane server controls: plain
// containers. Each pane renders its Header and Content templates; the pane at SelectedIndex
// is marked as the open one. No client-side script.
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(true), PersistChildren(false)]
    public class Accordion : WebControl, INamingContainer
    {
        readonly List<AccordionPane> panes = new List<AccordionPane>();

        public Accordion() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<AccordionPane> Panes { get { return panes; } }

        public int SelectedIndex
        {
            get { return ViewState["SelectedIndex"] == null ? 0 : (int)ViewState["SelectedIndex"]; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void CreateChildControls()
        {
            foreach (AccordionPane pane in panes) Controls.Add(pane);
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < panes.Count; i++)
            {
                panes[i].Selected = i == SelectedIndex;
                panes[i].RenderControl(writer);
            }
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class AccordionPane : WebControl
    {
        readonly Control header = new Control();
        readonly Control content = new Control();

        public AccordionPane() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate Header { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate Content { get; set; }

        internal bool Selected;

        protected override void CreateChildControls()
        {
            if (Header != null) Header.InstantiateIn(header);
            if (Content != null) Content.InstantiateIn(content);
            Controls.Add(header);
            Controls.Add(content);
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(Selected ? "<div class=\"accordionHeaderSelected\">" : "<div class=\"accordionHeader\">");
            header.RenderControl(writer);
            writer.Write("</div><div class=\"accordionContent\">");
            content.RenderControl(writer);
            writer.Write("</div>");
        }
    }
}
