namespace PayInterface.Models
{
    /// <summary>The link to pay a local invoice (Home/PayInvoice).</summary>
    public class PayInvoiceModel
    {
        public decimal mid { get; set; }
        public long tid { get; set; }
        public long invcid { get; set; }
        public long bid { get; set; }
        public bool isLightBox { get; set; }
        public bool isChangeLanguage { get; set; }
    }
}
