/*
 * Searches the merchants' balance movements and fills one response with the rows, their count and
 * totals, the currency digits, a merchant's available balance and, for a request naming its own
 * merchant, the full list of movements not yet settled. Execute sets these in order and only then,
 * for an export, builds the CSV, which reads the rows and DecimalFraction already on the response.
 * Totals are not computed here but read from the first returned row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// Transaction/AMSTransactionSearch: the merchants' balance movements (a page, or all as a CSV file) with their count
    /// and totals; the balance of the merchant searched; for a merchant's own user, its (and its sub-merchants') movements
    /// not yet settled (which a manual settlement puts in an approval batch).
    /// </summary>
    public class AMSTransactionSearch : AMSTransactionSearch<SearchAMSTransactionReq, SearchAMSTransactionRes>
    {
    }

    /// <summary>
    /// Generic over request and response so operations with derived message types can reuse the
    /// search and the export unchanged.
    /// </summary>
    public class AMSTransactionSearch<T, R> : TransformOperationBase<T, R>
        where T : SearchAMSTransactionReq, new()
        where R : SearchAMSTransactionRes, new()
    {
        /// <summary>SearchAMSTransactionReq.TypeId of the movements neither settled, suspect nor waiting in a batch.</summary>
        private const int NonSettled = 2;

        public override string ReportFileName => "AMSTransactionsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // With no bank on the profile, the BankId sent in the request stays.
            requestParameter.BankId = profile.BankId ?? requestParameter.BankId; // a bank's user sees his bank's only
            // Digits of the bank's default currency; with no positive bank, or no currency
            // configured, GetDecimalFraction is given null.
            responseParameter.DecimalFraction = requestParameter.BankId > 0
                ? CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId)?.ParamValue)
                : CurrencyManagement.GetDecimalFraction((int?)null);
            responseParameter.TransactionlList = AMSTransactionsDBHelper.SearchAMSTransactions(requestParameter);
            // Count and totals come on the rows of the search and only the first is read; an empty
            // result sets all three to 0.
            var first = responseParameter.TransactionlList.FirstOrDefault();
            responseParameter.TotalCount = first == null ? 0 : first.TotalCount;
            responseParameter.TotalAmount = first == null ? 0 : first.TotalAmount;
            responseParameter.TotalNetAmount = first == null ? 0 : first.TotalNetAmount;

            // A selected merchant wins over MerchantRefID; with neither, MerchantBalance keeps its
            // default.
            var merchantRefId = requestParameter.SelectedMerchantRefId ?? requestParameter.MerchantRefID;
            if (merchantRefId.HasValue)
            {
                var balance = AMSTransactionsDBHelper.GetMerchantsAvailableWithdrawalBalance(requestParameter.BankId, merchantRefId).FirstOrDefault();
                // No balance row, or a null Amount, gives 0.
                responseParameter.MerchantBalance = (long)(balance == null ? 0 : balance.Amount.GetValueOrDefault());
            }

            // Only MerchantRefID opens this list; SelectedMerchantRefId alone does not.
            if (requestParameter.MerchantRefID.HasValue)
            {
                // A fresh request copies only the scope fields, so the caller's dates, filters and
                // paging don't narrow it; DisplayLength int.MaxValue puts every non-settled
                // movement on one page.
                var nonSettled = AMSTransactionsDBHelper.SearchAMSTransactions(new SearchAMSTransactionReq
                {
                    BankId = requestParameter.BankId,
                    MerchantRefID = requestParameter.MerchantRefID,
                    ParentId = requestParameter.ParentId,
                    AggregatorId = requestParameter.AggregatorId,
                    TypeId = NonSettled,
                    DisplayLength = int.MaxValue
                });
                responseParameter.TransactionNonSettledList = nonSettled.Select(a => new AMSTransactionNonSettledSearch
                {
                    TxnId = a.TxnId,
                    TrxnDate = a.TrxnDate,
                    MerchantID = a.MerchantID,
                    MerchantName = a.MerchantName,
                    TransactionType = a.TransactionType,
                    TransactionTypeID = a.TransactionTypeID,
                    CRDRType = a.CRDRType,
                    Amount = a.Amount,
                    NetAmount = a.NetAmount
                }).ToList();
            }

            // Must stay after the fields above, since GetExportFile reads TransactionlList and
            // DecimalFraction from the response.
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Transaction,Date,Merchant ID,Merchant,Type,CR_DR,Amount,MDR,Net amount");
            // Converts a minor-unit amount with the currency digits, then prints exactly that many
            // decimals with a dot whatever the thread culture; at 2 digits a converted 123.4 is
            // written 123.40.
            Func<decimal?, string> amount = a => AmountConverter.ConvertFromPiaster(a, responseParameter.DecimalFraction)
                .ToString("F" + responseParameter.DecimalFraction, CultureInfo.InvariantCulture);
            // A null row list yields a file with the header only.
            foreach (var a in responseParameter.TransactionlList ?? new List<Common.DbPropertyLayer.AMSTransactionSearch>())
            {
                // CR_DR follows the sign of Amount: below zero is DR, while zero, positive or null
                // is CR; a missing date leaves an empty field.
                file.AppendLine(string.Join(",", a.TxnId, a.TrxnDate.HasValue ? a.TrxnDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty,
                    a.MerchantID, (a.MerchantName ?? string.Empty).UnicodeSpecialCharacters(), a.TransactionType,
                    a.Amount < 0 ? "DR" : "CR", amount(a.Amount), amount(a.MDRCalcValue), amount(a.NetAmount)));
            }
            return file;
        }
    }
}
