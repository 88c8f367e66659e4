/*
 * Backs the paper-roll inventory search: a location filter, an optional bank filter, the bank
 * dropdown options and the result rows, with shared paging.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryPaperRollListViewModel : SearchViewModelBase
    {
        public string Location { get; set; }
        public long? BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public List<SearchInventoryPaperRoll> InventoryPaperRolls { get; set; }
    }
}
