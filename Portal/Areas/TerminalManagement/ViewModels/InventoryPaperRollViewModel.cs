/*
 * Holds one paper-roll inventory item with its bank options, a reason text, and an IsAdd flag that
 * stays false unless it is set.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryPaperRollViewModel
    {
        public InventoryItemsPaperRoll InventoryPaperRoll { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public bool IsAdd { get; set; }
        public string Reason { get; set; }
    }
}
