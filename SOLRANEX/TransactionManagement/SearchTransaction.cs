using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/Search: the Portal's transactions search, a page of it or (IsForExport) all of it as a CSV file, with
    /// the count and amount of all the transactions found and the digits of the bank's currency (a bank's user searches
    /// his bank's transactions only).
    /// </summary>
    public class SearchTransaction : SearchTransaction<SearchTransactionReq, SearchTransactionRes>
    {
    }

    /// <summary>Transaction/SearchGrid: the page of the transactions search the Portal's grid shows.</summary>
    public class SearchGridTransaction : SearchTransaction<SearchTransactionReq, SearchTransactionRes>
    {
    }

    /// <summary>
    /// Shared by SearchTransaction and SearchGridTransaction, which run the same search and export.
    /// </summary>
    public class SearchTransaction<T, R> : TransformOperationBase<T, R>
        where T : SearchTransactionReq, new()
        where R : SearchTransactionRes, new()
    {
        public override string ReportFileName => "TransactionsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A user without a bank searches the BankId he sent.
            requestParameter.BankId = profile.BankId ?? requestParameter.BankId; // a bank's user sees his bank's only
            // With no bank (BankId zero or less), the digits are GetDecimalFraction's for no
            // currency.
            responseParameter.DecimalFraction = requestParameter.BankId > 0
                ? CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId)?.ParamValue)
                : CurrencyManagement.GetDecimalFraction((int?)null);
            responseParameter.TransactionlList = TransactionDBHelper.SearchTransactions(requestParameter);
            // Every row carries the count and amount of the whole search, so the first row gives
            // both; both are 0 when nothing is found.
            var first = responseParameter.TransactionlList.FirstOrDefault();
            responseParameter.TotalCount = first == null ? 0 : first.TotalCount;
            responseParameter.TotalAmount = first == null ? 0 : first.TotalAmount;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Id,Date,Merchant ID,Merchant,Terminal ID,Card,Type,Amount,Currency,Response code,Auth code,RRN,STAN");
            // A null list still gives a file with just the header.
            foreach (var t in responseParameter.TransactionlList ?? new List<SearchTransactionGrid>())
            {
                // A missing date is written as an empty cell. Amount is converted with the
                // DecimalFraction found above, so the file uses the same digits as the grid. Only
                // the merchant name goes through UnicodeSpecialCharacters.
                file.AppendLine(string.Join(",", t.Id, t.Date.HasValue ? t.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty,
                    t.MerchantId, (t.MerchantName ?? string.Empty).UnicodeSpecialCharacters(), t.TerminalId, t.CardNo,
                    t.TransactionType, AmountConverter.ConvertFromPiaster(t.Amount, responseParameter.DecimalFraction), t.Currency,
                    t.ResponseCode, t.AuthCode, t.RRN, t.STAN));
            }
            return file;
        }
    }
}
