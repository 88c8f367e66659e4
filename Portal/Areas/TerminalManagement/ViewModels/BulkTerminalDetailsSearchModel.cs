/*
 * Holds one bulk terminal master record, its detail rows, and the filters and status choices used
 * to search them, alongside the shared paging fields.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Message.TerminalMessages;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class BulkTerminalDetailsSearchModel : SearchViewModelBase
    {
        public BulkTerminalMaster BulkTerminalMaster { get; set; }
        public List<BulkTerminalDetailsModel> BulkTerminalDetailsList { get; set; }
        /// <summary>
        /// These filters are nullable, so a field that is not bound stays null rather than zero.
        /// </summary>
        public long? BulkTerminalMasterId { get; set; }
        public int? BankId { get; set; }
        public string TerminalName { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
    }
}
