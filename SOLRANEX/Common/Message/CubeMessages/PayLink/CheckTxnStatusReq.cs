using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// Status inquiry of a QR transaction.
    /// </summary>
    [DataContract]
    public class CheckTxnStatusReq : PayLinkRequestBase
    {
        /// <summary>
        /// An int, while PayLink GenerateQRRes returns TxnId as a long, so ids beyond int range
        /// cannot be asked.
        /// </summary>
        [DataMember]
        public int TxnId { get; set; }

        /// <summary>A MoMo request to pay's reference (RequestToPay's MoMoPayR2PRef), asked instead of a QR.</summary>
        [DataMember]
        public string MoMoPayR2PRef { get; set; }
    }
}
