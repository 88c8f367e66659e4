/*
 * Form data for choosing which merchants a terminal allows: node and terminal ids, the
 * multi-select options, and the selected merchant values posted back.
 */
using Portal.Models;
using System.ComponentModel.DataAnnotations;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalAllowedMerchantsViewModel
    {
        public int NodeId { get; set; }

        public decimal TerminalID { get; set; }

        public MultiSelectListModel MerchantsListModel { get; set; }

        public string[] AllowedMerchants { get; set; }
    }
}
