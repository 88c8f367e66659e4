/*
 * Edit model for one installment bin, paired with a bank dropdown list.
 */
using Common.DbPropertyLayer;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class InstallmentBinViewModel
    {
        public InstallmentBin InstallmentBin { get; set; }
        public List<SelectListItem> BankList { get; set; }
    }
}
