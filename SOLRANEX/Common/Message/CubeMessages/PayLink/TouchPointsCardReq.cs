using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A card's touch points asked by the pay page (Cube actions CheckCardBalanceForPoint and GenerateOTPForPoint, the pay
    /// page's CheckCardBalanceForPointReq and GenerateOTPForPointReq): the card and the amount in piasters.
    /// </summary>
    [DataContract]
    public class TouchPointsCardReq : PayLinkRequestBase
    {
        /// <summary>
        /// Card number and expiry: card data that should not be written to logs.
        /// </summary>
        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        /// <summary>
        /// Piasters held as text, so parse before comparing with numeric amounts.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }

        /// <summary>
        /// Text like AmountTrxn, in the same unit.
        /// </summary>
        [DataMember]
        public string TipAmount { get; set; }
    }
}
