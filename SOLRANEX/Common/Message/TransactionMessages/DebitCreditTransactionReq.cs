/*
 * Carries the bank and merchant reference ids, a decimal amount, a TransactionAction value from
 * SOLRANEX.Utilities and a reason string.
 */
using Framework.Definitions.Transform;
using SOLRANEX.Utilities;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// Debits or credits a merchant's balance by a manual transaction.
    /// </summary>
    [DataContract]
    public class DebitCreditTransactionReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        /// <summary>
        /// A decimal, whereas FetchMerchantBalanceRes reports a balance as a long paired with a
        /// DecimalFraction.
        /// </summary>
        [DataMember]
        public decimal AmountTxn { get; set; }

        [DataMember]
        public TransactionAction TransactionAction { get; set; }

        [DataMember]
        public string Reason { get; set; }
    }
}
