/*
 * Request for a bank's merchants. IsForDeploy and TerminalNodeId are nullable, while BankId is
 * always sent and defaults to 0.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchAllMerchantReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public bool? IsForDeploy { get; set; }

        [DataMember]
        public int? TerminalNodeId { get; set; }
    }
}
