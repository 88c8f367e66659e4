/*
 * Carries a force advice: amount, tips and optional fee, the sender and receiver merchants, and
 * optional advice, original transaction and type ids.
 */
namespace Portal.ViewModels
{
    public class ForceAdviceViewModel
    {
        public long? AdviceId { get; set; }
        public decimal Amount { get; set; }
        public decimal? ConvenienceFee { get; set; }
        public long? OriginalTransactionId { get; set; }
        public string QRcode { get; set; }
        public long? ReceiverMerchantId { get; set; }
        public string ReceiverName { get; set; }
        public long? SenderMerchantId { get; set; }
        public decimal Tips { get; set; }
        public long? TransactionTypeID { get; set; }
    }
}
