using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A new payment order of the merchant's terminal (Cube action InitiateOrder, from the pay page's QR link and pay on
    /// delivery): the fields of the pay page's InitiateOrderRequest. NotificationMethod 1 SMS, 2 e-mail.
    /// </summary>
    [DataContract]
    public class InitiateOrderReq : PayLinkRequestBase
    {
        /// <summary>
        /// Decimal in major units, unlike the long piaster amount of InitiateSamsungPayReq and the
        /// string amounts of other PayLink requests.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string InsertionDateTime { get; set; }

        [DataMember]
        public string PayerName { get; set; }

        /// <summary>
        /// Selects what NotificationValue holds: 1 means a mobile number for SMS, 2 an e-mail
        /// address.
        /// </summary>
        [DataMember]
        public int NotificationMethod { get; set; }

        [DataMember]
        public string NotificationValue { get; set; }

        [DataMember]
        public string PreferredDate { get; set; }

        [DataMember]
        public int OrderPaymentStatus { get; set; }

        [DataMember]
        public string PayerAddress { get; set; }

        [DataMember]
        public string BillerRefNumber { get; set; }

        /// <summary>
        /// A number here, while other requests carry the currency as a string code.
        /// </summary>
        [DataMember]
        public int Currency { get; set; }

        [DataMember]
        public string CallbackUrl { get; set; }

        /// <summary>
        /// Set for orders raised from the pay page's QR link rather than pay on delivery.
        /// </summary>
        [DataMember]
        public bool IsFromQRLink { get; set; }
    }
}
