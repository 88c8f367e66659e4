using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.ConfParamManagement.ViewModels
{
    public class ConfParamViewModel
    {
        [AllowHtml]
        public ConfParameter ConfParam { get; set; }
        /// <summary>
        /// Exempted from request validation so parameter values holding markup can be posted;
        /// without it such requests are rejected.
        /// </summary>
        [AllowHtml]
        public string ParamValue { get; set; }
        public string BankName { get; set; }
        public List<SelectListItem> BankSelectList { get; set; }
        public SearchViewModelBase SearchValues { get; set; } //to keep seach parameters in case to go back to view all
    }
}
