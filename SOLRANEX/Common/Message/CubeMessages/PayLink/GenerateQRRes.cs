using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The QR text and the transaction that waits for its payment.
    /// </summary>
    [DataContract]
    public class GenerateQRRes : PayLinkResponseBase
    {
        [DataMember]
        public string ISOQR { get; set; }

        /// <summary>
        /// A long here, while PayLink CheckTxnStatusReq asks with an int.
        /// </summary>
        [DataMember]
        public long TxnId { get; set; }

        [DataMember]
        public bool InActiveMerchantOrTerminal { get; set; }
    }
}
