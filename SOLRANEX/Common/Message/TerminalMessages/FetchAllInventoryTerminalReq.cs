/*
 * Request for a merchant's inventory terminals; the IsForDeploy flag and MerchantRefId default to
 * false and 0.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchAllInventoryTerminalReq : TransformRequestBase
    {
        [DataMember]
        public bool IsForDeploy { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
