/*
 * Holds a refused Benefit payment's error and its merchant, terminal and order identifiers.
 */
namespace PayInterface.Models
{
    /// <summary>A refused Benefit payment, as logged.</summary>
    public class BenefitErrorModel
    {
        public string Error { get; set; }
        public string ErrorText { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        /// <summary>
        /// Amount is kept as text, not as a decimal.
        /// </summary>
        public string Amount { get; set; }
        public string MerchantRefrence { get; set; }
        public string OrderId { get; set; }
    }
}
