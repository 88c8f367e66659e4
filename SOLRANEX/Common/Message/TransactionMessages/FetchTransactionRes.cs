/*
 * Detailed view of one transaction: the TransactionData record plus bank, branch, merchant and
 * terminal-type names, device fingerprint, host and IP address, refund reason, source and creating
 * user, refund button state, multi-refund and void flags, MDR value, order and transaction
 * sources, response code, transaction method and type name, and a DecimalFraction.
 */
using System.Runtime.Serialization;
using Common.Constants;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchTransactionRes : TransformResponseBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string BankName { get; set; }

        [DataMember]
        public string BranchName { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public string DeviceFingerprint { get; set; }

        [DataMember]
        public bool EnableMultiRefund { get; set; }

        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public bool IsVoidEnabled { get; set; }

        /// <summary>
        /// Nullable, so the response can omit this value.
        /// </summary>
        [DataMember]
        public decimal? MDRCalcValue { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public int OrderSource { get; set; }

        /// <summary>
        /// An int rather than a bool, so it can carry more than two states;
        /// FetchTransactionReceiptRes has the same member.
        /// </summary>
        [DataMember]
        public int RefundButton { get; set; }

        [DataMember]
        public string RefundReason { get; set; }

        [DataMember]
        public string RefundSource { get; set; }

        [DataMember]
        public string RefundUserCreator { get; set; }

        [DataMember]
        public string TerminalTypeName { get; set; }

        [DataMember]
        public TransactionData Transaction { get; set; }

        [DataMember]
        public MessageFormat TransactionMessageFormat { get; set; }

        [DataMember]
        public string TransactionMethod { get; set; }

        [DataMember]
        public string TransactionResponseCode { get; set; }

        [DataMember]
        public string TransactionTypeName { get; set; }

        [DataMember]
        public string TxnSource { get; set; }
    }
}
