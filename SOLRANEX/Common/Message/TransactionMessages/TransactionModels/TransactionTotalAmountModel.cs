
namespace Common.Message.TransactionMessages.TransactionModels
{
    /// <summary>A row of the billing report: a merchant's transactions of one type in the month and their fees.</summary>
    public class TransactionTotalAmountModel
    {
        /// <summary>
        /// The only nullable column; the count and amounts are plain values that read 0 when unset.
        /// </summary>
        public decimal? MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string TransactionType { get; set; }
        public int TransactionCount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal FeeAmount { get; set; }
    }
}
