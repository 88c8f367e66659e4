/*
 * Holds a merchant choice, a bank, per-merchant balances and bulk withdrawal responses, plus a
 * total and a decimal-places setting, on top of SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Portal.Areas.ViewModels;
using Portal.Models;
using System;
using System.Collections.Generic;

namespace Portal.ViewModels
{
    public class BulkMerchantWithdrawalViewModel : SearchViewModelBase
    {
        public Int64? merchantRefID { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public Int64? BankId { get; set; }
        /// <summary>
        /// Nullable, so no total and a zero total are distinct.
        /// </summary>
        public decimal? TotalWithdrawalAmount { get; set; }
        public List<MerchantAMSBalance> MerchantAMSBalance { get; set; }
        public List<BulkMerchantWithdrawlRes> BulkMerchantResponse { get; set; }
        public int DecimalFraction { get; set; }
	}
}
