using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Filter and page of the MoMoPay refund transaction details query.
    /// </summary>
    public class GetAllMomoPayRefundTxnsDetailsModel
    {
        /// <summary>
        /// Not virtual, unlike the entities here, so a subclass cannot override these members.
        /// </summary>
        public int DisplayStart { get; set; }

        public int DisplayLength { get; set; }

        public long? MerchantRefId { get; set; }

        public long? TerminalNodeId { get; set; }

        public long? TransactionId { get; set; }

        public long? MasterTransactionId { get; set; }

        /// <summary>
        /// A property named DateTime. The Color Color rule still lets static DateTime members
        /// resolve to the type.
        /// </summary>
        public DateTime? DateTime { get; set; }
    }
}
