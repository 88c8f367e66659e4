/*
 * Request carrying one R2P to send: merchant and terminal node, the receiver's mobile number and
 * type, amount, references and optional convenience fees.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SendR2PReq : TransformRequestBase
    {
        [DataMember]
        public string BillNumber { get; set; }

        [DataMember]
        public string CustomerLabel { get; set; }

        /// <summary>
        /// Fixed and percentage fees are separate nullable decimals, so either or both may be sent.
        /// </summary>
        [DataMember]
        public decimal? FixedConvenienceFees { get; set; }

        [DataMember]
        public string LoyaltyNumber { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public decimal? PercentageConvenienceFees { get; set; }

        [DataMember]
        public string PurposeOfTransaction { get; set; }

        [DataMember]
        public string ReceiverMobileNumber { get; set; }

        /// <summary>
        /// A plain int code that defaults to 0.
        /// </summary>
        [DataMember]
        public int ReceiverType { get; set; }

        [DataMember]
        public int? TerminalNodeId { get; set; }

        /// <summary>
        /// A string, not a bool.
        /// </summary>
        [DataMember]
        public string TipsEnabled { get; set; }

        [DataMember]
        public string TransactionReference { get; set; }

        /// <summary>
        /// Non-nullable, so it defaults to 0 when unset.
        /// </summary>
        [DataMember]
        public decimal TxnAmount { get; set; }
    }
}
