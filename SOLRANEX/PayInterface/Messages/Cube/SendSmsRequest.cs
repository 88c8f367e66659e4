/*
 * Carries an SMS to send: the mobile number, message text, transaction and receipt references, and
 * an optional NotificationObject of order and payment values.
 */
using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class SendSmsRequest: PayLinkRequestBase
    {
        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string SmsMessage { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string ExternalReceiptNo { get; set; }

        [DataMember]
        public NotificationObject NotificationData { get; set; }

    }

    /// <summary>
    /// It has no DataContract attribute, so DataContractSerializer treats it as a plain type and
    /// serializes all its public read/write properties.
    /// </summary>
    public class NotificationObject
    {

        /// <summary>
        /// A plain int that holds 0 when the sender leaves it out.
        /// </summary>
        public int NotificationType { get; set; }

        /// <summary>What the invoice host tells of its order (the values a bank's order template is filled with).</summary>
        public string MerchantName { get; set; }

        public string PayerName { get; set; }

        public string AmountFormatted { get; set; }

        public string PayLink { get; set; }

        public string MerchantReference { get; set; }

        public string PaidDate { get; set; }

        public string PaymentRefNumber { get; set; }

        public string InvoicePaymentMethod { get; set; }

        public string Description { get; set; }

        public string TransactionAmount { get; set; }
    }
}
