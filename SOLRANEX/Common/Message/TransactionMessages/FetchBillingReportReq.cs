/*
 * Billing report request for a bank as of a date and a fee type, with a settlement-report flag; an
 * absent ByDate arrives as DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchBillingReportReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public DateTime ByDate { get; set; }

        [DataMember]
        public long FeesType { get; set; }

        [DataMember]
        public bool IsSettlementReport { get; set; }
    }
}
