/*
 * Builds a bank's billing report for one calendar month: either the subscription fees, or the
 * transaction fees per merchant and type, with the fee total and row count. Execute fills one of
 * the two lists and the digits of the bank's currency. GetExportFile picks its layout by which
 * list is filled, and serves both the CSV export and, when asked, a file written to the settlement
 * reports folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Common.Message.TransactionMessages.TransactionModels;
using CTMS.Constants;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchBillingReport: the fees of a bank's merchants in the month of ByDate, by the fees of the bank
    /// (the system's when the user is the system's): their approved transactions per type with the fees of their kind
    /// (FeesType 1), or their monthly subscriptions (2); as a CSV export, or (IsSettlementReport) a file in the folder
    /// of the settlement reports.
    /// </summary>
    public class FetchBillingReport : FetchBillingReport<FetchBillingReportReq, FetchBillingReportRes>
    {
    }

    public class FetchBillingReport<T, R> : TransformOperationBase<T, R>
        where T : FetchBillingReportReq, new()
        where R : FetchBillingReportRes, new()
    {
        public override string ReportFileName => "BillingReport";

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.BankId <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Start of ByDate's month with the time dropped: a ByDate on the 17th at 15:30 gives
            // the 1st at midnight, and transactions are asked from there to one month later.
            var from = new DateTime(requestParameter.ByDate.Year, requestParameter.ByDate.Month, 1);
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId)?.ParamValue);
            // Only the subscription value takes this branch; any other FeesType, unknown values
            // included, gives transaction fees.
            if (requestParameter.FeesType == (long)BillingFeeType.Subscription)
            {
                // IsSystem is set when the user's profile has no bank, so the system's fees are
                // used.
                responseParameter.TotalSubscriptionFeesAmountList = BillingReportDBHelper.GetSubscriptionAmount(new GetTransactionTotalAmountReq
                {
                    BankId = requestParameter.BankId,
                    IsSystem = !profile.BankId.HasValue,
                    StartDate = from
                });
                responseParameter.TotalFeeAmount = responseParameter.TotalSubscriptionFeesAmountList.Sum(s => s.FeeAmount);
            }
            else
            {
                // Type names are resolved in English for every row.
                responseParameter.TotalTransactionAmountList = BillingReportDBHelper.GetTransactionTotalAmount(requestParameter.BankId, from, from.AddMonths(1))
                    .Select(t => new TransactionTotalAmountModel
                    {
                        MerchantId = t.MerchantId,
                        MerchantName = t.MerchantName,
                        TransactionType = CacheManager.Instance.WrapTransactionTypeName(t.TxnTypeId, CUBELang.En),
                        TransactionCount = t.TransactionCount,
                        TotalAmount = t.TotalAmount,
                        FeeAmount = t.FeeAmount
                    }).ToList();
                responseParameter.TotalFeeAmount = responseParameter.TotalTransactionAmountList.Sum(t => t.FeeAmount);
            }
            // Only one list is filled, so this is its row count; the other adds 0.
            responseParameter.TotalCount = (responseParameter.TotalTransactionAmountList?.Count ?? 0) + (responseParameter.TotalSubscriptionFeesAmountList?.Count ?? 0);

            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            if (requestParameter.IsSettlementReport)
            {
                // Without a configured folder the report goes to a SOLRANEXSettlements folder
                // under the temp path; CreateDirectory does nothing when the folder exists.
                var folder = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveManualSettlementReports);
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "SOLRANEXSettlements");
                }
                Directory.CreateDirectory(folder);
                // The name is built from bank, fee type and the month as six yyyyMM digits, e.g.
                // bank 12 with type 1 starts 12_Billing_1_; a second run for the same bank, type
                // and month overwrites the earlier file.
                var fileName = string.Format("{0}_Billing_{1}_{2:yyyyMM}.csv", requestParameter.BankId, requestParameter.FeesType, from);
                // UTF8Encoding(true) writes a byte order mark before the text.
                File.WriteAllText(Path.Combine(folder, fileName), GetExportFile(requestParameter, responseParameter).ToString(), new UTF8Encoding(true));
                // Only the file name is returned, not the folder.
                responseParameter.GenerateFilePath = fileName;
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var fraction = responseParameter.DecimalFraction;
            var file = new StringBuilder();
            // A non-null subscription list chooses the subscription layout; Execute sets it only
            // in its subscription branch.
            if (responseParameter.TotalSubscriptionFeesAmountList != null)
            {
                file.AppendLine("Merchant,Subscription month,Fee");
                foreach (var s in responseParameter.TotalSubscriptionFeesAmountList)
                {
                    file.AppendLine(string.Join(",", (s.MerchantName ?? string.Empty).UnicodeSpecialCharacters(),
                        s.SubscriptionDate.HasValue ? s.SubscriptionDate.Value.ToString("yyyy-MM") : string.Empty,
                        AmountConverter.ConvertFromPiaster(s.FeeAmount, fraction)));
                }
            }
            else
            {
                file.AppendLine("Merchant ID,Merchant,Transaction type,Count,Amount,Fee");
                // A null transaction list gives the header and the total line only.
                foreach (var t in responseParameter.TotalTransactionAmountList ?? new List<TransactionTotalAmountModel>())
                {
                    file.AppendLine(string.Join(",", t.MerchantId, (t.MerchantName ?? string.Empty).UnicodeSpecialCharacters(),
                        (t.TransactionType ?? string.Empty).UnicodeSpecialCharacters(), t.TransactionCount,
                        AmountConverter.ConvertFromPiaster(t.TotalAmount, fraction), AmountConverter.ConvertFromPiaster(t.FeeAmount, fraction)));
                }
            }
            // The fee total closes either layout as a two-field line.
            file.AppendLine(string.Join(",", "Total fees", AmountConverter.ConvertFromPiaster(responseParameter.TotalFeeAmount, fraction)));
            return file;
        }
    }
}
