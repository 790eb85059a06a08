<%@ Page Language="C#" %>
<%-- 附件下载(downfile.aspx?tblName=msgAttachs&id=附件编号, 由 mail/checkMail.aspx 打开): 交给邮件附件下载页 --%>
<%
    string attName = Convert.ToString(DBHelper.GetScalar("select attName from msgAttachs where id=@id", new System.Data.SqlClient.SqlParameter("@id", Request["id"])));
    Response.Redirect("../mail/QXSWJ.aspx?file=" + Server.UrlEncode(Request["id"]) + "&hz=" + System.IO.Path.GetExtension(attName.Trim()).TrimStart('.'));
%>
