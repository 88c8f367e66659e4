/*
 * Builds the dashboard for bank and merchant users. A profile with a merchant reference gets that
 * merchant's dashboard and returns early. Otherwise the bank's totals are copied into a
 * MerchantDashboard and the bank's system preference is fetched; only when a preference exists are
 * the active terminals listed, as their names joined with commas. Every Cube call goes through
 * SecureExecute, and a null answer leaves its part of the model empty.
 */
using System.Linq;
using System.Web.Mvc;
using Common.Constants;
using Common.Message.DasboardMessages;
using Common.Message.SysPrefrencesMessages;
using CommunicationHelper;
using Portal.Base;
using Portal.ViewModels;
using SOLRANEX.Utilities;

namespace Portal.Controllers
{
    /// <summary>
    /// The dashboard the bank's users land on (HomeController.Index): today's approved transactions of the user's bank, its
    /// merchants and its terminals' activity by the bank's system preference (Cube Dashboard/Fetch, SysPrefrence/Fetch,
    /// Dashboard/FetchActiveTerminals); a merchant's user sees his merchant's (Dashboard/FetchMerchantDashboard).
    /// </summary>
    [AuthorizeRoles(nameof(SystemUserType.BankUser), nameof(SystemUserType.BankTeller), nameof(SystemUserType.BankFinancialManager),
        nameof(SystemUserType.RalterixBank), nameof(SystemUserType.Cashier), nameof(SystemUserType.BranchManager),
        nameof(SystemUserType.BankUsersAdmin), nameof(SystemUserType.BankMerchantsAdmin), nameof(SystemUserType.BankFinancialUser))]
    public class MerchantController : BaseController
    {
        public ActionResult Index()
        {
            var model = new MerchantDashboardViewModel();
            var profile = CurrentUser.Profile;
            // Merchant users always return inside this branch and never reach the bank queries
            // below.
            if (profile.MerchantRefId.HasValue)
            {
                // A missing MerchantBranchId is sent as 0, and BankId goes through still nullable.
                var merchant = SecureExecute(DashboardManagementHelper.Instance.FetchMerchantDashboard, new FetchMerchantDashboardReq
                {
                    MerchantRefId = profile.MerchantRefId.Value,
                    MerchantBranchId = (int)profile.MerchantBranchId.GetValueOrDefault(),
                    BankId = profile.BankId
                });
                if (merchant?.Dashboard != null)
                {
                    model.Dashboard = merchant.Dashboard;
                    // The balance arrives already formatted from the Cube. Today's amount is
                    // converted here using the merchant's DecimalFraction.
                    model.AvailableBalance = merchant.Dashboard.MerchantBalanceFormatted;
                    model.TransactionToday = Amount(merchant.Dashboard.TodayApprovedTransactionsAmount, merchant.DecimalFraction);
                }
                return View(model);
            }

            var bankId = profile.BankId.GetValueOrDefault();
            var bank = SecureExecute(DashboardManagementHelper.Instance.FetchDashboard, new FetchBankDashboardReq { BankId = bankId });
            if (bank?.Dashboard != null)
            {
                model.Dashboard = new MerchantDashboard
                {
                    TodayApprovedTransactions = bank.Dashboard.TodayApprovedTransactions,
                    TodayApprovedTransactionsAmount = bank.Dashboard.TodayApprovedTransactionsAmount.GetValueOrDefault(),
                    UnHandledRequests = bank.Dashboard.UnHandledRequests
                };
                // BankCurrency is parsed as the decimal count. If it does not parse,
                // decimalFraction stays 0 and Amount uses 0 decimals.
                int.TryParse(CurrentUser.BankCurrency, out var decimalFraction);
                model.TransactionToday = Amount(model.Dashboard.TodayApprovedTransactionsAmount, decimalFraction);
                // These ViewBag counts are set only when the bank dashboard came back, so the view
                // can find them unset.
                ViewBag.MerchantCount = bank.Dashboard.MerchantCount;
                ViewBag.ActiveMerchantCount = bank.Dashboard.ActiveMerchantCount;
            }
            var preference = SecureExecute(DashboardManagementHelper.Instance.FetchSysPrefrence, new FetchSysPrefrenceReq { BankId = bankId })?.Prefrence;
            if (preference != null)
            {
                var terminals = SecureExecute(DashboardManagementHelper.Instance.FetchActiveTerminals, new FetchActiveTerminalsReq { BankId = bankId, RequestPref = preference });
                // A null result leaves TerminalsStatus null. For example, results named A and B
                // give "A, B".
                model.TerminalsStatus = terminals?.Result == null ? null : string.Join(", ", terminals.Result.Select(r => r.ElementName));
            }
            return View(model);
        }

        /// <summary>
        /// Passes the same decimalFraction to ConvertFromPiaster and to FormatAmount, so both steps
        /// agree on the number of decimals.
        /// </summary>
        private static string Amount(decimal amount, int decimalFraction) =>
            AmountConverter.FormatAmount(AmountConverter.ConvertFromPiaster(amount, decimalFraction), decimalFraction);
    }
}
