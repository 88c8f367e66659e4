/*
 * Carries a POID, mobile number and OTP for an OTP check, plus a NotificationId of the same long
 * type that SendMobilePayOtpResponse returns.
 */
using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class CheckMobilePayOtpRequest : PayLinkRequestBase
    {
        [DataMember]
        public string POID { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string OTP { get; set; }


        [DataMember]
        public long NotificationId { get; set; }
       
    }
}
