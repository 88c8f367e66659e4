using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Start of a wallet transfer to the merchant; the wallet holder then confirms it with the OTP sent to him. Amounts in piasters.
    /// </summary>
    [DataContract]
    public class StartOTPTransferReq : PWMSRequestBase
    {
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        /// <summary>
        /// The PIN goes with the start. The OTP comes later as
        /// ConfirmOTPTransferReq.VerificationCode.
        /// </summary>
        [DataMember]
        public string PIN { get; set; }

        /// <summary>
        /// These four amounts are longs in piasters, while CheckFeesRes gives the same values as
        /// strings.
        /// </summary>
        [DataMember]
        public long Amount { get; set; }

        [DataMember]
        public long ConvertedAmount { get; set; }

        [DataMember]
        public long ExchangeFeesAmount { get; set; }

        [DataMember]
        public long FeesAmount { get; set; }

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
