/*
 * Filters dashboard transactions by date range, response code, merchant, branch and bank. Every
 * filter is nullable, so any of them may be left out.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchTransactionForDashBoardReq : SearchRequestBase
    {
        [DataMember]
        public DateTime? startDate { get; set; }

        [DataMember]
        public DateTime? endDate { get; set; }

        [DataMember]
        public int? ResponseCode { get; set; }

        [DataMember]
        public int? MerchantRefID { get; set; }

        [DataMember]
        public int? MerchantBranchId { get; set; }

        [DataMember]
        public long? BankId { get; set; }
    }
}
