/*
 * Carries a Benefit payment error (id, paymentId, error text) as a data contract request. The
 * paired response type adds no members to TransformResponseBase.
 */
using System;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.IntegrationMessages.Benefit
{
    /// <summary>
    /// DataContractSerializer writes only members marked DataMember, so a new property without that
    /// attribute is dropped from the message.
    /// </summary>
    [DataContractAttribute]
    public class BenefitErrorReq : TransformRequestBase
    {
        [DataMember]
        public Guid Id { get; set; }
        
        [DataMember]
        public string PaymentId { get; set; }

        [DataMember]
        public string Error { get; set; }
    }

    [DataContractAttribute]
    public class BenefitErrorRes : TransformResponseBase
    {
        
    }
}
