/*
 * Lists the paper-roll history rows for one inventory item and location, with shared paging;
 * InventoryId is 0 when it is not bound.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryPaperRollHistoryListViewModel : SearchViewModelBase
    {
        public List<SearchInventoryPaperRollHistory> InventoryPaperRollHistory { get; set; }
        public long InventoryId { get; set; }
        public string Location { get; set; }
    }
}
