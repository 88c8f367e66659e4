/*
 * Response contract for a message save that adds nothing to TransformResponseBase.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SaveTicketMessageRes : TransformResponseBase
    {
    }
}
