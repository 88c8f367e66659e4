/*
 * Holds card details with their own ExpiryMagneticRes expiry type; unlike CardEmvAuthRes, it
 * carries no EMV request or response.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class CardMagneticRes
    {
        public string brand { get; set; }
        public ExpiryMagneticRes expiry { get; set; }
        public string fundingMethod { get; set; }
        public string number { get; set; }
        public string scheme { get; set; }
    }
}
