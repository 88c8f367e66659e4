using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The payer's one-time code of a mobile payment (Cube action CheckMobilePayOTP): the order's (POID), else the code's
    /// id (NotificationId). The same fields as the pay page's CheckMobilePayOtpRequest.
    /// </summary>
    [DataContract]
    public class CheckMobilePayOTPReq : PayLinkRequestBase
    {
        [DataMember]
        public string POID { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string OTP { get; set; }

        /// <summary>
        /// A long that is used when POID is empty. It is 0 when unset.
        /// </summary>
        [DataMember]
        public long NotificationId { get; set; }
    }
}
