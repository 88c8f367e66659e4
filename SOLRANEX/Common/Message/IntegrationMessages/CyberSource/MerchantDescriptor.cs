/*
 * Merchant name and location sent inside CheckEnrollmentReq and MerchantInformation; any field
 * left null is left out of the request JSON.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Merchant descriptor (name, address, contact).
    /// </summary>
    public class MerchantDescriptor
    {
        public string name { get; set; }
        public string address1 { get; set; }
        public string contact { get; set; }
        public string country { get; set; }
        public string locality { get; set; }
    }
}
