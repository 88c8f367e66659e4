using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// Status inquiry of a QR transaction.
    /// </summary>
    [DataContract]
    public class CheckTxnStatusReq : PayLinkRequestBase
    {
        [DataMember]
        public int TxnId { get; set; }
    }
}
