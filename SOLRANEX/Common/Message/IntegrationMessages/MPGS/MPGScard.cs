/*
 * A card with brand, scheme, funding method, number, an MPGSexpiry expiry, and an MPGSemvRequest
 * for its EMV data.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGScard
    {
        public string brand { get; set; }
        public MPGSemvRequest emvRequest { get; set; }
        public MPGSexpiry expiry { get; set; }
        public string fundingMethod { get; set; }
        public string number { get; set; }
        public string scheme { get; set; }
    }
}
