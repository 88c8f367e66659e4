/*
 * Request carrying one TerminalMerchantBatch entity from the data layer, sent whole as a data
 * member.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SaveMerchantBatchReq : TransformRequestBase
    {
        [DataMember]
        public TerminalMerchantBatch MerchantBatch { get; set; }
    }
}
