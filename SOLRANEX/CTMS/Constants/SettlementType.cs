namespace CTMS.Constants
{
    /// <summary>
    /// Kind of the settlement / billing report a bank asks for; the values of SOLRANEX.Utilities.SettlementType.
    /// </summary>
    public enum SettlementType
    {
        /// <summary>
        /// Each member copies its SOLRANEX.Utilities value, so the two enums cast to each other
        /// without a mapping.
        /// </summary>
        TransactionSettlement = SOLRANEX.Utilities.SettlementType.TransactionSettlement,
        SucccessfulInquiry = SOLRANEX.Utilities.SettlementType.SucccessfulInquiry,
        SubscribtionDTF = SOLRANEX.Utilities.SettlementType.SubscribtionDTF,
        FailedTransaction = SOLRANEX.Utilities.SettlementType.FailedTransaction,
        BillingTransaction = SOLRANEX.Utilities.SettlementType.BillingTransaction,
        BillingSubscription = SOLRANEX.Utilities.SettlementType.BillingSubscription
    }
}
