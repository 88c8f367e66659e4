/*
 * Holds the bank choice and its options for the inventory terminal file upload form.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryTerminalsFileUploadViewModel
    {
        public List<SelectListItem> BankList { get; set; }
        public long BankId { get; set; }
    }
}
