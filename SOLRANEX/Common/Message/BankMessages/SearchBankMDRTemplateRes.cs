/*
 * Search result listing the matching bank MDR templates as SearchBankMDRTemplate rows; null when
 * the server sets none.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SearchBankMDRTemplateRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchBankMDRTemplate> BankMDRTemplates { get; set; }
    }
}
