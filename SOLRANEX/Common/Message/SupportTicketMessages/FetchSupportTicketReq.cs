/*
 * Request contract that names one support ticket, by its MerchantRequestId, to be fetched.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class FetchSupportTicketReq : TransformRequestBase
    {
        [DataMember]
        public long MerchantRequestId { get; set; }
    }
}
