/*
 * Searches withdrawal history details, narrowed by an optional merchant and an optional withdrawal
 * history id.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchWithdrawalHistoryDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public long? WithdrawalHistoryId { get; set; }
    }
}
