/*
 * Returns the batch number as text and a long ticket id after an approval batch is saved.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SaveApprovalBatchRes : TransformResponseBase
    {
        [DataMember]
        public string BatchNo { get; set; }

        [DataMember]
        public long TicketId { get; set; }
    }
}
