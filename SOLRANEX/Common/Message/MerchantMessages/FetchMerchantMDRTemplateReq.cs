/*
 * Request for exceptional MDR templates. All three filters are nullable, and any of them may be
 * left unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantMDRTemplateReq : TransformRequestBase
    {
        [DataMember]
        public long? BankMDRTemplateId { get; set; }

        [DataMember]
        public long? MerchantSettlementId { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }
    }
}
