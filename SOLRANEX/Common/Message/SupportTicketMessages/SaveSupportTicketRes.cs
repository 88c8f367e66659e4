/*
 * Response contract for a ticket save whose only field of its own is the int MerchantRequestId.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SaveSupportTicketRes : TransformResponseBase
    {
        [DataMember]
        public int MerchantRequestId { get; set; }
    }
}
