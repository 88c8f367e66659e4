namespace Common.Constants
{
    /// <summary>
    /// Kinds of MoMo inquiries (values of MomoPayCallBackType).
    /// </summary>
    public enum MomoPayInquireTransactionCategory
    {
        /// <summary>
        /// Value 21, the call-back type of the refund to customers.
        /// </summary>
        RefundBalanceToCustomers = MomoPayCallBackType.RefundBalanceToCustomers
    }
}
