/*
 * Returns a page of withdrawals as a JSON string in TransactionlList, with their total count and
 * the decimal digits of the caller's bank currency. It can also export them as CSV.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/WithdrawalHistorySearch: a page of an aggregator's withdrawals in a period, newest first, as the JSON
    /// list the portal's grid reads (TransactionlList), with their count and the digits of the bank's currency.
    /// </summary>
    public class WithdrawalHistorySearch : WithdrawalHistorySearch<SearchWithdrawalHistoryReq, SearchWithdrawalHistoryRes>
    {
    }

    public class WithdrawalHistorySearch<T, R> : TransformOperationBase<T, R>
        where T : SearchWithdrawalHistoryReq, new()
        where R : SearchWithdrawalHistoryRes, new()
    {
        public override string ReportFileName => "AggregatorWithdrawalHistoryReport";

        /// <summary>
        /// Keeps the records between Execute and GetExportFile, since the response holds them only
        /// as serialized JSON. GetExportFile works only after Execute has set this field on the
        /// same instance.
        /// </summary>
        private List<Common.DbPropertyLayer.WithdrawalHistorySearch> withdrawals;

        protected override void Execute(T requestParameter, R responseParameter)
        {
            withdrawals = WithdrawalHistoryDBHelper.SearchWithdrawalHistory(requestParameter);
            responseParameter.TransactionlList = JsonConvert.SerializeObject(withdrawals);
            // The total comes from the first record; it is 0 when there are none.
            responseParameter.TotalCount = withdrawals.Select(w => w.TotalCount).FirstOrDefault();
            // With no profile or no bank, currency stays null and GetDecimalFraction receives
            // null.
            var currency = profile?.BankId > 0 ? SysConfigurationManager.GetDefaultCurrency(profile.BankId.Value) : null;
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction(currency?.ParamValue);
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // Each line has the date in yyyy-MM-dd HH:mm:ss form and the amount converted from
            // piasters with DecimalFraction, which Execute sets before calling the export.
            var csv = new StringBuilder("Id,Date,Amount,Merchants,User\r\n");
            withdrawals.ForEach(w => csv.AppendLine(string.Join(",", w.Id, w.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"),
                AmountConverter.ConvertFromPiaster(w.Amount, responseParameter.DecimalFraction), w.MerchantsCount, w.UserName)));
            return csv;
        }
    }
}
