/*
 * Email request built on PayLinkBaseRequest: recipient, subject and body, an optional attachment
 * described by its content, media type, name and AttachmentType, and a NotificationObject of
 * payment details.
 */
using INVCHost.Enums;
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class SendEmailRequest : PayLinkBaseRequest
    {
        [DataMember]
        public string EmailAddress { get; set; }

        [DataMember]
        public string EmailSubject { get; set; }

        [DataMember]
        public string EmailBody { get; set; }

        /// <summary>
        /// The attachment travels as a string, and EmailAttachmentMediaType and EmailAttachmentName
        /// describe it.
        /// </summary>
        [DataMember]
        public string EmailAttachment { get; set; }

        [DataMember]
        public string EmailAttachmentMediaType { get; set; }

        [DataMember]
        public string EmailAttachmentName { get; set; }

        [DataMember]
        public AttachmentType AttachmentType { get; set; }

        [DataMember]
        public NotificationObject NotificationData { get; set; }

        /// <summary>
        /// Nullable long, so requests without this reference number leave it null.
        /// </summary>
        [DataMember]
        public long? BraroNiaRefNo { get; set; }

    }

    /// <summary>
    /// Has no DataContract attribute, so a contract-aware serializer treats each public read/write
    /// property as a member; amounts and dates are held as strings rather than numbers or dates.
    /// </summary>
    public class NotificationObject
    {
        public string MerchantName { get; set; }

        public string PayerName { get; set; }

        public string AmountFormatted { get; set; }

        public string PayLink { get; set; }

        public string MerchantReference { get; set; }

        public string WalletService { get; set; }

        public string PaidDate { get; set; }

        public string PaymentRefNumber { get; set; }

        public string InvoicePaymentMethod { get; set; }

        public string Description { get; set; }

        public string TransactionAmount { get; set; }

        public NotificationType NotificationType { get; set; }
    }
}
