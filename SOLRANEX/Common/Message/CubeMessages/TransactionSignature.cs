/*
 * Signature upload as a data contract on CubeRequestBase. merchantID and terminalID are its own
 * members, serialized under their lower-case names. The transaction is named by batch, STAN, RRN
 * and auth code together, and sigData holds the signature text.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Card holder signature (base 64) a terminal uploads for a transaction.
    /// </summary>
    [DataContract]
    public class TransactionSignature : CubeRequestBase
    {
        [DataMember]
        public string merchantID { get; set; }

        [DataMember]
        public string terminalID { get; set; }

        [DataMember]
        public string BatchID { get; set; }

        [DataMember]
        public string STAN { get; set; }

        [DataMember]
        public string RRN { get; set; }

        [DataMember]
        public string AuthCode { get; set; }

        [DataMember]
        public string sigData { get; set; }
    }
}
