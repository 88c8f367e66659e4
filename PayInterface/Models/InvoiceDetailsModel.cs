/*
 * Holds what the pay page of a local invoice shows: the account, the dates and amount, the
 * merchant's name, logos and two light-box colours, and a nested CardPaymentModel for paying by
 * card.
 */
using PayInterface.Enums;

namespace PayInterface.Models
{
    /// <summary>The pay page of a local invoice.</summary>
    public class InvoiceDetailsModel
    {
        public string InvoiceNo { get; set; }
        public long BillerId { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// The dates are kept as display strings, so comparing them compares text.
        /// </summary>
        public string IssueDate { get; set; }
        public string DueDate { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public string FormatedAmount { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string MerchantName { get; set; }
        public string MerchantAddress { get; set; }
        public string MerchantLogo { get; set; }
        public string MerchantBankLogo { get; set; }
        /// <summary>
        /// PaymentMethod is text while DorreNo holds the enum, and neither is derived from the
        /// other.
        /// </summary>
        public string PaymentMethod { get; set; }
        public PaymentMethod DorreNo { get; set; }
        public CardPaymentModel CardModel { get; set; }
        public bool TermsAndConditionsEnabled { get; set; }
        public string TermsAndConditions { get; set; }
        public string LightBoxTopBarColor { get; set; }
        public string LightBoxButtonPayColor { get; set; }
    }
}
