/*
 * Sends one UTF-8 HTML message through an SMTP server with account credentials, reporting success
 * as a bool and keeping the error text in Result.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Belsalia.Net
{
    /// <summary>
    /// 发送 HTML 邮件；Server 可写作 主机:端口
    /// </summary>
    public class Smtp
    {
        private readonly string Server, Account, Password;

        public string Result { get; private set; }

        public Smtp(string Server, string Account, string Password)
        {
            this.Server = Server; this.Account = Account; this.Password = Password;
        }

        public bool Send(string FromAddress, string FromName, string ToAddress, string Subject, string Body)
        {
            try
            {
                // "host:587" splits into a host and port 587, and with no colon port 25 is used; a
                // port that fails to parse lands in the catch like any send failure.
                string[] Host = Server.Split(':');
                using (SmtpClient Client = new SmtpClient(Host[0], Host.Length > 1 ? int.Parse(Host[1]) : 25))
                using (MailMessage Mail = new MailMessage(new MailAddress(FromAddress, FromName, Encoding.UTF8), new MailAddress(ToAddress)))
                {
                    Client.Credentials = new NetworkCredential(Account, Password);
                    Mail.Subject = Subject;
                    Mail.SubjectEncoding = Encoding.UTF8;
                    Mail.Body = Body;
                    Mail.BodyEncoding = Encoding.UTF8;
                    Mail.IsBodyHtml = true;
                    Client.Send(Mail);
                }
                // Result is reset to empty on success, so it always describes the latest call.
                Result = "";
                return true;
            }
            catch (Exception Error)
            {
                Result = Error.Message;
                return false;
            }
        }
    }
}
