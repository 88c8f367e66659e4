namespace Common.Constants
{
    /// <summary>
    /// Types of MoMo call-back requests of the OVA transfers (values of MomoPayCallBackType).
    /// </summary>
    public enum MOMOPayCallBackType
    {
        /// <summary>
        /// The names differ from MomoPayCallBackType's (RefundFromMerchantToMOMO,
        /// AutoSettleCommission), but the numbers are shared.
        /// </summary>
        Transfer = MomoPayCallBackType.Transfer,
        TransactionRefundFromMerchantToMOMO = MomoPayCallBackType.RefundFromMerchantToMOMO,
        TransferCommission = MomoPayCallBackType.AutoSettleCommission
    }
}
