/*
 * Returns the ISOQR text and long TxnId of a generated QR and flags an inactive merchant or
 * terminal, beside the inherited Success and Message.
 */
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    /// <summary>
    /// Summary description for GenerateQRResponse
    /// </summary>
    [DataContract]
    public class GenerateQrResponse : PayLinkResponseBase
    {
        [DataMember]
        public string ISOQR { get; set; }
        [DataMember]
        public long TxnId { get; set; }

        [DataMember]
        public bool InActiveMerchantOrTerminal { get; set; }
    }
}
