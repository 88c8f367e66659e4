/*
 * Lists the balance movements of an aggregator's merchants not yet withdrawn, takes count and
 * totals from the first returned row, and sets the digits of the bank's currency before an
 * optional CSV export that converts amounts with them.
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
    /// Transaction/AggAMSTransactionSearch: the balance movements of an aggregator's merchants not withdrawn yet (of one
    /// merchant, a period, amount and net amount ranges in minor units), with their count and totals and the digits of
    /// the bank's currency.
    /// </summary>
    public class AggAMSTransactionSearch : AggAMSTransactionSearch<SearchAggAMSTransactionReq, SearchAggAMSTransactionRes>
    {
    }

    public class AggAMSTransactionSearch<T, R> : TransformOperationBase<T, R>
        where T : SearchAggAMSTransactionReq, new()
        where R : SearchAggAMSTransactionRes, new()
    {
        public override string ReportFileName => "AggregatorAMSTransactionsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.TransactionlList = AggAMSTransactionsDBHelper.AggAMSTransactionSearch(requestParameter);
            var first = responseParameter.TransactionlList.FirstOrDefault();
            // With no rows the three totals keep the response's defaults.
            if (first != null)
            {
                responseParameter.TotalTransactionCount = first.TotalCount;
                responseParameter.TotalTransactionAmount = first.TotalAmount;
                responseParameter.TotalTransactionNetAmount = first.TotalNetAmount;
            }
            // Here the request's bank wins when positive and the profile's is the fallback; with
            // neither, or no profile, bankId is null.
            var bankId = requestParameter.BankId > 0 ? requestParameter.BankId : profile?.BankId;
            // No positive bank means no currency lookup, and GetDecimalFraction gets null.
            var currency = bankId > 0 ? SysConfigurationManager.GetDefaultCurrency(bankId.Value) : null;
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction(currency?.ParamValue);
            // Runs after DecimalFraction is set, because the export's amounts are converted with
            // it.
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var csv = new StringBuilder();
            csv.AppendLine("TxnId,Date,MerchantId,Merchant,Type,Amount,MDR,NetAmount");
            foreach (var row in responseParameter.TransactionlList)
            {
                // A null date joins as an empty field; the merchant name is wrapped in double
                // quotes so a comma in it stays in one column; the last column is WithdrawalAmount
                // under the NetAmount header.
                csv.AppendLine(string.Join(",", row.TxnId, row.TrxnDate?.ToString("yyyy-MM-dd HH:mm:ss"), row.MerchantId,
                    "\"" + row.MerchantName + "\"", row.TransactionType,
                    AmountConverter.ConvertFromPiaster(row.Amount, responseParameter.DecimalFraction),
                    AmountConverter.ConvertFromPiaster(row.MDRCalcValue, responseParameter.DecimalFraction),
                    AmountConverter.ConvertFromPiaster(row.WithdrawalAmount, responseParameter.DecimalFraction)));
            }
            return csv;
        }
    }
}
