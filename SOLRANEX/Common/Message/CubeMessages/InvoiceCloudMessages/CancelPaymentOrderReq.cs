using System.Runtime.Serialization;
using Common.Constants;
using Framework.Definitions;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Cancels a payment order or changes its status (HMAC: secure hash over OrderId and TxnDateTime).
    /// </summary>
    [DataContract]
    public class CancelPaymentOrderReq : RequestBase
    {
        [DataMember]
        public long OrderId { get; set; }

        [DataMember]
        public string OrderKey { get; set; }

        [DataMember]
        public OrderPaymentStatus Status { get; set; }

        /// <summary>
        /// The hash covers this text as sent, so its format must not change between signing and
        /// checking.
        /// </summary>
        [DataMember]
        public string TxnDateTime { get; set; }

        /// <summary>
        /// The summary names only OrderId and TxnDateTime as hashed, not Status or OrderKey.
        /// </summary>
        [DataMember]
        public string HMAC { get; set; }
    }
}
