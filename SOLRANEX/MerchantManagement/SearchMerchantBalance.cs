/*
 * Serves two merchant balance searches. SearchMerchantBalance loads every balance row and pages it
 * in memory, so its total is the full row count. SearchMerchantNegativeBalance lets the database
 * page, reads the total from the first row, and can also write a CSV export of the page it
 * received.
 */
using System.Linq;
using System.Text;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/SearchMerchantBalance: a page of the merchants' balances (of one merchant when MerchantRefId is given): the
    /// Cube's shadow balance and the sum of the merchant's balance movements (AMS).
    /// </summary>
    public class SearchMerchantBalance : SearchMerchantBalance<SearchMerchantBalanceReq, SearchMerchantBalanceRes>
    {
    }

    public class SearchMerchantBalance<T, R> : TransformOperationBase<T, R>
        where T : SearchMerchantBalanceReq, new()
        where R : SearchMerchantBalanceRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The whole list is fetched before paging, so TotalCount is the count before Skip and
            // Take.
            var balances = ShadowBalanceDBHelper.GetMerchantBalance(requestParameter.MerchantRefId);
            responseParameter.TotalCount = balances.Count;
            // A negative start is treated as zero, and a length of zero or less as no limit: start
            // 20 with length 10 returns rows 21 to 30, and length 0 returns every row from 21 on.
            responseParameter.MerchantBalances = balances.Skip(System.Math.Max(requestParameter.DisplayStart, 0))
                .Take(requestParameter.DisplayLength > 0 ? requestParameter.DisplayLength : int.MaxValue).ToList();
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>Merchant/SearchMerchantNegativeBalance: a page of the merchants (of a bank) whose shadow balance is below zero, or their CSV export.</summary>
    public class SearchMerchantNegativeBalance : SearchMerchantNegativeBalance<SearchMerchantNegativeBalanceReq, SearchMerchantNegativeBalanceRes>
    {
    }

    public class SearchMerchantNegativeBalance<T, R> : TransformOperationBase<T, R>
        where T : SearchMerchantNegativeBalanceReq, new()
        where R : SearchMerchantNegativeBalanceRes, new()
    {
        public override string ReportFileName => "MerchantNegativeBalanceReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.MerchantBalances = ShadowBalanceDBHelper.GetMerchantNegativeBalance(requestParameter);
            // The total is read from the first returned row; no rows gives zero.
            responseParameter.TotalCount = responseParameter.MerchantBalances.Count > 0 ? responseParameter.MerchantBalances.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>
        /// Writes four columns per merchant: the id and name pass through UnicodeSpecialCharacters,
        /// and the two balances use their default text.
        /// </summary>
        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Merchant ID,Merchant Name,Shadow Balance,AMS Balance");
            foreach (var b in responseParameter.MerchantBalances)
            {
                exportFile.AppendLine(string.Join(",", b.MerchantId.UnicodeSpecialCharacters(), b.MerchantName.UnicodeSpecialCharacters(), b.shadowBalance, b.amsBalance));
            }
            return exportFile;
        }
    }
}
