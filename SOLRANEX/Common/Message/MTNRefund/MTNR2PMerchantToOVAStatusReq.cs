using Framework.Definitions.Transform;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MTNRefund
{
    /// <summary>
    /// Checks a MoMo request-to-pay sent from a merchant's wallet to the OVA (to collect the merchant's debt) by its reference Id.
    /// </summary>
    [DataContract]
    public class MTNR2PMerchantToOVAStatusReq : TransformRequestBase
    {
        /// <summary>
        /// The request-to-pay reference is a Guid, unlike the long TransactionId below.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public int HostId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public int MerchantRefId { get; set; }

        [DataMember]
        public int TerminalNodeId { get; set; }

        /// <summary>
        /// A long, so the debt carries no fraction here.
        /// </summary>
        [DataMember]
        public long MerchantDebt { get; set; }

        /// <summary>
        /// The API user and password for the MoMo call travel with each request.
        /// </summary>
        [DataMember]
        public string MomoPayApiUser { get; set; }

        [DataMember]
        public string MomoPayApiPassword { get; set; }
    }
}
