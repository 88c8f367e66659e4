/*
 * Request carrying a bulk R2P file for one merchant: name, path, the entries as one string in R2P
 * and their count in R2PCount.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class ValidateBulkR2PReq : TransformRequestBase
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public string R2P { get; set; }

        [DataMember]
        public int R2PCount { get; set; }
    }
}
