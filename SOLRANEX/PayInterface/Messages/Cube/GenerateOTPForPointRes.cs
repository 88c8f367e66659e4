using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class GenerateOTPForPointRes : PayLinkResponseBase
    {
        [DataMember]
        public string OTPRequestId { get; set; }

        [DataMember]
        public string OTPReferenceNumber { get; set; }
    }
}
