/*
 * Has the same card fields as CardMagneticRes but an ExpiryVoidRes expiry, so the two types share
 * no code.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class CardVoidRes
    {
        public string brand { get; set; }
        public ExpiryVoidRes expiry { get; set; }
        public string fundingMethod { get; set; }
        public string number { get; set; }
        public string scheme { get; set; }
    }
}
