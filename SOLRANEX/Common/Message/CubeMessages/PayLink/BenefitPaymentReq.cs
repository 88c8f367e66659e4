using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A payment through the Benefit gateway's payment page (Cube action DorreNoBenefit; the pay page's DorreNoBenefitReq):
    /// the amount, the order and the page's reference of the payment (ExtraInfo), which CheckBenefitTxnStatus asks about.
    /// </summary>
    [DataContract]
    public class BenefitPaymentReq : PayLinkRequestBase
    {
        /// <summary>
        /// AmountTrxn and Currency travel as strings here.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string Currency { get; set; }

        /// <summary>
        /// ExtraInfo is the key that BenefitStatusReq later sends to ask this payment's state.
        /// </summary>
        [DataMember]
        public string ExtraInfo { get; set; }
    }
}
