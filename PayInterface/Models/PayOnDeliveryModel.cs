/*
 * Holds a payer's pay-on-delivery request: contact details, preferred date, amount and the
 * merchant's callback URL.
 */
using System;

namespace PayInterface.Models
{
    /// <summary>A pay-on-delivery request of the payer (Home/PayOnDelivery).</summary>
    public class PayOnDeliveryModel
    {
        public int Id { get; set; }
        /// <summary>
        /// A decimal, while TerminalID is a string.
        /// </summary>
        public decimal MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when not set.
        /// </summary>
        public DateTime PreferredDate { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public string CallbackUrl { get; set; }
        public string BillerReferenceNumber { get; set; }
    }
}
