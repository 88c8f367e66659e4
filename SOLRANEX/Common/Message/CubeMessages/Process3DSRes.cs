/*
 * Carries the authentication values the gateway returned. It extends PayLinkResponseBase, so
 * Success and Message come with them. Every value is a string passed on as received. No DataMember
 * gives a Name, so the mixed-case member names are the serialized names.
 */
using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The card holder authentication values the gateway returned for the payment that follows.
    /// </summary>
    [DataContract]
    public class Process3DSRes : PayLinkResponseBase
    {
        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string PaResStatus { get; set; }

        [DataMember]
        public string VeResEnrolled { get; set; }

        [DataMember]
        public string AcsEci { get; set; }

        [DataMember]
        public string Xid { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public string ProtocolVersion { get; set; }

        [DataMember]
        public string TransactionStatus { get; set; }

        /// <summary>
        /// ThreeDScavv with cavvAlgorithm and the ucaf members form two separate groups, so a
        /// response may fill one group and leave the other null.
        /// </summary>
        [DataMember]
        public string ThreeDScavv { get; set; }

        [DataMember]
        public string cavvAlgorithm { get; set; }

        [DataMember]
        public string ucafAuthenticationData { get; set; }

        [DataMember]
        public string ucafCollectionIndicator { get; set; }

        [DataMember]
        public string indicator { get; set; }

        [DataMember]
        public string specificationVersion { get; set; }

        [DataMember]
        public string directoryServerTransactionId { get; set; }
    }
}
