/*
 * Holds one bank's dashboard figures, three timeline charts plus counts and today's totals, and is
 * returned inside FetchBankDashboardRes.
 */
using SOLRANEX.Utilities;

namespace Common.Message.DasboardMessages
{
    public class BankDashboard
    {
        public TimelineChartModel TransactionsPerDay { get; set; }

        public TimelineChartModel TransactionsAmountsPerDay { get; set; }

        public TimelineChartModel TerminalsTimeline { get; set; }

        public int UnHandledRequests { get; set; }

        public long TodayApprovedTransactions { get; set; }

        /// <summary>
        /// Nullable, so an absent amount stays distinct from a zero total.
        /// </summary>
        public decimal? TodayApprovedTransactionsAmount { get; set; }

        public long MerchantCount { get; set; }

        public long ActiveMerchantCount { get; set; }
    }
}
