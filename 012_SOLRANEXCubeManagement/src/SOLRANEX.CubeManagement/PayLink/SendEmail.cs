using System;
using System.IO;
using System.Net.Mail;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Sends an e-mail for the merchant's terminal through the SMTP server of the application's mail settings
    /// (system.net/mailSettings: its host, port and sender address).
    /// </summary>
    public class SendEmail : PayLinkOperationBase<SendEmailReq, PayLinkResponseBase>
    {
        protected override void ExecuteInternal(SendEmailReq requestParameter, PayLinkResponseBase responseParameter)
        {
            if (string.IsNullOrWhiteSpace(requestParameter.EmailAddress))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            using (var message = new MailMessage { Subject = requestParameter.EmailSubject, Body = requestParameter.EmailBody, IsBodyHtml = true })
            using (var client = new SmtpClient())
            {
                foreach (string address in requestParameter.EmailAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    message.To.Add(address.Trim());
                }
                if (!string.IsNullOrWhiteSpace(requestParameter.EmailAttachment))
                {
                    var content = new MemoryStream(Convert.FromBase64String(requestParameter.EmailAttachment));
                    message.Attachments.Add(new Attachment(content, requestParameter.EmailAttachmentName, requestParameter.EmailAttachmentMediaType));
                }
                client.Send(message);
            }
            responseParameter.Success = true;
        }
    }
}
