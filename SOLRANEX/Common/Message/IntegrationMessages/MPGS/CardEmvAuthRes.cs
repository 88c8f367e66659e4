/*
 * Groups a card's brand, scheme, funding method, number, sequence number and expiry with the EMV
 * request and response data for that card.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class CardEmvAuthRes
    {
        public string brand { get; set; }
        public ExpiryEmvAuthRes expiry { get; set; }
        public EmvRequest emvRequest { get; set; }
        public EmvResponse emvResponse { get; set; }
        public string fundingMethod { get; set; }
        public string number { get; set; }
        public string scheme { get; set; }
        public string sequenceNumber { get; set; }
    }
}
