/*
 * Holds the filters, status dropdown and page index for searching BulkRefundDetails rows under one
 * BulkRefundMaster, along with that master record.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkRefundDetailsSearchModel : SearchViewModelBase
    {
        public BulkRefundMaster BulkRefundMaster { get; set; }
        public List<BulkRefundDetails> BulkRefundDetailsList { get; set; }
        public long? BulkRefundMasterId { get; set; }
        public string SystemReference { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
        /// <summary>
        /// A plain string, so model binding accepts any text without parsing it as a time.
        /// </summary>
        public string ExepectedExecutionTime { get; set; }
    }
}
