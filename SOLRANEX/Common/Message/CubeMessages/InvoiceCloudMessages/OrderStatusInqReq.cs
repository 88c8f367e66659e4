using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks the status of a payment order.
    /// </summary>
    [DataContract]
    public class OrderStatusInqReq : CubeRequestBase
    {
        /// <summary>
        /// OrderId travels as a string here, though NotifyOrderPaymentReq sends it as a long.
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }
    }
}
