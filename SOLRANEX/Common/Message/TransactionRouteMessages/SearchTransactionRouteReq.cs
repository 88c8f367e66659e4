/*
 * Filters routes by optional bank, host and BIN text. MerchantRefId is a plain int, so it arrives
 * as 0 when unset.
 */
using System.Runtime.Serialization;

namespace Common.Message.TransactionRouteMessages
{
    [DataContract]
    public class SearchTransactionRouteReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public int? HostId { get; set; }

        [DataMember]
        public string Bin { get; set; }

        [DataMember]
        public int MerchantRefId { get; set; }
    }
}
