using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// An SMS to send for the merchant's terminal (Cube action SendSms, from the pay page and the invoice host).
    /// </summary>
    [DataContract]
    public class SendSmsReq : PayLinkRequestBase
    {
        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string SmsMessage { get; set; }
    }
}
