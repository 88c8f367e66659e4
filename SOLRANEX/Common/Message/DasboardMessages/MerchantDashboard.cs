/*
 * Plain class with no serializer attributes that holds the dashboard figures: the ids, the balance
 * as a decimal and as preformatted text, today's approved count and amount, three timeline charts
 * and the terminals' last transactions.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using SOLRANEX.Utilities;

namespace Common.Message.DasboardMessages
{
    /// <summary>
    /// The dashboard of a merchant (or of one of its branches): balance, today's transactions and their charts.
    /// </summary>
    public class MerchantDashboard
    {
        public long MerchantRefID { get; set; }

        /// <summary>
        /// An int here, while MerchantRefID is a long.
        /// </summary>
        public int MerchantBranchId { get; set; }

        public bool IsBraroNia { get; set; }

        public bool IsSVA { get; set; }

        /// <summary>
        /// MerchantBalanceFormatted is a separate value, and nothing in this class keeps the two in
        /// step.
        /// </summary>
        public decimal MerchantBalance { get; set; }

        public string MerchantBalanceFormatted { get; set; }

        public TimelineChartModel TransactionsPerDay { get; set; }

        public TimelineChartModel TransactionsAmountsPerDay { get; set; }

        public TimelineChartModel TerminalsTimeline { get; set; }

        public int UnHandledRequests { get; set; }

        public long TodayApprovedTransactions { get; set; }

        public decimal TodayApprovedTransactionsAmount { get; set; }

        /// <summary>
        /// One list across all terminals; this type does not group it by terminal.
        /// </summary>
        public List<Transaction> TerminalsLastTransactions { get; set; }
    }
}
