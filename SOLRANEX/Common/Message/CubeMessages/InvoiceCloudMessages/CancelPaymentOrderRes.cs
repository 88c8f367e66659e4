using System.Runtime.Serialization;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Whether the payment order was cancelled or its status changed.
    /// </summary>
    [DataContract]
    public class CancelPaymentOrderRes : PayLinkResponseBase
    {
    }
}
