/*
 * Shows the file name and change memo of one oldversion row, chosen by the numeric id request
 * value. Page_Load fills lbl_fname, and getMemo returns the memo text. Each method parses id on
 * its own, so a missing or non-numeric id leaves the label untouched and makes getMemo return the
 * fixed placeholder.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Document_checkMemo : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        long idValue;
        if (Request["id"] != null && long.TryParse(Request["id"].ToString().Trim(), out idValue))
        {
            lbl_fname.Text = LDBcon.comClassRetStr("select fname from oldversion where id=" + idValue, "fname"); 
        }

    }
    protected string getMemo()
    {
        long idValue;
        if (Request["id"] != null && long.TryParse(Request["id"].ToString().Trim(), out idValue))
        { 
            string id=idValue.ToString();
             string memo = LDBcon.comClassRetStr("select memo from oldversion where id=" + id, "memo") ;
             // A blank memo gets the same placeholder text as an unparsable id.
             if (memo == "") {
                 return "------------没有修改备忘---------------";
             }
             else {
                 return memo;
             }
            
        }
            return "------------没有修改备忘---------------";

    }
    
}
