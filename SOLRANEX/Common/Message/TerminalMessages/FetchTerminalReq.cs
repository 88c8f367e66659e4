/*
 * Request for one terminal by NodeId. IncludeAllowedMerchants is a plain flag, while IsFromDetails
 * is nullable and can stay unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchTerminalReq : TransformRequestBase
    {
        [DataMember]
        public bool IncludeAllowedMerchants { get; set; }

        [DataMember]
        public bool? IsFromDetails { get; set; }

        [DataMember]
        public int NodeId { get; set; }
    }
}
