/*
 * Builds today's transaction dashboard for a merchant, a merchant branch or a bank, as one
 * operation in the TransformOperationBase pipeline. ValidateRequest rejects a request that names
 * neither a merchant nor a bank. Execute then picks the currency whose decimal fraction scales
 * every amount, and for a merchant reads the balance and QR link. It queries approved, declined
 * and per-terminal counts from local midnight to now and loads them into date-keyed SortedLists
 * that feed three TimelineChartModel charts. The filled MerchantDashboard and the decimal fraction
 * go on the response, which is then marked successful.
 */
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.DasboardMessages;
using Common.Message.TransactionMessages;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Core;
using Framework.Manager;
using Common.Constants;

namespace DashboardModule
{
    public class FetchMerchantDashboard<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantDashboardReq, new()
        where R : FetchMerchantDashboardRes, new()
    {
        // A dashboard is of a merchant or of a bank: a request naming neither is not valid.
        protected override void ValidateRequest(T requestParameter)
        {
            // MerchantRefId 0 with a null BankId throws, while MerchantRefId 5 with no bank, or 0
            // with BankId 3, passes; a branch id alone does not satisfy the check.
            if (requestParameter.MerchantRefId <= 0 && !requestParameter.BankId.HasValue)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            string MerchantTypeStr = string.Empty;
            // The label used in the chart titles is set in this order, so a branch id overrides a
            // merchant id, and a bank-only request leaves it empty, giving the title "
            // Transactions Volume".
            if (requestParameter.MerchantRefId > 0)
            {
                MerchantTypeStr = "Merchant";
                
            }
            if (requestParameter.MerchantBranchId > 0)
            {
                MerchantTypeStr = "Branch";
            }
            int transactionCurrencyCode = 0;
            if (requestParameter.MerchantRefId > 0)
            {
                // A merchant's currency comes from its settlement record, so the merchant must
                // have a SettlementId; settlementId.Value throws when it is null.
                int? settlementId = MerchantDBHelper.GetMerchant(Convert.ToInt64(requestParameter.MerchantRefId)).SettlementId;
                transactionCurrencyCode = Convert.ToInt32(MerchantSettlementDBHelper.GetMerchantSettlement(settlementId.Value).SettCurrency);
            }
            else
            {
                // Without a merchant the bank's default-currency configuration value is used,
                // which validation guarantees exists since BankId has a value here.
                transactionCurrencyCode = Convert.ToInt32(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId.Value).ParamValue);
            }
            int decimalFraction = CurrencyManagement.GetDecimalFraction(transactionCurrencyCode);
            responseParameter.DecimalFraction = decimalFraction;
            MerchantDashboard merchantDashboard = new MerchantDashboard();
            merchantDashboard.MerchantRefID = requestParameter.MerchantRefId;
            merchantDashboard.MerchantBranchId = requestParameter.MerchantBranchId;
            if (requestParameter.MerchantRefId != 0)
            {
                var Merchant = MerchantDBHelper.GetMerchant(Convert.ToInt64(requestParameter.MerchantRefId));
                if (Merchant != null)
                {
                    if (Merchant.AggregatorAccountId != null)
                    {
                        merchantDashboard.IsBraroNia=true;
                    }
                }
                // With a decimal fraction of 2 this yields "N2", so the balance, after
                // AmountConverter.ConvertFromPiaster with the same fraction, prints with two
                // decimals and group separators.
                string numberFormat = "N" + decimalFraction.ToString();
                var merchantBalance = AMSBalanceDBHelper.GetMerchantAMSBalance((long)requestParameter.MerchantRefId);
                merchantDashboard.MerchantBalance = (decimal)merchantBalance.Balance;
                merchantDashboard.MerchantBalanceFormatted = string.Format("{0:" + numberFormat + "}",
                            AmountConverter.ConvertFromPiaster(
                            new decimal?((decimal)merchantBalance.Balance),
                            decimalFraction));
                merchantDashboard.IsSVA = Merchant.IsSVAAccount;
                if (Merchant.QRLink)
                {
                    string QRLinkRoot = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BraroNiaRoot);

                    // With a configured root R the link is "R/?q=" followed by the merchant id, an
                    // underscore and the merchant name, concatenated as they stand.
                    var URL = QRLinkRoot + "/?q="+ Merchant.MerchantId  +"_"+ Merchant.MerchantName; 
                    responseParameter.QRLinkURL = URL;
                }

            }

            merchantDashboard.TransactionsAmountsPerDay = new TimelineChartModel()
            {
                ChartID = "mVolumes",
                yTitle = "Transactions Volume",
                ChartTitle = string.Format("{0} Transactions Volume", MerchantTypeStr),
                SelectedRange = 1
            };
            merchantDashboard.TransactionsAmountsPerDay.ChartSeriesList.Add(
            new TimelineChartModel.ChartSeries() { TipTitle = "Volume", ChartType = "line" });


            merchantDashboard.TerminalsTimeline = new TimelineChartModel()
            {
                ChartID = "mTerminals",
                yTitle = "Transactions Count",
                ChartTitle = string.Format("Transactions per Terminal"),
                SelectedRange = 5
            };

            // The window runs from local midnight to the current moment; the merchant and branch
            // ids are copied only when positive, so otherwise they keep their defaults for the
            // fetches below.
            var searchDashBoard = new SearchTransactionForDashBoardReq();
            searchDashBoard.DisplayLength = int.MaxValue;
            searchDashBoard.DisplayStart = 0;
            searchDashBoard.startDate = DateTime.Now.Date;
            searchDashBoard.endDate = DateTime.Now;
            searchDashBoard.BankId = requestParameter.BankId;
            searchDashBoard.ResponseCode = 0;
            if (requestParameter.MerchantRefId > 0)
            {
                // The long id is narrowed through int.Parse, so an id above int.MaxValue throws
                // OverflowException.
                searchDashBoard.MerchantRefID = int.Parse(requestParameter.MerchantRefId.ToString());
            }
            if (requestParameter.MerchantBranchId > 0)
            {
                searchDashBoard.MerchantBranchId = requestParameter.MerchantBranchId;
            }


