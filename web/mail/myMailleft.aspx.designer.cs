public partial class SystemManagement_myMailleft
{
    protected global::AjaxControlToolkit.Accordion Accordion1;
}
