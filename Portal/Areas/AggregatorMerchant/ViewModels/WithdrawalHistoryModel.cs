/*
 * Search model for the withdrawal history: the base search fields plus nullable start and end
 * dates, DecimalFraction and a TransactionQueryResult string.
 */
using System;
using Portal.Areas.ViewModels;

namespace Portal.Areas.AggregatorMerchant.ViewModels
{
    public class WithdrawalHistoryModel : SearchViewModelBase
    {
        public int DecimalFraction { get; set; }
        public string TransactionQueryResult { get; set; }
        public DateTime? endDate { get; set; }
        public DateTime? startDate { get; set; }
    }
}
