/*
 * Carries a merchant unregistration form: mobile number, bank and TahweelSchemeId, each with its
 * select list.
 */
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class UnregisterMerchantViewModel
    {
        public long BankId { get; set; }
        public SelectList BankList { get; set; }
        public string MobileNumber { get; set; }
        public string TahweelSchemeId { get; set; }
        public SelectList TahweelSchemeList { get; set; }
    }
}
