// Stand-in for the w3 JMail COM component (jmail.Message): only the members that
// web/email.cs calls. The mail is handed on to System.Net.Mail.SmtpClient;
// the server may be given as "host" or "host:port".
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace jmail
{
    public class Message
    {
        public bool Silent;
        public bool Logging;
        public string Charset = "utf-8";
        public bool ISOEncodeHeaders;
        public string From;
        public string FromName;
        public string MailServerUserName;
        public string MailServerPassWord;
        public string Subject;
        public string Body;
        readonly List<string> recipients = new List<string>();
        readonly List<string> attachments = new List<string>();

        public void AddRecipient(string address, string name, string pgpKey)
        {
            if (address != null && address.Trim() != "") recipients.Add(address.Trim());
        }

        public string AddAttachment(string fileName, bool isInline, string contentType)
        {
            attachments.Add(fileName);
            return fileName;
        }

        public bool Send(string mailServer, bool enque)
        {
            try
            {
                string host = mailServer;
                int port = 25;
                int colon = mailServer.LastIndexOf(':');
                if (colon > 0)
                {
                    host = mailServer.Substring(0, colon);
                    port = int.Parse(mailServer.Substring(colon + 1));
                }
                Encoding enc = Encoding.GetEncoding(Charset);
                using (MailMessage msg = new MailMessage())
                {
                    msg.From = new MailAddress(From, FromName, enc);
                    foreach (string r in recipients) msg.To.Add(r);
                    msg.Subject = Subject;
                    msg.SubjectEncoding = enc;
                    msg.Body = Body;
                    msg.BodyEncoding = enc;
                    foreach (string a in attachments) msg.Attachments.Add(new Attachment(a));
                    SmtpClient client = new SmtpClient(host, port);
                    if (!string.IsNullOrEmpty(MailServerUserName))
                        client.Credentials = new NetworkCredential(MailServerUserName, MailServerPassWord);
                    client.Send(msg);
                }
                return true;
            }
            catch (Exception)
            {
                if (!Silent) throw;
                return false;
            }
        }
    }
}
