/*
 * Identifies a transaction for a status query through an int TxnId and the MoMoPayR2PRef string.
 */
using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class CheckTxnStatusRequest : PayLinkRequestBase
    {
        [DataMember]
        public int TxnId { get; set; }
        [DataMember]
        public string MoMoPayR2PRef { get; set; }
    }
}
