using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>An e-mail the invoice host asks the Cube to send (its SendEmailRequest): the attachment is base64.</summary>
    [DataContract]
    public class SendEmailRequest : PayLinkRequestBase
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

        /// <summary>0 none, 1 attachment, 2 linked resource (shown in the body).</summary>
        [DataMember]
        public int AttachmentType { get; set; }

        [DataMember]
        public NotificationObject NotificationData { get; set; }
    }
}
