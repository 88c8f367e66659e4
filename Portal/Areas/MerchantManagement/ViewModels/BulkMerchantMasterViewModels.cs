/*
 * Holds Id, bank and status filters with their dropdown sources and a page index for searching
 * BulkMerchantMaster records, plus the BulkMerchantMasterModel rows found.
 */
using Common.Message.MerchantMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkMerchantMasterSearchModel : SearchViewModelBase
    {
        public List<BulkMerchantMasterModel> BulkMerchantMasters { get; set; }
        public long? Id { get; set; }
        public int? BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }

    }

}
