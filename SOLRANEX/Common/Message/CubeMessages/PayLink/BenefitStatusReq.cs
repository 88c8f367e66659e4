using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The state of a payment through the Benefit gateway, by the pay page's reference of it (ExtraInfo) (Cube action
    /// CheckBenefitTxnStatus; the pay page's CheckBenefitTxnStatusRequest).
    /// </summary>
    [DataContract]
    public class BenefitStatusReq : PayLinkRequestBase
    {
        /// <summary>
        /// Must be the ExtraInfo that BenefitPaymentReq carried for the same payment.
        /// </summary>
        [DataMember]
        public string ExtraInfo { get; set; }
    }
}
