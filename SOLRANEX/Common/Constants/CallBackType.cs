namespace Common.Constants
{
    /// <summary>
    /// Type of a MoMo call-back request as MomoPayRefund saves it (values of MomoPayCallBackType).
    /// </summary>
    public enum CallBackType
    {
        /// <summary>
        /// Bound to MomoPayCallBackType.Refund; only the name differs, the stored number is shared.
        /// </summary>
        MomoTransactionRefund = MomoPayCallBackType.Refund
    }
}
