/*
 * Installment bin search model: result rows, optional bank and bin filters, and a bank dropdown,
 * over the shared search base.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class SearchInstallmentBinViewModel : SearchViewModelBase
    {
        public List<SearchInstallmentBin> InstallmentBin { get; set; }
        /// <summary>
        /// Nullable, so choosing no bank binds as null rather than 0.
        /// </summary>
        public long? BankId { get; set; }
        public string Bin { get; set; }
        public List<SelectListItem> BankList { get; set; }
    }
}
