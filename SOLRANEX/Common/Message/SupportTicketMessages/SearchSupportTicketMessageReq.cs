/*
 * Search request over a ticket's messages, narrowed by the ticket's RequestId.
 */
using System.Runtime.Serialization;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SearchSupportTicketMessageReq : SearchRequestBase
    {
        [DataMember]
        public long RequestId { get; set; }
    }
}
