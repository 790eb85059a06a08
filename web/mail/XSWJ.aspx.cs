/*
 * Streams the stored bytes of a message attachment back to the browser. Page_Load requires a login
 * id in the session and sets the content type from the "hz" query value. It then clears the
 * response and passes the "file" query value to SqlBlobToFile, which writes the blob directly into
 * the response output stream before the response ends. The query only returns an attachment that a
 * msg row sent or received by the logged-in user points to.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
public partial class SystemManagement_XSWJ : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login id the page redirects and stops, and SqlBlobToFile later reads this same
        // session value as a query parameter.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        // Nothing is streamed unless "hz" is present. An extension outside the listed ones leaves
        // the default content type in place.
        if (Request.QueryString["hz"] != null)
        {

            string a = Request.QueryString["hz"].ToString().Trim();

            if (a.ToLower() == "doc")
            {
                Response.ContentType = "Application/msword";
            }
            if (a.ToLower() == "xls")
            {
                Response.ContentType = "Application/vnd.ms-excel";
            }
            if (a.ToLower() == "gif")
            {
                Response.ContentType = "image/gif";
            }
            if (a.ToLower() == "jpg")
            {
                Response.ContentType = "image/jpeg";
            }
            if (a.ToLower() == "png")
            {
                Response.ContentType = "image/png";
            }
            if (a.ToLower() == "bmp")
            {
                Response.ContentType = "image/bmp";
            }
            if (a.ToLower() == "txt")
            {
                Response.ContentType = "text/plain";
            }

            if (a.ToLower() == "ppt")
            {
                Response.ContentType = "application/vnd.ms-powerpoint";
            }
            if (a.ToLower() == "pdf")
            {
                Response.ContentType = "application/pdf";
            }
            if (a.ToLower() == "zip")
            {
                Response.ContentType = "application/zip";
            }
            if (a.ToLower() == "rar")
            {
                Response.ContentType = "application/rar";
            }
            // Clearing drops any buffered page output, so the body holds only the attachment
            // bytes.
            Response.Clear();

            SqlBlobToFile(Request.QueryString["file"].ToString(), Response.OutputStream);
            Response.End();
        }
    }
    protected bool SqlBlobToFile(string attid, System.IO.Stream fs)
    {
        // The flag stays true unless an exception reaches the catch block.
        bool a = true;
        System.Data.SqlClient.SqlConnection conn = LDBcon.getcon();
        conn.Open();
        try
        {

            int trumpImageIndex = 0;
            // The subquery limits the row to ids that appear as attId on a message where the user
            // is receiver or sender, so other ids return no row.
            SqlCommand objSqlCommand = new SqlCommand("SELECT   fcontents   FROM   msgAttachs   WHERE   Id=@id and Id in (select attId from msg where receiverid=@loginid or senderid=@loginid)", conn);
            objSqlCommand.Parameters.AddWithValue("@id", attid);
            objSqlCommand.Parameters.AddWithValue("@loginid", Session["loginid"].ToString());
            SqlDataReader objSqlDataReader = objSqlCommand.ExecuteReader();
            // When no row matches, Read returns false and the GetBytes call below throws, so the
            // method returns false.
            objSqlDataReader.Read();
            // A null buffer makes GetBytes return the field length, which sizes the array; a
            // 2048-byte blob gives a 2048-element array.
            byte[] content = new Byte[objSqlDataReader.GetBytes(trumpImageIndex, 0, null, 0, System.Int32.MaxValue)]; // read all the bytes
            long bytes = objSqlDataReader.GetBytes(trumpImageIndex, 0, content, 0, content.Length);

            objSqlDataReader.Close();
            fs.Write(content, 0, content.Length);
            // This closes the caller's stream, which here is the response output stream.
            fs.Close();
        }
        catch
        {
            a = false;

        }
        finally
        {
            conn.Close();
        }
        return a;
    }
}
