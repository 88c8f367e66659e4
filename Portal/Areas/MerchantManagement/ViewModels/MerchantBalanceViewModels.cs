/*
 * Defines two search models over MerchantBalance rows. The first adds a non-nullable bank filter
 * for negative balances, and the second filters only by merchant reference.
 */
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class MerchantNegativeBalanceSearchModel : SearchViewModelBase
    {
        public List<MerchantBalance> MerchantBalances { get; set; }
        /// <summary>
        /// Non-nullable, so it stays 0 when no value is bound, unlike the nullable filters beside
        /// it.
        /// </summary>
        public long BankId { get; set; }
        public long? MerchantRefId { get; set; }
        public int? CurrentPageIndex { get; set; }
    }

    public class MerchantBalanceSearchModel : SearchViewModelBase
    {
        public List<MerchantBalance> MerchantBalances { get; set; }
        public long? MerchantRefId { get; set; }
        public int? CurrentPageIndex { get; set; }
    }

}
