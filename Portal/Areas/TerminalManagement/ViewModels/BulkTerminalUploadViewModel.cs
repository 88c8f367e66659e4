/*
 * Bulk terminal upload model: the chosen bank id and the bank select list.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class BulkTerminalUploadViewModel
    {
        public long BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
    }
}
