/*
 * Response to the ticket search that returns the matches as SearchSupportTicket rows, the same
 * type the single-ticket fetch returns.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SearchSupportTicketRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchSupportTicket> MerchantRequestList { get; set; }
    }
}
