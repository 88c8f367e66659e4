using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The outcome of a card payment: its references, or the 3-D Secure page the card holder must pass first.
    /// </summary>
    [DataContract]
    public class DorreNoCardRes : PayLinkResponseBase
    {
        /// <summary>
        /// SystemReference is a long, while the other references are strings.
        /// </summary>
        [DataMember]
        public long SystemReference { get; set; }

        [DataMember]
        public string NetworkReference { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        /// <summary>
        /// ChallengeRequired decides which half applies: ThreeDSUrl when true, the references when
        /// false.
        /// </summary>
        [DataMember]
        public bool ChallengeRequired { get; set; }

        [DataMember]
        public string ThreeDSUrl { get; set; }
    }
}
