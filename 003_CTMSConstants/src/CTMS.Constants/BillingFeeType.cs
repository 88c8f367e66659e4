namespace CTMS.Constants
{
    /// <summary>
    /// The fees a billing report covers (FetchBillingReportReq.FeesType): the fee categories of Common.Constants.FeesType.
    /// </summary>
    public enum BillingFeeType
    {
        Transactional = Common.Constants.FeesType.TransactionFee,
        Subscription = Common.Constants.FeesType.SMS
    }
}
