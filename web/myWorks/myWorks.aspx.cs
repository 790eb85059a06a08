/*
 * Page code-behind whose load handler is empty, so it adds no server logic.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class myWorks_myWorks : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
