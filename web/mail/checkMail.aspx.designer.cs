public partial class mail_checkMail
{
    protected global::System.Web.UI.WebControls.DetailsView DetailsView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
}
