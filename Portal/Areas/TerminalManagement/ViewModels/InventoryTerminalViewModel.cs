/*
 * Backs the inventory terminal form: the terminal being edited, option lists for terminal type,
 * model, item status and bank, and the bank and type names shown as text.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryTerminalViewModel
    {
        public List<SelectListItem> TerminalTypeList { get; set; }
        public List<SelectListItem> TerminalModelList { get; set; }
        public List<SelectListItem> InventoryItemStatusList { get; set; }
        public List<SelectListItem> BanksList { get; set; }
        public InventoryTerminal EditInventoryTerminal { get; set; }
        public string BankName { get; set; }
        public string TerminalTypeName { get; set; }
    }
}
