using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Dynamic QR a terminal asks for; AmountTrxn in piasters, CurrencyCodeTrxn the ISO numeric code (0: the bank default).
    /// </summary>
    [DataContract]
    public class GenerateQRReq : PWMSRequestBase
    {
        /// <summary>
        /// A decimal, yet counted in piasters, so 25 pounds is 2500, not 25.
        /// </summary>
        [DataMember]
        public decimal AmountTrxn { get; set; }

        /// <summary>
        /// 0 leaves the currency to the bank default. Otherwise it is the ISO 4217 numeric code,
        /// e.g. 818.
        /// </summary>
        [DataMember]
        public int CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string ConsumerMobileNumber { get; set; }

        [DataMember]
        public string StoreLabel { get; set; }

        [DataMember]
        public string LoyaltyNumber { get; set; }

        [DataMember]
        public string CustomerLabel { get; set; }

        [DataMember]
        public string PurposeOfTransaction { get; set; }
    }
}
