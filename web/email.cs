/*
 * Sends mail through the jmail Message component and writes internal messages to the msg table.
 * dealEmail links the parts. It reads the sender account and SMTP server with vtconfig.GetElement,
 * looks up the recipient by loginid through DBHelper.GetScalar, and calls the sendEmail overload
 * without attachments. Both sendEmail overloads set up the message the same way, split recipients
 * on ';' and return the result of Send, and the longer one also attaches comma-separated file
 * paths.
 */
using System;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Data.SqlClient;
using jmail;

/// <summary>
/// emial 发送邮件用
/// </summary>
public class email
{
    #region 发送邮件方法重载(带附件)

    /// <summary>
    /// 方法重载
    /// </summary>
    /// <param name="mialFrom">邮箱地址</param>
    /// <param name="fromName">发送的姓名</param>
    /// <param name="mailUserName">发送邮箱用户名</param>
    /// <param name="mailUserPass">发送邮箱用户密码</param>
    /// <param name="recipient">收件人</param>
    /// <param name="subject">主题</param>
    /// <param name="body">内容</param>
    /// <param name="mialService">服务器地址</param>
    /// <param name="fj">附件地址，多个则用逗号隔开</param>
    /// <returns>true or false</returns>
    public static bool sendEmail(string mialFrom, string fromName, string mailUserName, string mailUserPass,
                                string recipient, string subject,
                                string body, string mialService, string fj)
    {

        Message jmail = new Message();

        jmail.Silent = true;
        jmail.Logging = true;
        jmail.Charset = "GB2312";
        jmail.ISOEncodeHeaders = false;
        jmail.From = mialFrom;
        jmail.FromName = fromName;
        jmail.MailServerUserName = mailUserName;
        jmail.MailServerPassWord = mailUserPass;

        // Every piece between ';' is added, including the empty piece a trailing ';' leaves.
        string[] RecAddress = recipient.Split(';');
        for (int i = 0; i < RecAddress.Length; i++)
        {
            jmail.AddRecipient(RecAddress[i], "", "");
        }


        jmail.Subject = subject;
        jmail.Body = body;

        // Pieces are trimmed and blank ones skipped, so a blank fj or stray commas add no
        // attachment.
        string[] RecAddress2 = fj.Split(',');
        if (RecAddress2.Length > 0)
        {
            for (int i = 0; i < RecAddress2.Length; i++)
            {
                if (RecAddress2[i].Trim() != "")
                    jmail.AddAttachment(RecAddress2[i].Trim(), true, null);
            }
        }
        return jmail.Send(mialService, false);



    }
    #endregion

    #region 发送邮件方法重载(不带附件)
    /// <summary>
    /// 方法重载
    /// </summary>
    /// <param name="mialFrom">邮箱地址</param>
    /// <param name="fromName">发送的姓名</param>
    /// <param name="mailUserName">发送邮箱用户名</param>
    /// <param name="mailUserPass">发送邮箱用户密码</param>
    /// <param name="recipient">收件人</param>
    /// <param name="subject">主题</param>
    /// <param name="body">内容</param>
    /// <param name="mialService">服务器地址</param>
    /// <returns>true or false</returns>
    public static bool sendEmail(string mialFrom, string fromName, string mailUserName, string mailUserPass,
                                 string recipient, string subject,
                                 string body, string mialService)
    {

        Message jmail = new Message();

        jmail.Silent = true;
        jmail.Logging = true;
        jmail.Charset = "GB2312";
        jmail.ISOEncodeHeaders = false;
        jmail.From = mialFrom;
        jmail.FromName = fromName;
        jmail.MailServerUserName = mailUserName;
        jmail.MailServerPassWord = mailUserPass;

        string[] RecAddress = recipient.Split(';');
        for (int i = 0; i < RecAddress.Length; i++)
        {
            jmail.AddRecipient(RecAddress[i], "", "");
        }


        jmail.Subject = subject;
        jmail.Body = body;
        return jmail.Send(mialService, false);


    }
    #endregion

    #region 系统消息send
    /// <summary>
    /// 系统消息send
    /// </summary>
    /// <param name="receiverLoginid">接受者</param>
    /// <param name="senderLoginid">发送者</param>
    /// <param name="topic">主题</param>
    /// <param name="contents">内容</param>
    /// <param name="DateTime_now">当前时间</param>
    /// <param name="toDo">状态</param>
    public static void sendSystemMsg(string receiverLoginid, string senderLoginid, string topic, string contents, DateTime DateTime_now, int toDo)
    {
        // A blank receiver returns without inserting; a null receiver throws on Trim.
        if (receiverLoginid.Trim() == "") { return; }
        string insertStr = "insert into msg (receiverid, senderid,topic,contents,cdate,toDo) values (@receiverid,@senderid,@topic,@contents,@cdate,@toDo)";

        // The (object) cast lets ?? put "" in place of a null sender, topic or contents. The
        // receiver needs no such guard because the Trim above already rules out null.
        DBHelper.ExecuteCommand(insertStr,
            new SqlParameter("@receiverid", receiverLoginid),
            new SqlParameter("@senderid", (object)senderLoginid ?? ""),
            new SqlParameter("@topic", (object)topic ?? ""),
            new SqlParameter("@contents", (object)contents ?? ""),
            new SqlParameter("@cdate", DateTime_now),
            new SqlParameter("@toDo", toDo));

    }
    #endregion

    #region dealEmail
    /// <summary>
    /// 获取配置 
    /// </summary>
    /// <param name="result"></param>
    /// <param name="loginid"></param>
    /// <param name="type"></param>
    /// <param name="mappath"></param>
    public static void dealEmail(string result, string loginid, string type, string mappath)
    {
        string techEmail = vtconfig.GetElement(mappath, "techEmail");
        string techPass = vtconfig.GetElement(mappath, "techPass");
        string smtp = vtconfig.GetElement(mappath, "smtp"); 
        // Returns silently unless the sender contains '@' and the password and server are
        // non-empty, so missing settings simply send nothing.
        if (techEmail.Trim() == "" || !techEmail.Contains("@") || techPass == "" || smtp == "")
        {
            return;
        }
        // A missing row or NULL email becomes "", which fails the '@' test below, so no mail is
        // sent.
        string addrTo = Convert.ToString(DBHelper.GetScalar("select email from emailAddr where loginid=@loginid", new SqlParameter("@loginid", (object)loginid ?? "")));
        if (addrTo != "" && addrTo.Contains("@"))
        {
            try
            {
                string system_name = "维通图文档管理系统邮件";
                // techEmail is both the sender address and the login user name; type becomes the
                // subject and result the body.
                sendEmail(techEmail, system_name, techEmail, techPass, addrTo, type, result, smtp);
            }
            catch
            {
                // Send failures are swallowed here, but a database error from the lookup above is
                // outside the try and still reaches the caller.
                return;
            }
        }
    }
    #endregion
}
