/*
 * View model for the aggregator AMS transaction search: it carries the filter inputs (merchant,
 * date range, amount and due ranges), the merchant drop-down, the result rows and the aggregate
 * figures (page count, transaction count, totals) shown with them.
 */
using System;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Portal.Models;


namespace Portal.Areas.AggregatorMerchant.ViewModels
{
    public class AggregatorAMSTransactionModel : SearchViewModelBase
    {
        public List<AggAMSTransactionSearch> TransactionQueryResult { get; set; }
        public int? MerchantRefID { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public int PagesCount { get; set; }
        public int TotalTransactionCount { get; set; }
        public decimal TotalTransactionAmount { get; set; }
        public int DecimalFraction { get; set; }
        public decimal TotalTransactionNetAmount { get; set; }
        public decimal TotalWithdrawalAmount { get; set; }
        /// <summary>
        /// The merchant and date filters are nullable, but these bounds are not, so an unset amount
        /// or due bound reads as 0 rather than null.
        /// </summary>
        public decimal AmountFrom { get; set; }
        public decimal AmountTo { get; set; }
        public decimal DueFrom { get; set; }
        public decimal DueTo { get; set; }
    }
}
