/*
 * Carries search results of non-settled transactions, with the decimal fraction for amounts and a
 * list of transactions.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.ViewModels
{
    public class SettleTransactionDetailsModel : SearchViewModelBase
    {
        public int DecimalFraction { get; set; }
        public bool IsSettle { get; set; }
        /// <summary>
        /// The rows found by the search.
        /// </summary>
        public List<AMSTransactionNonSettledSearch> TransactionQueryResult { get; set; }
        public string TxnList { get; set; }
    }
}
