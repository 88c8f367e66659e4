/*
 * The second step after StartOTPTransferReq. TxnId is the id its StartOTPTransferRes returned,
 * which is text there but a long here, so it must be parsed before sending.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Confirmation (OTP) of a started wallet transfer. Amounts in piasters.
    /// </summary>
    [DataContract]
    public class ConfirmOTPTransferReq : PWMSRequestBase
    {
        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public long TxnId { get; set; }

        [DataMember]
        public string VerificationCode { get; set; }

        /// <summary>
        /// These four amounts mirror those of StartOTPTransferReq and are longs, unlike the text
        /// figures of CheckFeesRes.
        /// </summary>
        [DataMember]
        public long Amount { get; set; }

        [DataMember]
        public long ConvertedAmount { get; set; }

        [DataMember]
        public long ExchangeFeesAmount { get; set; }

        [DataMember]
        public long FeesAmount { get; set; }
    }
}
