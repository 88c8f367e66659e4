namespace Common.DbPropertyLayer
{
    /// <summary>
    /// What one withdrawal of an aggregator took from one of its merchants (solranex_AggWithdrawalHistoryDetailsSearch):
    /// the amount (minor units), the merchant's withdrawal movement (AMSId) and how many movements it withdrew.
    /// </summary>
    public class WithdrawalHistoryDetailsSearch
    {
        public virtual long Id { get; set; }

        public virtual long WithdrawalHistoryId { get; set; }

        /// <summary>
        /// MerchantRefID is the numeric key; MerchantId is a separate string identifier of the same
        /// merchant.
        /// </summary>
        public virtual long MerchantRefID { get; set; }

        public virtual string MerchantId { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual decimal Amount { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no movement id.
        /// </summary>
        public virtual long? AMSId { get; set; }

        public virtual int TransactionsCount { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
