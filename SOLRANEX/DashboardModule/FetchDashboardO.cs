/*
 * Builds today's dashboard for the request's bank. Transaction totals, per-terminal-type counts
 * and per-merchant counts come from TransactionDBHelper, unhandled merchant requests come from
 * MerchantRequestsDBHelper, and merchant totals come from a nested FetchActiveMerchant run. Query
 * rows are poured into SortedList<DateTime, long> buckets, and each bucket is handed to
 * BuildChartData on a chart series. The series are created in a fixed order and later looked up by
 * position or by First and Last, so creation order and fill order must match. The finished
 * dashboard is placed on the response with Success.
 */
using Common.Constants;
using Common.Message.DasboardMessages;
using Framework.Core;
using Framework.Manager;
using SOLRANEX.DashboardManagement;
using SOLRANEX.DBHelper;
using SOLRANEX.SysPrefrenceManagement;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DashboardModule
{
    /// <summary>
    /// Generic over request and response types derived from FetchBankDashboardReq and
    /// FetchBankDashboardRes, so derived messages can reuse this operation unchanged.
    /// </summary>
    public class FetchDashboard<T, R> : TransformOperationBase<T, R>
        where T : FetchBankDashboardReq, new()
        where R : FetchBankDashboardRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                var dashboard = new BankDashboard();

                #region Statistics Timline

                // The five series below are filled later by index 0 to 4 in the order they are
                // added here, so reordering or inserting a series changes which data each line
                // shows.
                dashboard.TransactionsAmountsPerDay = new TimelineChartModel()
                {
                    ChartID = "mVolumes",
                    yTitle = "Transactions Count",
                    ChartTitle = "Transactions per Terminal Types",
                    SelectedRange = 0
                };

                dashboard.TransactionsAmountsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "All Terminals",
                    ChartType = "line",
                });

                dashboard.TransactionsAmountsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "POS",
                    ChartType = "line",
                });

                dashboard.TransactionsAmountsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "MiniPOS",
                    ChartType = "line",
                });

                dashboard.TransactionsAmountsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "Web Terminal",
                    ChartType = "line",
                });

                dashboard.TransactionsAmountsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "Digital QR",
                    ChartType = "line",
                });

                // Starts with no series; one line per merchant ID from the per-merchant query is
                // appended further down.
                dashboard.TerminalsTimeline = new TimelineChartModel()
                {
                    ChartID = "mTerminals",
                    yTitle = "Transactions Count",
                    ChartTitle = "Transactions per Merchant",
                    SelectedRange = 0
                };

                #endregion

                // The range runs from midnight today to the current moment, so every total on this
                // dashboard covers today only.
                var approvedTransactions = TransactionDBHelper.FetchDashboard(DateTime.Now.Date, DateTime.Now, approvedOnly: true, requestParameter.BankId);
                if ((approvedTransactions != null) && approvedTransactions.Any())
                {
                    // Sums over every returned row, e.g. rows with counts 4 and 6 and amounts 1000
                    // and 500 give 10 transactions and 1500, with the amount left in the units the
                    // query returns.
                    dashboard.TodayApprovedTransactions = approvedTransactions.Sum(x => x.TotalCount);
                    dashboard.TodayApprovedTransactionsAmount = approvedTransactions.Sum(x => x.TotalAmount);
                }
                else
                {
                    dashboard.TodayApprovedTransactionsAmount = 0;
                    dashboard.TodayApprovedTransactionsAmount = 0;
                }

                // Same query with approvedOnly false; its rows feed only the declined column
                // series below.
                var declinedTransactions = TransactionDBHelper.FetchDashboard(DateTime.Now.Date, DateTime.Now, approvedOnly: false, requestParameter.BankId);

                // SortedList keeps each bucket in date order for BuildChartData, and Add throws on
                // a repeated date, which lands in the catch block and yields an empty dashboard.
                var approvedTransactionsPerDay = new SortedList<DateTime, long>();
                var declinedTransactionsPerDay = new SortedList<DateTime, long>();
                var transAmountPerDay = new SortedList<DateTime, long>();
                var transAllTerminalsPerDay = new SortedList<DateTime, long>();
                var transPOSPerDay = new SortedList<DateTime, long>();
                var transMiniPOSPerDay = new SortedList<DateTime, long>();
                var transMOTOPerDay = new SortedList<DateTime, long>();
                var transDigitalPerDay = new SortedList<DateTime, long>();

                var allTerminals = TransactionDBHelper.FetchDashboardTerm(DateTime.Now.Date, DateTime.Now, true, requestParameter.BankId);
                // With no terminal-type rows, all five per-type buckets stay empty and their
                // series get no points.
                if (allTerminals.Any())
                {
                    // Sum of TotalCount over all terminal-type rows, e.g. POS 5 and MiniPOS 3 give
                    // 8 for the All Terminals line.
                    var totalAmount = allTerminals.Sum(x => x.TotalCount);

                    long posCount = 0;
                    long mposCount = 0;
                    long motoCount = 0;
                    long digitalCount = 0;
                    // Each type takes the TotalCount of its first matching row; a type with no row
                    // keeps 0.
                    if (allTerminals.Any(x => x.TerminalTypeId == (int)TerminalTypes.POS)) posCount = allTerminals.FirstOrDefault(x => x.TerminalTypeId == (int)TerminalTypes.POS).TotalCount;
                    if (allTerminals.Any(x => x.TerminalTypeId == (int)TerminalTypes.MiniPOS)) mposCount = allTerminals.FirstOrDefault(x => x.TerminalTypeId == (int)TerminalTypes.MiniPOS).TotalCount;
                    if (allTerminals.Any(x => x.TerminalTypeId == (int)TerminalTypes.MOTO)) motoCount = allTerminals.FirstOrDefault(x => x.TerminalTypeId == (int)TerminalTypes.MOTO).TotalCount;
                    if (allTerminals.Any(x => x.TerminalTypeId == (int)TerminalTypes.DigitalQR)) digitalCount = allTerminals.FirstOrDefault(x => x.TerminalTypeId == (int)TerminalTypes.DigitalQR).TotalCount;

                    // Every bucket gets exactly one point, dated by the first row, so all five
                    // lines share that single date.
                    transAllTerminalsPerDay.Add(allTerminals.FirstOrDefault().Date, totalAmount);
                    transPOSPerDay.Add(allTerminals.FirstOrDefault().Date, posCount);
                    transMiniPOSPerDay.Add(allTerminals.FirstOrDefault().Date, mposCount);
                    transMOTOPerDay.Add(allTerminals.FirstOrDefault().Date, motoCount);
                    transDigitalPerDay.Add(allTerminals.FirstOrDefault().Date, digitalCount);
                }

                // conversion from minor amount integer to decimal number
                var decimalFraction = CurrencyManagement.GetDecimalFraction(Convert.ToInt32(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId).ParamValue));

                foreach (var row in approvedTransactions)
                {
                    approvedTransactionsPerDay.Add(row.Date, row.TotalCount);
                    // The count and the converted amount are keyed by the same row date, and
                    // Convert.ToInt64 turns the converted amount into a whole number for the
                    // long-valued bucket.
                    transAmountPerDay.Add(row.Date, Convert.ToInt64(AmountConverter.ConvertFromPiaster(row.TotalAmount, decimalFraction)));
                }
                foreach (var row in declinedTransactions)
                {
                    declinedTransactionsPerDay.Add(row.Date, row.TotalCount);
                }

                dashboard.TransactionsPerDay = new TimelineChartModel()
                {
                    ChartID = "mTransactions",
                    yTitle = "Transactions Count",
                    ChartTitle = "Transaction Count",
                    SelectedRange = 0,
                    IsStackedColumn = true
                };

                // Declined is added first and approved last, which is what the First() and Last()
                // calls below rely on.
                dashboard.TransactionsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "Decliend Transactions",
                    ChartType = "column",
                });
                dashboard.TransactionsPerDay.ChartSeriesList.Add(new TimelineChartModel.ChartSeries()
                {
                    TipTitle = "Approved Transactions",
                    ChartType = "column",
                });
                dashboard.TransactionsPerDay.ChartSeriesList.Last().BuildChartData(approvedTransactionsPerDay);
                dashboard.TransactionsPerDay.ChartSeriesList.First().BuildChartData(declinedTransactionsPerDay);

                dashboard.TransactionsAmountsPerDay.ChartSeriesList[0].BuildChartData(transAllTerminalsPerDay);
                dashboard.TransactionsAmountsPerDay.ChartSeriesList[1].BuildChartData(transPOSPerDay);
                dashboard.TransactionsAmountsPerDay.ChartSeriesList[2].BuildChartData(transMiniPOSPerDay);
                dashboard.TransactionsAmountsPerDay.ChartSeriesList[3].BuildChartData(transMOTOPerDay);
                dashboard.TransactionsAmountsPerDay.ChartSeriesList[4].BuildChartData(transDigitalPerDay);

                // Each row pairs a merchant ID with a date and that merchant's count of today's
                // approved transactions.
                var todayTerminalTransCountByMerhcants = TransactionDBHelper.FetchDashboardMerhcantTerm(DateTime.Now.Date, DateTime.Now, approvedOnly: true, requestParameter.BankId);
                // One line series per selected MerchantID, titled with that ID and holding only
                // that merchant's counts by date.
                foreach (var merchant in todayTerminalTransCountByMerhcants.Select(x => x.MerchantID))
                {
                    var chartSeries = new TimelineChartModel.ChartSeries()
                    {
                        TipTitle = $"Merchant # {merchant.ToString()}",
                        ChartType = "line"
                    };
                    dashboard.TerminalsTimeline.ChartSeriesList.Add(chartSeries);

                    var transCountPerMerchantPerDate = new SortedList<DateTime, long>();
                    foreach (var t in todayTerminalTransCountByMerhcants.Where(x => x.MerchantID == merchant))
                    {
                        transCountPerMerchantPerDate.Add(t.Date, t.TotalCount);
                    }

                    chartSeries.BuildChartData(transCountPerMerchantPerDate);
                }

                var todayMerchantRequest = MerchantRequestsDBHelper.GetAllMerchantRequestsByBank(requestParameter.BankId);
                // A request counts as unhandled when IsHandled is null or false.
                dashboard.UnHandledRequests = todayMerchantRequest.Count(t => !t.IsHandled.HasValue || !t.IsHandled.Value);

                // Merchant totals come from running the FetchActiveMerchant operation in-process
                // for the same bank.
                var res = new FetchActiveMerchant
                {
                    AllowAnonymous = true
                }.ExecuteOperation(new FetchActiveMerchantReq
                {
                    BankId = requestParameter.BankId
                });

                dashboard.MerchantCount = res.TotalMerchantsCount;
                dashboard.ActiveMerchantCount = res.TotalActiveMerchantsCount;

                responseParameter.Dashboard = dashboard;
                responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
            }
            catch (Exception)
            {
                // Any exception from the steps above is replaced by an empty BankDashboard while
                // the response still reports Success.
                responseParameter.Dashboard = new BankDashboard();
                responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
            }
        }

        private bool CheckTerminalType(int terminalTypeId, TerminalTypes terminalType)
        {
            return terminalTypeId > 0 && terminalTypeId == (int)terminalType;
        }
    }
}
