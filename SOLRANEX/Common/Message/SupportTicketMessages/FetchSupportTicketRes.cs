/*
 * Response returning one ticket together with its messages as a list of SearchSupportTicketMessage
 * rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class FetchSupportTicketRes : TransformResponseBase
    {
        /// <summary>
        /// This is the same row type that the ticket search returns in its list.
        /// </summary>
        [DataMember]
        public SearchSupportTicket MerchantRequest { get; set; }

        [DataMember]
        public List<SearchSupportTicketMessage> MerchantRequestMessages { get; set; }
    }
}
