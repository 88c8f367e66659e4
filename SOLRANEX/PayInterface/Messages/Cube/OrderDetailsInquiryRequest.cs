/*
 * Requests order details by POID and visitor domain; PaymentMethodFromLightBox is a nullable int,
 * so null differs from 0.
 */
using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class OrderDetailsInquiryRequest : PayLinkRequestBase
    {
        [DataMember] 
        public string POID { get; set; }

        [DataMember]
        public string VisitorDomain { get; set; }

        [DataMember]
        public int? PaymentMethodFromLightBox { get; set; }
    }
}
