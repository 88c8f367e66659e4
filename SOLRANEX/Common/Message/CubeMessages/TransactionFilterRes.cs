/*
 * Data contract on CubeResponseBase. Counts and amounts, the totals included, are strings, so a
 * consumer parses them. The totals are separate values, and nothing here derives them from
 * Transactions.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Transactions found for a terminal, with the totals of the approved sales, voids and refunds.
    /// </summary>
    [DataContract]
    public class TransactionFilterRes : CubeResponseBase
    {
        [DataMember]
        public string RespCode { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string TotalCount { get; set; }

        [DataMember]
        public string TotalCountApprovedSale { get; set; }

        [DataMember]
        public string TotalAmntApprovedSale { get; set; }

        [DataMember]
        public string TotalCountApprovedVoid { get; set; }

        [DataMember]
        public string TotalAmntApprovedVoid { get; set; }

        [DataMember]
        public string TotalCountApprovedRefund { get; set; }

        [DataMember]
        public string TotalAmntApprovedRefund { get; set; }

        /// <summary>
        /// The transactions returned; TotalCount is sent apart from this list, so the type does not
        /// tie the list's size to that count.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<CubeTransactionData> Transactions { get; set; }
    }
}
