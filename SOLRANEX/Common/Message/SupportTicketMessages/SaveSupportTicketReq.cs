/*
 * Request contract that carries a whole MerchantRequest entity to be saved as a support ticket.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SaveSupportTicketReq : TransformRequestBase
    {
        [DataMember]
        public MerchantRequest MerchantRequest { get; set; }
    }
}
