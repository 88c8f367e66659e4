/*
 * Filters transfer-after-delivery transactions by bank, payer mobile number, URN and an optional
 * date range. BankId is a plain long, so it is 0 when unset.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchTransferAfterDeliveryTransactionReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string URN { get; set; }

        [DataMember]
        public DateTime? endDate { get; set; }

        [DataMember]
        public DateTime? startDate { get; set; }
    }
}
