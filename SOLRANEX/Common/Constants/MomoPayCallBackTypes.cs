namespace Common.Constants
{
    /// <summary>
    /// Call-back types (MomoPayCallBackRequest.CallBackType) of the transfers after delivery, as plain ints.
    /// </summary>
    public static class MomoPayCallBackTypes
    {
        /// <summary>
        /// Casting inside a const keeps these as compile-time constants: 7, 15, 17 and 20.
        /// </summary>
        public const int GetTransferDeliveryStatusType = (int)MomoPayCallBackType.TransferDelivery;
        public const int GetTransferCommissionStatus = (int)MomoPayCallBackType.TransferCommission;
        public const int R2PMerchantToOVA = (int)MomoPayCallBackType.R2PMerchantToOVA;
        public const int CheckOVABalanceForRefundToMerchant = (int)MomoPayCallBackType.CheckOVABalanceForRefundToMerchant;
    }
}
