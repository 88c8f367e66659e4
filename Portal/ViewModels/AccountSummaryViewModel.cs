/*
 * Holds three totals as strings, so any number formatting happens before they are set.
 */
using System.Web;

namespace Portal.ViewModels
{
    public class AccountSummaryViewModel
    {      
        public string EcommerceTotal { get; set; }
        public string POSTotal { get; set; }
        public string WalletTotal { get; set; }
    }
}
