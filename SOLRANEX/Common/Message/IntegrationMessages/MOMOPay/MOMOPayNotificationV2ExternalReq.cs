/*
 * Second notification request form: one sender, an array of receivers, the text, a client
 * correlator and a service code.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MOMOPayNotificationV2ExternalReq : ExternalRequestBase
    {
        public string senderAddress { get; set; }
        public string[] receiverAddress { get; set; }
        public string message { get; set; }
        public string clientCorrelator { get; set; }
        public string serviceCode { get; set; }
    }
}
