/*
 * Holds a payer's Yalla code request: contact details, amount, invoice services and the YallaCode.
 */
namespace PayInterface.Models
{
    /// <summary>A Yalla payment code request of the payer (Home/GetYallaCode).</summary>
    public class YallaPayModel
    {
        public int Id { get; set; }
        public string POID { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// The model does not require Email when IsEmailNotify is true.
        /// </summary>
        public bool IsEmailNotify { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when not set.
        /// </summary>
        public decimal Amount { get; set; }
        public string InvoiceServicesStr { get; set; }
        public string YallaCode { get; set; }
    }
}
