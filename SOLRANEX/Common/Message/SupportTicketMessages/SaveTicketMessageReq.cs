/*
 * Request contract that carries a single MerchantRequestMessage entity to be saved and has no
 * other fields of its own.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SaveTicketMessageReq : TransformRequestBase
    {
        [DataMember]
        public MerchantRequestMessage MerchantRequestMessage { get; set; }
    }
}
