/*
 * Request naming the bank to fetch by BankId, BankCode or BankName, plus a transaction type; when
 * unset, BankId is 0 and the strings are null.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchBankReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string BankCode { get; set; }

        [DataMember]
        public string BankName { get; set; }

        [DataMember]
        public string TransactionType { get; set; }
    }
}
