/*
 * Carries a card holder authentication result to be checked with a gateway. It extends
 * PayLinkRequestBase, so the terminal, merchant, local time and secure hash travel with the card
 * data, the amount and the 3-D Secure identifiers.
 */
using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Result of the card holder authentication (3-D Secure) to check with the gateway: GatewayId 3 MPGS, 4 CyberSource, or the host _3dHostId.
    /// </summary>
    [DataContract]
    public class Process3DSReq : PayLinkRequestBase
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
        /// A decimal here, while CurrencyCodeTrxn and the other values are strings.
        /// </summary>
        [DataMember]
        public decimal AmountTrxn { get; set; }

        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string STAN { get; set; }

        [DataMember]
        public int GatewayId { get; set; }

        [DataMember]
        public int _3dHostId { get; set; }

        [DataMember]
        public string ThreeDSId { get; set; }

        [DataMember]
        public string ThreeDSXId { get; set; }

        [DataMember]
        public string TxnGuid { get; set; }

        /// <summary>
        /// PaRes and FingerPrintReference are separate members, so a request may carry either, both
        /// or neither; nothing in this type requires one of them.
        /// </summary>
        [DataMember]
        public string PaRes { get; set; }

        [DataMember]
        public string FingerPrintReference { get; set; }
    }
}
