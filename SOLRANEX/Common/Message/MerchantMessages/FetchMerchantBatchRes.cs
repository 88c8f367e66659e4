/*
 * Answer with the TerminalMerchantBatch and a BankId. The batch type is written fully qualified to
 * Common.DbPropertyLayer.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantBatchRes : TransformResponseBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public Common.DbPropertyLayer.TerminalMerchantBatch TerminalMerchantBatch { get; set; }
    }
}
