/*
 * Backs the SIM card inventory search with bank and serial filters, bank options and result rows.
 * BankId is not nullable, so a value that is not bound becomes 0.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventorySimCardListViewModel : SearchViewModelBase
    {
        public List<SearchInventorySimCard> InventorySimCards { get; set; }
        public long BankId { get; set; }
        public string SerialNumber { get; set; }
        public List<SelectListItem> BankSelectList { get; set; }
    }
}
