using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// An e-mail to send for the merchant's terminal (Cube action SendEmail, from the invoice host): HTML body, one or
    /// more addresses separated by ';' and an optional attachment (base64, with its media type and name).
    /// </summary>
    [DataContract]
    public class SendEmailReq : PayLinkRequestBase
    {
        [DataMember]
        public string EmailAddress { get; set; }

        [DataMember]
        public string EmailSubject { get; set; }

        [DataMember]
        public string EmailBody { get; set; }

        [DataMember]
        public string EmailAttachment { get; set; }

        [DataMember]
        public string EmailAttachmentMediaType { get; set; }

        [DataMember]
        public string EmailAttachmentName { get; set; }
    }
}
