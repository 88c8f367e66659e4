/*
 * Holds the terminal search form on top of SearchViewModelBase: nullable filter fields, the select
 * lists and ComboBoxModel values that fill its dropdowns, and the matching rows in Terminals.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalsFilteringViewModel : SearchViewModelBase
    {
        public int? MerchantId { get; set; }

        [Display(Name = "Terminal Id")]
        public int? TerminalId { get; set; }
        public string TerminalName { get; set; }
        public long? BulkTerminalMasterId { get; set; }
        public int? TerminalTypeId { get; set; }

        public List<SelectListItem> TerminalTypeList { get; set; }

        /// <summary>
        /// Labelled "Node Id" on the form, while the separate TerminalId property is labelled
        /// "Terminal Id".
        /// </summary>
        [Display(Name = "Node Id")]
        public int? TerminalRefId { get; set; }

        public int? AppVersion { get; set; }

        public string TerminalSerial { get; set; }

        public DateTime? LastUpdate { get; set; }

        /// <summary>
        /// DataType.Date tells MVC display and editor templates to treat both creation bounds as
        /// dates without a time part.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime? CreationDateFrom { get; set; }

        [DataType(DataType.Date)]
        public DateTime? CreationDateTo { get; set; }

        /// <summary>
        /// Result rows for the terminal grid, as SearchTerminalGrid items.
        /// </summary>
        public List<SearchTerminalGrid> Terminals { get; set; }

        public int? merchantRefID { get; set; }

        public string AcquirerMerchantID { get; set; }

        public List<SelectListItem> MerchantList { get; set; }

        public List<SelectListItem> AppList { get; set; }

        public List<SelectListItem> UpdateList { get; set; }

        public int? IsUpdated { get; set; }

        public long? BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }

        public long? MerchantBranchId { get; set; }

        public ComboBoxModel MerchantBranchModel { get; set; }

        public ComboBoxModel Merchants { get; set; }
        public ComboBoxModel Acquirers { get; set; }
    }
}
