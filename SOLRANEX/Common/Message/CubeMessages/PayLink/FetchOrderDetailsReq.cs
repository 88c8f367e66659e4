using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The pay page asks for the payment order of a pay link (its POID); MerchantId and TerminalId are the link's, empty
    /// when the link carries the POID only.
    /// </summary>
    [DataContract]
    public class FetchOrderDetailsReq : PayLinkRequestBase
    {
        [DataMember]
        public string POID { get; set; }

        [DataMember]
        public string VisitorDomain { get; set; }

        /// <summary>
        /// A nullable int, so an absent value stays null rather than 0.
        /// </summary>
        [DataMember]
        public int? PaymentMethodFromLightBox { get; set; }
    }
}
