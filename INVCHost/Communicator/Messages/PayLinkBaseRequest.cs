/*
 * Identifiers shared by GenerateQrRequest, SendEmailRequest and SendSmsRequest, which derive from
 * it; every value, including the local transaction time, is carried as a string.
 */
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class PayLinkBaseRequest
    {

        [DataMember]
        public string TerminalId { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string SecureHash { get; set; }

        [DataMember]
        public string DateTimeLocalTrxn { get; set; }

        [DataMember]
        public string ClientId { get; set; }
    }
}
