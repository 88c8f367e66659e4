namespace Common.Constants
{
    /// <summary>
    /// Constants of the recovery of a merchant's MoMo debt.
    /// </summary>
    public static class MoMoPayConstants
    {
        /// <summary>Result of collecting a merchant's debt (MomoPayRefundTxnDetails.Status).</summary>
        public enum MomoPayPendingTransactionStatus
        {
            Waiting = 1,
            Retrieving_money_successfully = 2,
            Retrieving_money_faied = 3,
            /// <summary>
            /// There is no 4; Partial_retrieving_money is 5, so the values are not a contiguous
            /// range.
            /// </summary>
            Partial_retrieving_money = 5
        }
    }
}
