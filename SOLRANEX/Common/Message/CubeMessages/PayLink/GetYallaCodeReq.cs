using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The payment code of a payment order (Cube action GetYallaCode), sent to the payer's e-mail or mobile number.
    /// </summary>
    [DataContract]
    public class GetYallaCodeReq : PayLinkRequestBase
    {
        /// <summary>
        /// An int here but a string in ConfirmPaymentOrderReq.
        /// </summary>
        [DataMember]
        public int OrderId { get; set; }

        /// <summary>
        /// Holds either an e-mail address or a mobile number.
        /// </summary>
        [DataMember]
        public string NotificationValue { get; set; }

        [DataMember]
        public string PayerName { get; set; }
    }
}
