/*
 * Holds the filters, status dropdown and page index used to search detail rows under one
 * BulkMerchantMaster, alongside that master record and the BulkMerchantDetailsModel rows found.
 */
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkMerchantDetailsSearchModel : SearchViewModelBase
    {
        public BulkMerchantMaster BulkMerchantMaster { get; set; }
        public List<BulkMerchantDetailsModel> BulkMerchantDetailsList { get; set; }
        /// <summary>
        /// Nullable, so an absent or blank form field binds to null rather than to 0.
        /// </summary>
        public long? BulkMerchantMasterId { get; set; }
        public int? BankId { get; set; }
        public string MerchantName { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
    }

}
