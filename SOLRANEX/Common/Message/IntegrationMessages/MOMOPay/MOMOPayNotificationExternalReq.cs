/*
 * Holds a notification's from, to and body text, with isFromRange kept as a string rather than a
 * bool.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MOMOPayNotificationExternalReq : ExternalRequestBase
    {
        public string from { get; set; }
        public string to { get; set; }
        public string body { get; set; }
        public string isFromRange { get; set; }
    }
}
