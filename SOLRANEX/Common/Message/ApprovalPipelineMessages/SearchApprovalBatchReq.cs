/*
 * Search request for approval batches by id, batch number, transaction, date range, maker, checker
 * and status; every filter is either nullable or a string.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchApprovalBatchReq : SearchRequestBase
    {
        [DataMember]
        public long? BatchId { get; set; }

        [DataMember]
        public string BatchNo { get; set; }

        [DataMember]
        public long? TransactionId { get; set; }

        /// <summary>
        /// The lower-case property names are also the data contract member names, since no Name is
        /// given, so renaming them changes the serialized form.
        /// </summary>
        [DataMember]
        public DateTime? startDate { get; set; }

        [DataMember]
        public DateTime? endDate { get; set; }

        [DataMember]
        public int? MakerUserId { get; set; }

        [DataMember]
        public int? CheckerUserId { get; set; }

        [DataMember]
        public int? StatusId { get; set; }
    }
}
