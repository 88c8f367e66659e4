using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    /// <summary>The Cube's answer to CheckPaymentMethod: the channels of the merchant's terminal and how the light box must check the request.</summary>
    [DataContract]
    public class CheckPaymentMethodResponse : PayLinkResponseBase
    {
        [DataMember]
        public int PaymentMethod { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string TerminalPublicKey { get; set; }

        [DataMember]
        public string MerchantCurrency { get; set; }

        [DataMember]
        public string MerchantBankLogo { get; set; }

        [DataMember]
        public string MerchantBankLightBoxLogo { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public bool Is3DS { get; set; }

        [DataMember]
        public bool IsmVisa { get; set; }

        [DataMember]
        public bool IsTahweel { get; set; }

        [DataMember]
        public bool IsBenefit { get; set; }

        [DataMember]
        public bool IsMoMoPay { get; set; }

        [DataMember]
        public bool IsPayOnDelivery { get; set; }

        [DataMember]
        public bool IsAnonymousSecureHash { get; set; }

        [DataMember]
        public bool IsAnonymousSecureHashVersionTwo { get; set; }

        [DataMember]
        public bool IsMerchantOrTerminalInactive { get; set; }

        [DataMember]
        public bool InvalidPtsAmount { get; set; }
    }
}
