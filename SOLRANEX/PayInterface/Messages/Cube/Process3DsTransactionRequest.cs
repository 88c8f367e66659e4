using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;
using Common.Constants;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class Process3DsTransactionRequest : PayLinkRequestBase
    {
        /// <summary>
        /// These are plain strings passed through as they are, with no format enforced here.
        /// </summary>
        [DataMember]
        public string ThreeDSId { get; set; }
        [DataMember]
        public string ThreeDSResponseData { get; set; }
        /// <summary>
        /// used to get transaction response from cybersource or cardinal based on the gateway type
        /// </summary>
        [DataMember]
        public ThreeDSGatewayType GatewayType { get; set; }
    }
}
