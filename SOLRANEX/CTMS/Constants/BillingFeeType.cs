namespace CTMS.Constants
{
    /// <summary>
    /// The fees a billing report covers (FetchBillingReportReq.FeesType), as the billing report page asks for them:
    /// 1 the transactions' fees, 2 the subscriptions' fees.
    /// </summary>
    public enum BillingFeeType
    {
        /// <summary>
        /// Values start at 1, so an unset (zero) FeesType matches neither kind.
        /// </summary>
        Transactional = 1,
        Subscription = 2
    }
}
