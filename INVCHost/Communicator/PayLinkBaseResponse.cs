using System.Runtime.Serialization;

namespace INVCHost.Communicator.Bases
{
    /// <summary>The common answer of the Cube's pay-link actions (GenerateQr, SendSms, SendEmail).</summary>
    [DataContract]
    public class PayLinkBaseResponse
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
