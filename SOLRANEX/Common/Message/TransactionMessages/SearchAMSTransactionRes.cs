/*
 * Answers an AMS transaction search with two row lists, one of them for non-settled rows. It also
 * returns the bank name, two balances, total and net amounts, and the DecimalFraction sent with
 * them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchAMSTransactionRes : TransformResponseBase
    {
        [DataMember]
        public string BankName { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public decimal MerchantAllBalance { get; set; }

        /// <summary>
        /// MerchantBalance is a long, while MerchantAllBalance and the totals are decimals, so this
        /// one field can hold no fractional part.
        /// </summary>
        [DataMember]
        public long MerchantBalance { get; set; }

        [DataMember]
        public decimal TotalAmount { get; set; }

        [DataMember]
        public decimal TotalNetAmount { get; set; }

        [DataMember]
        public List<Common.DbPropertyLayer.AMSTransactionNonSettledSearch> TransactionNonSettledList { get; set; }

        [DataMember]
        public List<Common.DbPropertyLayer.AMSTransactionSearch> TransactionlList { get; set; }
    }
}
