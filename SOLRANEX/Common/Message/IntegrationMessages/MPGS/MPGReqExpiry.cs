/*
 * Holds a card expiry as month and year strings, so leading zeros stay as written.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGReqExpiry
    {
        public string month { get; set; }
        public string year { get; set; }
    }
}
