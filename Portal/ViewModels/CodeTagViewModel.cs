/*
 * Describes one merchant's code tag: merchant identifiers, flags for two schemes, QR content and
 * size, and bank logo and branding text for a rendered template.
 */
using System.Web;

namespace Portal.ViewModels
{
    public class CodeTagViewModel
    {
        public string MerchantName { get; set; }
        public string MerchantId { get; set; }
        public string TahweelMerchantId { get; set; }
        public string mVisaMerchantId { get; set; }
        public string ISOQR { get; set; }
        public bool IsTahweel { get; set; }
        public bool IsmVisa { get; set; }
        public string pdfTemplateImg { get; set; }
        public string BankLogo { get; set; }
        public string BankLogoFormat { get; set; }
        public string PoweredBy { get; set; }
        public string WebSite { get; set; }        
        public decimal TerminalID { get; set; }
        /// <summary>
        /// The two QR size fields are ints and default to 0 if never set.
        /// </summary>
        public int CodeTagQRHeight { get; set; }
        public int CodeTagQRWidth { get; set; }
    }
}
