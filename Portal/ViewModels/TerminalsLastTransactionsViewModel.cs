/*
 * Holds last-transaction rows per terminal with optional merchant and branch filters, on top of
 * SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;

namespace Portal.ViewModels
{
    public class TerminalsLastTransactionsViewModel : SearchViewModelBase
    {
        public List<TerminalsLastTransaction> TerminalsLastTransactionList { get; set; }
        public int? MerchantRefId { get; set; }
        public long? MerchantBranchId { get; set; }
    }
}
