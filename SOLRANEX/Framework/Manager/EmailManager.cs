using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using Common.Constants;

namespace Framework.Manager
{
    /// <summary>
    /// Sends e-mail through the SMTP server the conf parameters name (SmtpHost, SmtpPort, SmtpSenderEmail; SmtpUserName,
    /// SmtpPassword and SmtpEnableSsl when the server asks for them), the bank's own when the bank has them.
    /// </summary>
    public static class EmailManager
    {
        /// <summary>
        /// Sends an HTML message to toEmail, with an attachment when one is given (base64; linked, it can be shown in the
        /// body as cid:attachmentName). Returns whether the server took it; a failure is logged.
        /// </summary>
        public static bool SendEmail(string toEmail, string subject, string body, long? bankId = null,
            string attachmentBase64 = null, string attachmentMediaType = null, string attachmentName = null, bool linked = false)
        {
            string host = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SmtpHost, bankId);
            string sender = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SmtpSenderEmail, bankId);
            int port;
            // Missing host, sender or recipient, or a port that is not an integer, returns false
            // without logging anything.
            if (string.IsNullOrWhiteSpace(host) || string.IsNullOrWhiteSpace(sender) || string.IsNullOrWhiteSpace(toEmail)
                || !int.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SmtpPort, bankId), out port))
            {
                return false;
            }

            try
            {
                // An invalid address makes MailMessage throw; the catch logs it and returns false.
                using (var message = new MailMessage(sender, toEmail.Trim()))
                using (var client = new SmtpClient(host, port))
                {
                    message.Subject = subject;
                    message.SubjectEncoding = Encoding.UTF8;
                    message.Body = body;
                    message.BodyEncoding = Encoding.UTF8;
                    message.IsBodyHtml = true;
                    if (!string.IsNullOrWhiteSpace(attachmentBase64))
                    {
                        // Invalid base64 throws FormatException, which is caught. Disposing the
                        // message also disposes the attachment and its stream. ContentId is
                        // attachmentName as given, even when null.
                        var attachment = new Attachment(new MemoryStream(Convert.FromBase64String(attachmentBase64)), attachmentName ?? "attachment", attachmentMediaType);
                        attachment.ContentId = attachmentName;
                        attachment.ContentDisposition.Inline = linked;
                        message.Attachments.Add(attachment);
                    }
                    string userName = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SmtpUserName, bankId);
                    // Credentials are set only when a user name is configured; the password may
                    // then be empty.
                    if (!string.IsNullOrWhiteSpace(userName))
                    {
                        client.Credentials = new NetworkCredential(userName, SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SmtpPassword, bankId));
                    }
                    client.EnableSsl = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SmtpEnableSsl, bankId);
                    client.Send(message);
                }
                // True means the server accepted the message, not that it was delivered.
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
                return false;
            }
        }
    }
}
