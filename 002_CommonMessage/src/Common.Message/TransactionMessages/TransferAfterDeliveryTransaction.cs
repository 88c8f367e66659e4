using Common.DbPropertyLayer;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// A row of the transfer-after-delivery search: the transfer's status with the URN and payer mobile number of its
    /// transaction (the search's filters).
    /// </summary>
    public class TransferAfterDeliveryTransaction : MomoPayTransferAfterDeliveryStatus
    {
        public string URN { get; set; }

        public string MobileNumber { get; set; }
    }
}
