/*
 * Route search model: result rows, optional bank, host and bin filters, and bank and host dropdown
 * lists, over the shared search base.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class SearchRoutesViewModel : SearchViewModelBase
    {
        public List<SearchTransactionRoute> Routes { get; set; }
        public long? BankId { get; set; }
        public int? HostRefId { get; set; }
        /// <summary>
        /// A string here, unlike the int? Bin of BankBinOnusViewModel.
        /// </summary>
        public string Bin { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public List<SelectListItem> HostList { get; set; }
    }
}
