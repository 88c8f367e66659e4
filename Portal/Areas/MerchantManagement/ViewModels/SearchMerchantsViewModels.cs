/*
 * Collects the filters for the merchant search, the dropdown sources for bank, status, aggregator
 * and documents-received, and two result lists, SearchMerchant and SearchMerchantGrid.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class SearchMerchantsViewModel : SearchViewModelBase
    
    {
        public int? MerchantRefId { get; set; }
        public decimal? MerchantId { get; set; }
        public string AcquirerId { get; set; }
        public string MerchantName { get; set; }
        public long? BankId { get; set; }
        /// <summary>
        /// Non-nullable, unlike the other filters, so it reads 0 when no status is posted.
        /// </summary>
        public int MerchantStatus { get; set; }
        public int? CategoryCodeId { get; set; }
        public int? MerchantParentId { get; set; }

        /// <summary>
        /// DataType.Date only marks these for date-only display and editing. It adds no validation,
        /// so a From date can still fall after its To date.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime? CreationDateFrom { get; set; }
        
        [DataType(DataType.Date)]
        public DateTime? CreationDateTo { get; set; }

        [DataType(DataType.Date)]
        public DateTime? UpdatedDateFrom { get; set; }

        [DataType(DataType.Date)]
        public DateTime? UpdatedDateTo { get; set; }

        public List<SelectListItem> BankList { get; set; }
        public List<SelectListItem> MerchantStatusList { get; set; }
        public List<SearchMerchant> Merchants { get; set; }
        public List<SearchMerchantGrid> MerchantsGrid { get; set; }
        public long? BulkMerchantMasterId { get; set; }
        public int? TerminalNodeId { get; set; }
        public int? AggregatorId { get; set; }
        public List<SelectListItem> AggregatorList { get; set; }
        /// <summary>
        /// A string rather than a bool, so whatever value DocumentsReceivedList offers posts
        /// through unchanged.
        /// </summary>
        public string IsDocumentsReceived { get; set; }
        public List<SelectListItem> DocumentsReceivedList { get; set; }
        public string CyberSourceMID { get; set; }
        public string NationalId { get; set; }
    }
}
