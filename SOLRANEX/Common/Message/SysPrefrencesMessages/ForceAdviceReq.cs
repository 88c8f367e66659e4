/*
 * Force-advice request. Amount and Tips are plain decimals that stay 0 when unset. Every id and
 * ConvenienceFee is nullable, and QRcode and ReceiverName are strings, so each of these may be
 * null.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class ForceAdviceReq : TransformRequestBase
    {
        [DataMember]
        public long? AdviceId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// Because ConvenienceFee is nullable, no fee can be told apart from a fee of zero, which
        /// Tips cannot do.
        /// </summary>
        [DataMember]
        public decimal? ConvenienceFee { get; set; }

        [DataMember]
        public long? OriginalTransactionId { get; set; }

        [DataMember]
        public string QRcode { get; set; }

        [DataMember]
        public long? ReceiverMerchantId { get; set; }

        [DataMember]
        public string ReceiverName { get; set; }

        [DataMember]
        public long? SenderMerchantId { get; set; }

        [DataMember]
        public decimal Tips { get; set; }

        [DataMember]
        public long? TransactionTypeID { get; set; }
    }
}
