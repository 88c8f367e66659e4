/*
 * Returns, for one withdrawal, the per-merchant rows found by WithdrawalHistoryDBHelper with their
 * total count and the decimal digits of the caller's bank currency. It can also export the rows as
 * CSV.
 */
using System.Linq;
using System.Text;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/WithdrawalHistoryDetailsSearch: what one withdrawal of an aggregator took from each merchant (or one).
    /// </summary>
    public class WithdrawalHistoryDetailsSearch : WithdrawalHistoryDetailsSearch<SearchWithdrawalHistoryDetailsReq, SearchWithdrawalHistoryDetailsRes>
    {
    }

    public class WithdrawalHistoryDetailsSearch<T, R> : TransformOperationBase<T, R>
        where T : SearchWithdrawalHistoryDetailsReq, new()
        where R : SearchWithdrawalHistoryDetailsRes, new()
    {
        public override string ReportFileName => "AggregatorWithdrawalDetailsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.TransactionlList = WithdrawalHistoryDBHelper.SearchWithdrawalHistoryDetails(requestParameter);
            responseParameter.TotalCount = responseParameter.TransactionlList.Select(d => d.TotalCount).FirstOrDefault();
            // profile?.BankId > 0 is false when there is no profile or no bank, so
            // GetDecimalFraction is then given null.
            var currency = profile?.BankId > 0 ? SysConfigurationManager.GetDefaultCurrency(profile.BankId.Value) : null;
            // Set before the export, which converts every amount with these digits.
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction(currency?.ParamValue);
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var csv = new StringBuilder("MerchantId,Merchant,Amount,Transactions\r\n");
            // Merchant names are wrapped in double quotes so that a comma inside one stays in its
            // field; amounts are converted from piasters with the bank's digits.
            responseParameter.TransactionlList.ForEach(d => csv.AppendLine(string.Join(",", d.MerchantId, "\"" + d.MerchantName + "\"",
                AmountConverter.ConvertFromPiaster(d.Amount, responseParameter.DecimalFraction), d.TransactionsCount)));
            return csv;
        }
    }
}
