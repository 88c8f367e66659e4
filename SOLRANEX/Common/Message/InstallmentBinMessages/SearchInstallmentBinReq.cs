/*
 * Installment BIN search request that adds an optional BankId, null when unset, and a Bin string
 * to SearchRequestBase.
 */
using System.Runtime.Serialization;

namespace Common.Message.InstallmentBinMessages
{
    [DataContract]
    public class SearchInstallmentBinReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public string Bin { get; set; }
    }
}
