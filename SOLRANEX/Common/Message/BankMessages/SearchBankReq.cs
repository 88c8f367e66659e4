/*
 * Search filters for banks by name and code, added to what SearchRequestBase holds.
 */
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SearchBankReq : SearchRequestBase
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }
    }
}
