/*
 * Holds one merchant's light-box colours and logo, all as strings with no format check.
 */
namespace PayInterface.Models
{
    /// <summary>The merchant's colours and logo for the light box.</summary>
    public class LightBoxColorConfig
    {
        /// <summary>
        /// TopBarColor and ButtonPayColor also appear flat on OrderDetailsModel and
        /// InvoiceDetailsModel as LightBox-prefixed strings.
        /// </summary>
        public string TopBarColor { get; set; }
        public string ButtonPayColor { get; set; }
        public string BodyBackgroundColor { get; set; }
        public string Textcolor { get; set; }
        public string LinkTextColor { get; set; }
        public string ScrollbarColor { get; set; }
        public string ScrollbarBackgroundColor { get; set; }
        public string PaymentInfoBackgroundColor { get; set; }
        public string PaymentInfoLineColor { get; set; }
        public string HeaderOrFooterLineColor { get; set; }
        public string CloseButtonColor { get; set; }
        public string CloseButtonBackgroundColor { get; set; }
        /// <summary>
        /// LogoOne is the only logo field here.
        /// </summary>
        public string LogoOne { get; set; }
    }
}
