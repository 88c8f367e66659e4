namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// An advice the PWMS must apply to one of its transactions (OriginalTransactionId) whatever its state.
    /// </summary>
    public class WalletForceAdviceReq : PWMSIntegrationRequestBase
    {
        /// <summary>
        /// The nullable ids may be left null, but Amount and Tips are plain decimals and read as 0
        /// when unset.
        /// </summary>
        public long? OriginalTransactionId { get; set; }

        public long? AdviceId { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// ConvenienceFee is nullable, so no fee (null) differs from a zero fee; Tips has no such
        /// difference.
        /// </summary>
        public decimal? ConvenienceFee { get; set; }

        public decimal Tips { get; set; }

        public long? TransactionTypeID { get; set; }

        public long? SenderMerchantId { get; set; }

        public long? ReceiverMerchantId { get; set; }

        public string ReceiverName { get; set; }

        public string QRcode { get; set; }
    }
}