            var ApprovedTransactions = TransactionDBHelper.FetchDashboardForMerchant(DateTime.Now.Date, DateTime.Now, searchDashBoard.MerchantRefID, searchDashBoard.MerchantBranchId, true);
            if (ApprovedTransactions != null)
            {
                // The two totals are sums over the date rows returned for approved transactions
                // only.
                merchantDashboard.TodayApprovedTransactions = ApprovedTransactions.Sum(x => x.TotalCount);
                merchantDashboard.TodayApprovedTransactionsAmount = ApprovedTransactions.Sum(x => x.TotalAmount);
            }
            var DeclinedTransaction = TransactionDBHelper.FetchDashboardForMerchant(DateTime.Now.Date, DateTime.Now, searchDashBoard.MerchantRefID, searchDashBoard.MerchantBranchId, false);
            SortedList<DateTime, long> approveTrxnslist = new SortedList<DateTime, long>();
            SortedList<DateTime, long> declinedTrxnslist = new SortedList<DateTime, long>();
            SortedList<DateTime, decimal> approveTrxnsAmountlist = new SortedList<DateTime, decimal>();

            // Each row becomes one key in the SortedLists, so a date may appear at most once per
            // result; SortedList.Add throws ArgumentException on a duplicate key.
            foreach (FetchDashboardVM item in ApprovedTransactions)
            {
                approveTrxnslist.Add(item.Date, item.TotalCount);
                // Counts are charted as they stand, but amounts pass through the same fraction
                // conversion as the balance.
                approveTrxnsAmountlist.Add(item.Date, AmountConverter.ConvertFromPiaster(item.TotalAmount, decimalFraction));
            }
            foreach (FetchDashboardVM item in DeclinedTransaction)
            {
                declinedTrxnslist.Add(item.Date, item.TotalCount);
            }





            merchantDashboard.TransactionsPerDay = new TimelineChartModel()
            {
                ChartID = "mTransactions",
                yTitle = "Transactions Count",
                ChartTitle = string.Format("{0} Transaction", MerchantTypeStr),
                SelectedRange = 0,
                IsStackedColumn = true
            };
            // The declined series is added first and the approved second, which is what lets
            // First() and Last() below pick them; changing the add order would put the data under
            // the wrong tip titles.
            merchantDashboard.TransactionsPerDay.ChartSeriesList.Add(
                new TimelineChartModel.ChartSeries() { TipTitle = "Decliend Transactions", ChartType = "column" });
            merchantDashboard.TransactionsPerDay.ChartSeriesList.Add(
                new TimelineChartModel.ChartSeries() { TipTitle = "Approved Transactions", ChartType = "column" });

            merchantDashboard.TransactionsPerDay.ChartSeriesList.Last().BuildChartData(approveTrxnslist);
            merchantDashboard.TransactionsPerDay.ChartSeriesList.First().BuildChartData(declinedTrxnslist);

            merchantDashboard.TransactionsAmountsPerDay.ChartSeriesList.First().BuildChartData(approveTrxnsAmountlist);

            var terminalsDashboard = TransactionDBHelper.FetchDashboardForMerchantTerminal(DateTime.Now.Date, DateTime.Now, searchDashBoard.MerchantRefID, searchDashBoard.MerchantBranchId);
            // Each distinct terminal gets its own line series, in ascending id order, titled for
            // example "Terminal # 7".
            foreach (long item in terminalsDashboard.Select(x => x.TerminalId).Distinct().OrderBy(x => x).ToList())
            {
                TimelineChartModel.ChartSeries terminalTrxns = new TimelineChartModel.ChartSeries() { TipTitle = "Terminal # " + item.ToString(), ChartType = "line" };
                merchantDashboard.TerminalsTimeline.ChartSeriesList.Add(terminalTrxns);

                // The terminal's rows are filtered from the single query result, so only one
                // database call serves all terminals.
                var terminalTrxnsList = terminalsDashboard.Where(x => x.TerminalId == item);

                SortedList<DateTime, long> SortedListApproveTrx = new SortedList<DateTime, long>();
                foreach (FetchDashboardVM dashboard in terminalTrxnsList)
                {
                    // As with the daily lists, a terminal may have only one row per date or Add
                    // throws.
                    SortedListApproveTrx.Add(dashboard.Date, dashboard.TotalCount);
                }

                terminalTrxns.BuildChartData(SortedListApproveTrx);
            }
            // When both ids are positive the branch count is assigned last and replaces the
            // merchant count.
            if (requestParameter.MerchantRefId > 0)
            {
                merchantDashboard.UnHandledRequests = MerchantRequestsDBHelper.GetUnhandledMerchantRequestsByMerchantRefId(requestParameter.MerchantRefId).Count();
            }
            if (requestParameter.MerchantBranchId > 0)
            {
                merchantDashboard.UnHandledRequests = MerchantRequestsDBHelper.GetUnhandledMerchantRequestsByMerchantBranchId(requestParameter.MerchantBranchId).Count();
            }

            // An empty list is set so the response carries a non-null collection.
            merchantDashboard.TerminalsLastTransactions = new List<Common.DbPropertyLayer.Transaction>();
            responseParameter.Dashboard = merchantDashboard;
            // The DecimalFraction set earlier on the response lets the caller format the converted
            // amounts in the charts.
            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;


        }
    }
}
