/*
 * Holds the filters of a code tag search page, with its size settings and dropdown lists, on top
 * of SearchViewModelBase.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Portal.Areas.ViewModels;

namespace Portal.ViewModels
{
    public class AllCodeTagViewModel : SearchViewModelBase
    {
        public int CodeTagQRHeight { get; set; }
        public int CodeTagQRWidth { get; set; }
        /// <summary>
        /// Both bounds are nullable, so either end of the creation date range can be left open.
        /// </summary>
        public DateTime? CreationDateFrom { get; set; }
        public DateTime? CreationDateTo { get; set; }
        public string ListWallets { get; set; }
        public long? MerchantBranchId { get; set; }
        /// <summary>
        /// Dropdown items for choosing MerchantBranchId.
        /// </summary>
        public List<SelectListItem> MerchantBranchList { get; set; }
        public int? MerchantRefId { get; set; }
        public int? NodeId { get; set; }
        public int TypeId { get; set; }
        /// <summary>
        /// Dropdown items for choosing TypeId.
        /// </summary>
        public List<SelectListItem> TypeList { get; set; }
    }
}
