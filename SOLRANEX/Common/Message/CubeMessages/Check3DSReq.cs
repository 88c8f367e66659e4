using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Enrollment check of a card in 3-D Secure with the gateway (GatewayId 3 MPGS, 4 CyberSource, or the host _3dHostId) before the card holder authenticates.
    /// </summary>
    [DataContract]
    public class Check3DSReq : PayLinkRequestBase
    {
        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string cvv2 { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// A decimal here, while the CYDAREL requests carry their amounts as text.
        /// </summary>
        [DataMember]
        public decimal AmountTrxn { get; set; }

        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string STAN { get; set; }

        /// <summary>
        /// GatewayId and _3dHostId are ints and are 0 when not sent.
        /// </summary>
        [DataMember]
        public int GatewayId { get; set; }

        /// <summary>
        /// The leading underscore is needed because an identifier cannot start with a digit. It is
        /// also the name on the wire.
        /// </summary>
        [DataMember]
        public int _3dHostId { get; set; }

        [DataMember]
        public string TxnGuid { get; set; }

        [DataMember]
        public string ResponseURL { get; set; }

        [DataMember]
        public string DeviceFingerPrint { get; set; }
    }
}
