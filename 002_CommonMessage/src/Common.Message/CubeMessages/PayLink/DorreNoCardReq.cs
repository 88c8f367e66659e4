using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A card payment of the pay page or the portal's virtual POS (Cube action DorreNoCard); AmountTrxn in piasters,
    /// DateExpiration as YYMM. The same fields as the pay page's DorreNoCardRequest.
    /// </summary>
    [DataContract]
    public class DorreNoCardReq : PayLinkRequestBase
    {
        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string cvv2 { get; set; }

        [DataMember]
        public long AmountTrxn { get; set; }

        [DataMember]
        public bool IsWebRequest { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public bool IsNotify { get; set; }

        [DataMember]
        public string MobileNo { get; set; }

        /// <summary>The payer's IP address (overrides the caller's).</summary>
        [DataMember]
        public string EComIp { get; set; }

        /// <summary>Where the 3-D Secure step returns to.</summary>
        [DataMember]
        public string ReturnURL { get; set; }
    }
}
