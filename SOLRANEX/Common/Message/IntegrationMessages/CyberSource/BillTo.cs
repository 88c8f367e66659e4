/*
 * Billing address of the card holder, serialized into CyberSource request JSON under these exact
 * lowercase property names, so renaming a property changes the field that is sent.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The card holder's billing address.
    /// </summary>
    public class BillTo
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string locality { get; set; }
        /// <summary>
        /// administrativeArea holds the state or province part of the address.
        /// </summary>
        public string administrativeArea { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
    }
}
