/*
 * Batch totals as a data contract. Each counter and amount is a long, so amounts travel as whole
 * numbers with no decimal point, while MessageAuthentication and AdditionalAmounts stay strings.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Batch totals a terminal sends with a settlement (MTI 0500) request.
    /// </summary>
    [DataContract]
    public class SettlementData
    {
        [DataMember]
        public string MessageAuthentication { get; set; }

        [DataMember]
        public long CreditNumber { get; set; }

        [DataMember]
        public long CreditAmount { get; set; }

        [DataMember]
        public long CreditReverseNo { get; set; }

        [DataMember]
        public long CreditReversalAmount { get; set; }

        [DataMember]
        public long DebitNumber { get; set; }

        [DataMember]
        public long DebtAmount { get; set; }

        [DataMember]
        public long DebitReverseNo { get; set; }

        [DataMember]
        public long DebtReversalAmount { get; set; }

        /// <summary>
        /// Nullable, unlike the other counters, so a request that leaves out the pay counts carries
        /// null rather than zero.
        /// </summary>
        [DataMember]
        public long? PayNo { get; set; }

        [DataMember]
        public long? PayReverseNo { get; set; }

        [DataMember]
        public long RedemptionNumber { get; set; }

        /// <summary>
        /// Sent as its own value; nothing here derives it from the credit and debit totals.
        /// </summary>
        [DataMember]
        public long NetAmount { get; set; }

        [DataMember]
        public string AdditionalAmounts { get; set; }
    }
}
