/*
 * Groups the service id, recurring flag, protocol, amount, merchant and allowed card brands that
 * make up one Samsung Pay transaction's payment details.
 */
using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// Payment details of a Samsung Pay transaction.
    /// </summary>
    public class PaymentDetails
    {
        public Service service { get; set; }
        public string recurring { get; set; }
        public Protocol protocol { get; set; }
        public Amount amount { get; set; }
        public Merchant merchant { get; set; }
        public List<string> allowedBrands { get; set; }
    }
}
