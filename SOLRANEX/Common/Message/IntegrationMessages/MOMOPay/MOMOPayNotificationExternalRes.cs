/*
 * Notification send result with a status code, a description and one nested Messages entry.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MOMOPayNotificationExternalRes : SharedRes
    {
        public string statusCode { get; set; }
        public string statusDescription { get; set; }
        public Messages messages { get; set; }
    }

    /// <summary>
    /// Delivery details for one recipient: the address, delivery status and message id.
    /// </summary>
    public class Messages
    {
        public string to { get; set; }
        public string deliveryStatus { get; set; }
        public string messageId { get; set; }
    }
}
