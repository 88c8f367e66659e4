/*
 * Backs the bulk terminal master search: the result rows, filters by id, bank and status, and the
 * option lists for the bank and status dropdowns, with shared paging.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.Message.TerminalMessages;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class BulkTerminalMasterSearchModel : SearchViewModelBase
    {
        public List<BulkTerminalMasterModel> BulkTerminalMasters { get; set; }
        public long? Id { get; set; }
        public int? BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
    }
}
