/*
 * Holds the filters, status dropdown and page index for searching detail rows under one
 * BulkR2PMaster, together with that master record and the BulkR2PDetailsSearch rows returned.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkR2PDetailsSearchModel : SearchViewModelBase
    {
        public BulkR2PMaster BulkR2PMaster { get; set; }
        public List<BulkR2PDetailsSearch> BulkR2PDetailsList { get; set; }
        public long? BulkR2PMasterId { get; set; }
        public string ReceiverId { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
        /// <summary>
        /// Kept as a string, so binding does no date or time parsing on it.
        /// </summary>
        public string ExepectedExecutionTime { get; set; }
    }
}
