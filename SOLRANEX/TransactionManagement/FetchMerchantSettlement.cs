using System;
using System.IO;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchMerchantSettlement: the settlement report of a bank's merchants (or one) for a period, per
    /// merchant and transaction type (SettlementType 1: the approved transactions' amounts and net amounts, 2: the
    /// approved inquiries, 4: the declined transactions), written as a CSV file named after the bank and the settlement id
    /// in the folder of the PathToSaveManualSettlementReports parameter, from which the Portal downloads it.
    /// </summary>
    public class FetchMerchantSettlement : FetchMerchantSettlement<FetchMerchantSettlementReq, FetchMerchantSettlementRes>
    {
    }

    /// <summary>Transaction/FetchMerchantSettlementLibya: the same report, in the digits of the Libyan bank's currency.</summary>
    public class FetchMerchantSettlementLibya : FetchMerchantSettlement<FetchMerchantSettlementReq, FetchMerchantSettlementRes>
    {
    }

    public class FetchMerchantSettlement<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantSettlementReq, new()
        where R : FetchMerchantSettlementRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // A missing SettlementType is read as 0, so it passes only if 0 is one of the three
            // accepted types.
            var type = (SettlementType)requestParameter.SettlementType.GetValueOrDefault();
            if (type != SettlementType.TransactionSettlement && type != SettlementType.SucccessfulInquiry && type != SettlementType.FailedTransaction)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var rows = MerchantSettlementDBHelper.GetMerchantSettlementReport(requestParameter);
            // Amounts are scaled by the digits of the bank's default currency, not by each
            // transaction's own currency.
            var fraction = CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId)?.ParamValue);
            var file = new StringBuilder();
            file.AppendLine("Merchant ID,Merchant,Transaction type,Count,Amount,Net amount");
            foreach (var row in rows)
            {
                // MerchantName may be null; it becomes empty before UnicodeSpecialCharacters runs
                // on it.
                file.AppendLine(string.Join(",", row.MerchantId, (row.MerchantName ?? string.Empty).UnicodeSpecialCharacters(),
                    CacheManager.Instance.WrapTransactionTypeName(row.TxnTypeId, CUBELang.En).UnicodeSpecialCharacters(), row.TransactionCount,
                    AmountConverter.ConvertFromPiaster(row.TotalAmount, fraction), AmountConverter.ConvertFromPiaster(row.NetAmount, fraction)));
            }
            // The totals are summed in minor units and converted once. With no rows, the header
            // and a Total row of zeros are still written.
            file.AppendLine(string.Join(",", "Total", string.Empty, string.Empty, rows.Sum(r => r.TransactionCount),
                AmountConverter.ConvertFromPiaster(rows.Sum(r => r.TotalAmount), fraction), AmountConverter.ConvertFromPiaster(rows.Sum(r => r.NetAmount), fraction)));

            var folder = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveManualSettlementReports);
            if (string.IsNullOrWhiteSpace(folder))
            {
                // When the parameter is blank, the report goes to a SOLRANEXSettlements folder
                // under the process's temp path.
                folder = Path.Combine(Path.GetTempPath(), "SOLRANEXSettlements");
            }
            Directory.CreateDirectory(folder);
            // Path.GetFileName keeps only the last segment of SettlementId, so the file stays
            // inside folder. A blank id gets a GUID in "N" form (32 hex digits), e.g. "7_<32
            // hex>.csv" for bank 7.
            var fileName = string.Format("{0}_{1}.csv", requestParameter.BankId,
                string.IsNullOrWhiteSpace(requestParameter.SettlementId) ? Guid.NewGuid().ToString("N") : Path.GetFileName(requestParameter.SettlementId));
            // UTF8Encoding(true) writes a byte order mark. An earlier report with the same name is
            // overwritten.
            File.WriteAllText(Path.Combine(folder, fileName), file.ToString(), new UTF8Encoding(true));
            // Only the file name is returned. The reader has to resolve it against the same
            // folder.
            responseParameter.GenerateFilePath = fileName;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
