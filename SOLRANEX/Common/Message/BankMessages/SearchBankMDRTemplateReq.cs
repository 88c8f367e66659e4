/*
 * Search filters for bank MDR templates, a bank Id and a template name, added to what
 * SearchRequestBase holds.
 */
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SearchBankMDRTemplateReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string TemplateName { get; set; }
    }
}
