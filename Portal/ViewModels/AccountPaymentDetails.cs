using System.Collections.Generic;

namespace Portal.ViewModels
{
    /// <summary>
    /// One account paid by a bill payment, as the invoice host writes it (a JSON list) into the transaction's ExtraInformation.
    /// </summary>
    public class AccountPaymentDetails
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// May be null. The receipt then shows only the account's line.
        /// </summary>
        public List<ServicePaymentDetails> Services { get; set; }
    }
}
