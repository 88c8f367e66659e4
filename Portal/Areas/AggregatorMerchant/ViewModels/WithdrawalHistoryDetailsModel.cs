/*
 * View model for the withdrawal history details search, holding the result rows, the selected
 * merchant and the merchant drop-down list.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using Portal.Models;

namespace Portal.Areas.AggregatorMerchant.ViewModels
{
    public class WithdrawalHistoryDetailsModel : SearchViewModelBase
    {
        public List<WithdrawalHistoryDetailsSearch> TransactionQueryResult { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// This is a nullable long here, while the transaction model uses int?.
        /// </summary>
        public long? MerchantRefID { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public int DecimalFraction { get; set; }
    }
}
