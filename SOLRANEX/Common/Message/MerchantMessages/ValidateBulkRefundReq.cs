/*
 * Request carrying a bulk refund file for a bank: name, path, the entries as one string in Refund
 * and their count in Count.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class ValidateBulkRefundReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public string Refund { get; set; }
    }
}
