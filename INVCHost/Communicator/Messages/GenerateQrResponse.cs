/*
 * Adds the generated ISO QR string, its transaction id and an inactive merchant-or-terminal flag
 * to the shared pay-link response.
 */
using INVCHost.Communicator.Bases;
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class GenerateQrResponse : PayLinkBaseResponse
    {
        [DataMember]
        public string ISOQR { get; set; }

        [DataMember]
        public long TxnId { get; set; }

        [DataMember]
        public bool InActiveMerchantOrTerminal { get; set; }
    }
}
