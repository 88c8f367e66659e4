/*
 * Returns the long TxnId and the MoMoPayR2PRef that CheckTxnStatusRequest can send back.
 */
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class RequestToPayResponse : PayLinkResponseBase
    {
        [DataMember]
        public long TxnId { get; set; }

        [DataMember]
        public string MoMoPayR2PRef { get; set; }
    }
}
