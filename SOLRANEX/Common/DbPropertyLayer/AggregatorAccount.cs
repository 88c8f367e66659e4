/*
 * An aggregator's contract and fee terms: contract reference and date, currency, a merchant
 * service fee and separate POS and e-commerce transaction fees.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class AggregatorAccount
    {
        public virtual long Id { get; set; }

        public virtual string ContractRefNum { get; set; }

        public virtual DateTime? ContractDate { get; set; }

        public virtual string Currency { get; set; }

        public virtual decimal MerchantServiceFee { get; set; }

        public virtual decimal TransactionFeePOS { get; set; }

        public virtual decimal TransactionFeeECommerce { get; set; }

        public virtual int? AggregatorTypeId { get; set; }
    }
}
