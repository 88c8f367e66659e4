/*
 * Response returning the id of the saved bulk approval master together with a ticket id.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SaveBulkApprovalMasterDetailsRes : TransformResponseBase
    {
        [DataMember]
        public long BulkApprovalMasterId { get; set; }

        [DataMember]
        public long TicketId { get; set; }
    }
}
