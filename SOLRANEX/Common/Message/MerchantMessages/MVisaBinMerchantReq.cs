/*
 * Request carrying a bank, a merchant ref id, an optional aggregator and terminal node, and two
 * flags.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class MVisaBinMerchantReq : TransformRequestBase
    {
        [DataMember]
        public long? AggregatorMerchantRefId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        /// <summary>
        /// Both flags are plain bools and go out as false when unset.
        /// </summary>
        [DataMember]
        public bool IsMerchant { get; set; }

        [DataMember]
        public bool IsSetmVisaBinRange { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public int? TerminalNodeId { get; set; }
    }
}
