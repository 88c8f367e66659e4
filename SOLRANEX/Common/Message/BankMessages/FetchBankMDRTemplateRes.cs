/*
 * Response returning a bank's MDR template together with its MDR template rows and its exceptional
 * entries, in the same three members, names and types that SaveBankMDRTemplateReq sends.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchBankMDRTemplateRes : TransformResponseBase
    {
        [DataMember]
        public BankMDRTemplate BankMDRTemplate { get; set; }

        [DataMember]
        public List<MDRTemplate> MDRTemplate { get; set; }

        [DataMember]
        public List<BankMDRExceptionalVM> BankMDRExceptional { get; set; }
    }
}
