/*
 * Search request for application versions, adding a bank id filter.
 */
using System.Runtime.Serialization;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class SearchAppVersionReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }
    }
}
