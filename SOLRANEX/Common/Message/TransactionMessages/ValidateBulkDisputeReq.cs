/*
 * Sends a bulk dispute for validation with its bank, a count, the dispute content as one string,
 * and a file name and path.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class ValidateBulkDisputeReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public string Dispute { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FilePath { get; set; }
    }
}
