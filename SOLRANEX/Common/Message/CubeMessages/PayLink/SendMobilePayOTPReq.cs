using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The payer of a payment order (POID) pays by mobile: a one-time code is sent to the mobile number (Cube action
    /// SendMobilePayOTP). The same fields as the pay page's SendMobilePayOtpRequest.
    /// </summary>
    [DataContract]
    public class SendMobilePayOTPReq : PayLinkRequestBase
    {
        /// <summary>
        /// The payment order the one-time code is sent for.
        /// </summary>
        [DataMember]
        public string POID { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        /// <summary>
        /// An int, like InitiateOrderReq's Currency, not a string code.
        /// </summary>
        [DataMember]
        public int Currency { get; set; }

        /// <summary>
        /// Decimal in major units, like InitiateOrderReq's Amount.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
    }
}
