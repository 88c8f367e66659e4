/*
 * Carries a search of transfer-after-delivery transactions by mobile number, URN and an optional
 * date range, with the rows found.
 */
using System;
using Portal.Areas.ViewModels;

namespace Portal.ViewModels
{
    public class TransferAfterDeliveryTransactionModel : SearchViewModelBase
    {
        public string MobileNumber { get; set; }
        public System.Collections.Generic.List<Common.Message.TransactionMessages.TransferAfterDeliveryTransaction> TransferAfterDeliveryList { get; set; }
        public string URN { get; set; }
        /// <summary>
        /// Nullable, so either bound can be left unset.
        /// </summary>
        public DateTime? endDate { get; set; }
        public DateTime? startDate { get; set; }
    }
}
