/*
 * Backs the inventory terminal search: date range, id, serial, status, type, model and bank
 * filters with their option lists, the result rows, per-status totals and an export file link.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryTerminalsViewModel : SearchViewModelBase
    {
        public List<SearchInventoryTerminal> InventoryTerminalList { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public string TerminalId { get; set; }
        public string TerminalSerial { get; set; }
        /// <summary>
        /// StatusId and TerminaltypeId are plain ints that bind as 0 when absent, while
        /// TerminalModelId and BankId stay null.
        /// </summary>
        public int StatusId { get; set; }
        public List<SelectListItem> StatustypeList { get; set; }
        public int TerminaltypeId { get; set; }
        public List<SelectListItem> TerminalTypeList { get; set; }
        public int? TerminalModelId { get; set; }
        public List<SelectListItem> TerminalModelList { get; set; }
        public long? BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public int TotalActive { get; set; }
        public int TotalInMaintainence { get; set; }
        public int TotalStock { get; set; }
        public int TotalTerminatedLost { get; set; }
        public string ExportFileUrl { get; set; }
    }
}
