/*
 * Holds Id and status filters, the status dropdown and a page index for searching BulkRefundMaster
 * records, plus the BulkRefundMasterModel rows found.
 */
using Common.Message.MerchantMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkRefundMasterSearchModel : SearchViewModelBase
    {
        public List<BulkRefundMasterModel> BulkRefundMasters { get; set; }
        public long? Id { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
    }
}
