/*
 * Search request with optional filters on bank, branch, merchant, node, type, parent flag and a
 * creation date range, plus two plain flags. Paging and sorting come from SearchRequestBase.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class GetParentChildWalletReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        /// <summary>
        /// A plain bool, so it goes out as false unless the caller sets it.
        /// </summary>
        [DataMember]
        public bool IsForZIPExport { get; set; }

        [DataMember]
        public bool? IsParent { get; set; }

        [DataMember]
        public bool? IsUnThemedEnabled { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        /// <summary>
        /// Each end of the range is nullable on its own, so one side can be sent without the other.
        /// </summary>
        [DataMember]
        public DateTime? MerchantCreationDateFrom { get; set; }

        [DataMember]
        public DateTime? MerchantCreationDateTo { get; set; }

        [DataMember]
        public int? MerchantRefId { get; set; }

        [DataMember]
        public int? NodeId { get; set; }

        [DataMember]
        public int? TypeId { get; set; }

        [DataMember]
        public bool WithChild { get; set; }
    }
}
