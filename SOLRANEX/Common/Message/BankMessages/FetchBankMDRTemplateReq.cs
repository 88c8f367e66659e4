/*
 * Request for a bank MDR template by its id, with the bank id sent alongside.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchBankMDRTemplateReq : TransformRequestBase
    {
        [DataMember]
        public long BankMDRTemplateId { get; set; }

        [DataMember]
        public long BankId { get; set; }
    }
}
