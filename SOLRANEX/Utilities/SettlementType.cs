namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Kind of the settlement / billing report a bank asks for (FetchMerchantSettlementReq.SettlementType);
    /// CTMS.Constants.SettlementType holds the same values.
    /// </summary>
    public enum SettlementType
    {
        /// <summary>
        /// These values must stay equal to CTMS.Constants.SettlementType, which holds the same
        /// numbers.
        /// </summary>
        TransactionSettlement = 1,
        SucccessfulInquiry = 2,
        SubscribtionDTF = 3,
        FailedTransaction = 4,
        BillingTransaction = 5,
        BillingSubscription = 6
    }
}
