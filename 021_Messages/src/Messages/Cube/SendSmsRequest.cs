using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class SendSmsRequest: PayLinkRequestBase
    {
        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string SmsMessage { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string ExternalReceiptNo { get; set; }

        [DataMember]
        public NotificationObject NotificationData { get; set; }

    }

    public class NotificationObject
    {

        public int NotificationType { get; set; }
    }
}
