using Common.DbPropertyLayer;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// A row of the transfer-after-delivery search: the transfer's status with the URN and payer mobile number of its
    /// transaction (the search's filters), and the count of the search's rows.
    /// </summary>
    public class TransferAfterDeliveryTransaction : MomoPayTransferAfterDeliveryStatus
    {
        public string URN { get; set; }

        public string MobileNumber { get; set; }

        /// <summary>
        /// Holds the count for the whole search, not for this row, so the same value repeats across
        /// rows.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
