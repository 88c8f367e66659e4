/*
 * Request for bank MDR exceptional rules, naming a rule id, an MDRExpRules value from the
 * constants and an MDR template id.
 */
using Common.Constants;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchBankMDRExceptionalReq : TransformRequestBase
    {
        [DataMember]
        public long BankMDRExceptionalId { get; set; }

        [DataMember]
        public MDRExpRules MDRExpRules { get; set; }

        [DataMember]
        public long MDRTemplateId { get; set; }
    }
}
