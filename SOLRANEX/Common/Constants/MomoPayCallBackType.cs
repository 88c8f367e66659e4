namespace Common.Constants
{
    /// <summary>
    /// Kind of a MoMo call-back request (MomoPayCallBackRequest.CallBackType): which MoMo call was sent and so which
    /// status check follows it. Values shared with MOMOPayConstants.MOMOPayTransactionType where the call is the same.
    /// </summary>
    public enum MomoPayCallBackType
    {
        TransferDiscount = 1,
        Refund = 2,
        /// <summary>
        /// Alias names give the same value, so RefundStatus cannot be told apart from Refund.
        /// </summary>
        RefundStatus = Refund,
        /// <summary>
        /// The numbers skip 3, 5, 6, 8 and 10-12.
        /// </summary>
        Transfer = 4,
        TransferDelivery = 7,
        SettlementAfterDelivery = TransferDelivery,
        TransferLogisticFees = 9,
        LogisticFees = TransferLogisticFees,
        RetriveR2p = 13,
        RefundFromMerchantToMOMO = 14,
        TransferCommission = 15,
        Commission = TransferCommission,
        TransferAfterDelivery = 16,
        R2PMerchantToOVA = 17,
        ReturnFund = 18,
        FullRefund = 19,
        CheckOVABalanceForRefundToMerchant = 20,
        RefundBalanceToCustomers = 21,
        AutoSettleCommission = 22,
        /// <summary>A merchant's order paid by request to pay (Cube/RequestToPay), checked by CheckRequestToPayStatus.</summary>
        RequestToPay = 23
    }
}
