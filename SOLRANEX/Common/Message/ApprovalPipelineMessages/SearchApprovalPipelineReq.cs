/*
 * Search request for approval pipelines with many filters: bank, pipeline, maker, checker,
 * merchant reference, module, creation date range, status, magic field, operation and action
 * types, aggregator flag and bulk batch.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchApprovalPipelineReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public long? PipelineId { get; set; }

        [DataMember]
        public long? MakerUserId { get; set; }

        [DataMember]
        public long? CheckerUserId { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public int? ModuleId { get; set; }

        [DataMember]
        public DateTime? CreationDateFrom { get; set; }

        [DataMember]
        public DateTime? CreationDateTo { get; set; }

        [DataMember]
        public int? StatusId { get; set; }

        [DataMember]
        public string MagicField { get; set; }

        [DataMember]
        public int? OperationType { get; set; }

        [DataMember]
        public int? ActionType { get; set; }

        /// <summary>
        /// Not nullable, so it deserializes as false when the caller leaves it unset.
        /// </summary>
        [DataMember]
        public bool IsAggregatorRequest { get; set; }

        /// <summary>
        /// String forms for several action or operation types, sent beside the single nullable
        /// ActionType and OperationType values.
        /// </summary>
        [DataMember]
        public string ActionTypeList { get; set; }

        [DataMember]
        public string OperationTypeList { get; set; }

        [DataMember]
        public long? BulkBatchID { get; set; }
    }
}
