/*
 * Search request for balance audit entries of a bank, with nullable merchant reference, date
 * range, audit type, method and transaction type filters.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.BalanceManagement
{
    [DataContract]
    public class SearchBalanceManagementReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public int? AuditType { get; set; }

        [DataMember]
        public int? MethodId { get; set; }

        [DataMember]
        public int? TransactionTypeId { get; set; }

        /// <summary>
        /// TotalCount is a plain int member of the request itself, sent along with the filters.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
