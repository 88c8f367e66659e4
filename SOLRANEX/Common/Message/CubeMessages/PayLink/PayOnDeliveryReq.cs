using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The payer of a payment order (OrderId: its id) pays on delivery (Cube action PayOnDelivery): where, when and the
    /// mobile number that is told.
    /// </summary>
    [DataContract]
    public class PayOnDeliveryReq : PayLinkRequestBase
    {
        /// <summary>
        /// The payment order raised earlier by InitiateOrderReq.
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string PayerAddress { get; set; }

        [DataMember]
        public string PreferredDate { get; set; }

        [DataMember]
        public string PayerName { get; set; }

        /// <summary>
        /// The mobile number told of the delivery, not an e-mail address.
        /// </summary>
        [DataMember]
        public string NotificationValue { get; set; }
    }
}
