/*
 * Holds the AMS transaction search's filters on top of whatever SearchRequestBase carries.
 * Nullable members can be left unset, while the value-type members always carry a value.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchAMSTransactionReq : SearchRequestBase
    {
        [DataMember]
        public int? AggregatorId { get; set; }

        /// <summary>
        /// BankId is a plain long, so a request that sets no bank sends 0 rather than null.
        /// </summary>
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long? MerchantBranchID { get; set; }

        [DataMember]
        public int? MerchantRefID { get; set; }

        [DataMember]
        public int? ParentId { get; set; }

        [DataMember]
        public int? SelectedMerchantRefId { get; set; }

        /// <summary>
        /// TotalCountParam, TransactionTypeId and TypeId are plain ints, so each is 0 when the
        /// caller leaves it unset.
        /// </summary>
        [DataMember]
        public int TotalCountParam { get; set; }

        [DataMember]
        public int TransactionTypeId { get; set; }

        [DataMember]
        public long? TrxnID { get; set; }

        [DataMember]
        public int TypeId { get; set; }

        [DataMember]
        public string URN { get; set; }

        /// <summary>
        /// Both dates are nullable, so either end of the range may be missing.
        /// </summary>
        [DataMember]
        public DateTime? endDate { get; set; }

        [DataMember]
        public DateTime? startDate { get; set; }
    }
}
