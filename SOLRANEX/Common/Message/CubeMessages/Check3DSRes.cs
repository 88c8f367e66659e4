using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Whether the card takes part in 3-D Secure and, when it does, where the card holder authenticates (PaymentServerURL) with what (Command: PaReq/JWT).
    /// </summary>
    [DataContract]
    public class Check3DSRes : PayLinkResponseBase
    {
        /// <summary>
        /// IsEnrolled is the bool form. VeResEnrolled, Status and ProtocolVersion are kept as text.
        /// </summary>
        [DataMember]
        public bool IsEnrolled { get; set; }

        [DataMember]
        public string VeResEnrolled { get; set; }

        [DataMember]
        public string ThreeDSId { get; set; }

        [DataMember]
        public string ThreeDSXId { get; set; }

        [DataMember]
        public string PaymentServerURL { get; set; }

        [DataMember]
        public string Command { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string ProtocolVersion { get; set; }
    }
}
