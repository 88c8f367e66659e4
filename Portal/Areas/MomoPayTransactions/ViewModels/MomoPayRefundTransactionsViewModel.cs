/*
 * Carries the refund search filters and one page of result rows between the search view and its
 * controller, on top of the shared search paging fields.
 */
using Common.Message.TransactionMessages;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
namespace Portal.Areas.MomoPayTransactions.ViewModels
{
    public class MomoPayRefundTransactionsViewModel : SearchViewModelBase
    {
        public List<MomoPayRefundTransactionDetailsViewModel> MomoPayRefundTxnDetails { get; set; }
        public long? MerchantId { get; set; }
        public long? TerminalId { get; set; }
        public long? TransactionId { get; set; }
        public long? MasterTransactionId { get; set; }
        public DateTime? DateTime { get; set; }
    }
}
