/*
 * Host search request that adds a BankId and an optional IsGetway flag, null when not given, to
 * SearchRequestBase.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class SearchHostReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public bool? IsGetway { get; set; }
    }
}
