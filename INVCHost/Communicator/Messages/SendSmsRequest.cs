/*
 * SMS request on top of PayLinkBaseRequest: the target mobile number, the message text, and the
 * same NotificationObject that SendEmailRequest uses.
 */
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class SendSmsRequest : PayLinkBaseRequest
    {

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string SmsMessage { get; set; }

        [DataMember]
        public NotificationObject NotificationData { get; set; }
    }
}
