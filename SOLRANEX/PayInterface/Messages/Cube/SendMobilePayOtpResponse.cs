/*
 * Returns the NotificationId that CheckMobilePayOtpRequest carries on the OTP check.
 */
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class SendMobilePayOtpResponse : PayLinkResponseBase
    {
        [DataMember]
        public long NotificationId { get; set; }
    }
}
