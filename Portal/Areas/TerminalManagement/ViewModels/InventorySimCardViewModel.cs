/*
 * Holds one SIM card inventory item together with the option lists for item status, terminal and
 * bank selection.
 */
using Common.DbPropertyLayer;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventorySimCardViewModel
    {
        public FetchInventorySimCardItem InventorySim { get; set; }
        public List<SelectListItem> InventoryItemStatusSelectList { get; set; }
        public List<SelectListItem> TerminalSelectList { get; set; }
        public List<SelectListItem> BanksList { get; set; }
    }
}
