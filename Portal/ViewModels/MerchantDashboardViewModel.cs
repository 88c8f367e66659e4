/*
 * Bundles a MerchantDashboard object with string fields for today's figures, balances and per-day
 * and per-terminal series, plus a nested TerminalsLastTransactionsViewModel.
 */
using Common.Message.DasboardMessages;

namespace Portal.ViewModels
{
    public class MerchantDashboardViewModel
    {
        public MerchantDashboard Dashboard { get; set; }
        public string TransactionToday { get; set; }
        public string AvailableBalance { get; set; }
        public string PendingBalance { get; set; }
        public bool ShowAccountSummary { get; set; }
        public string TransactionsPerDay { get; set; }
        public string TransactionsAmountsPerDay { get; set; }
        public string TerminalsPerformance { get; set; }

        public string TerminalsStatus { get; set; }
        public TerminalsLastTransactionsViewModel TerminalsLastTransactions { get; set; }
    }
}
