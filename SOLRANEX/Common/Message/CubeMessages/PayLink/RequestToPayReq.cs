using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The pay page asks the payer's MoMo wallet (MobileNumber) to pay the merchant's order (PayInterface's
    /// RequestToPayRequest): Amount in major units, Currency its ISO number, the sub merchants' shares of a master
    /// merchant's order (MomoPaySubMerchantsDataStr, JSON), or TxnId of the QR transaction to pay.
    /// </summary>
    [DataContract]
    public class RequestToPayReq : PayLinkRequestBase
    {
        /// <summary>
        /// The payer's MoMo wallet the payment is requested from.
        /// </summary>
        [DataMember]
        public string MobileNumber { get; set; }
        /// <summary>
        /// Text in major units, not a decimal, so it must be parsed before any arithmetic.
        /// </summary>
        [DataMember]
        public string Amount { get; set; }
        [DataMember]
        public string Currency { get; set; }
        /// <summary>
        /// A long, so it reads 0 when the request does not pay a QR transaction.
        /// </summary>
        [DataMember]
        public long TxnId { get; set; }
        /// <summary>
        /// Sub merchants' shares as a JSON string; empty or null for an order that is not a master
        /// merchant's.
        /// </summary>
        [DataMember]
        public string MomoPaySubMerchantsDataStr { get; set; }
        [DataMember]
        public string MerchantReference { get; set; }
    }
}
