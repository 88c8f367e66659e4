using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// Whether the QR transaction is paid.
    /// </summary>
    [DataContract]
    public class CheckTxnStatusRes : PayLinkResponseBase
    {
        [DataMember]
        public bool IsPaid { get; set; }

        [DataMember]
        public long CubeTxnId { get; set; }

        [DataMember]
        public string TxnDate { get; set; }

        [DataMember]
        public int AmountTrxn { get; set; }
    }
}
