using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class PayOnDeliveryServiceRequest : PayLinkRequestBase
    {
        /// <summary>
        /// orderNumber
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        /// <summary>
        /// IServices related
        /// </summary>
        [DataMember]
        public string CallbackUrl { get; set; }

        /// <summary>
        /// IServices related
        /// </summary>
        [DataMember]
        public string PayerAddress { get; set; }

        /// <summary>
        /// IServices related
        /// </summary>
        [DataMember]
        public string PreferredDate { get; set; }

        /// <summary>
        /// IServices related
        /// </summary>
        [DataMember]
        public string PayerName { get; set; }

        /// <summary>
        /// IServices related
        /// </summary>
        [DataMember]
        public string NotificationValue { get; set; }
        [DataMember]
        public string BillerReferenceNumber { get; set; }
        /// <summary>
        /// This int hides the string Currency inherited from PayLinkRequestBase. Code typed as the
        /// base sees the string member.
        /// </summary>
        [DataMember]
        public int  Currency { get; set; }
    }
}
