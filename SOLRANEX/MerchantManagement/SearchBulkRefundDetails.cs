/*
 * Returns a bulk refund file's header, a page of its rows, and the count of matching rows. The
 * count is computed in memory over every row of the file: a blank SystemReference matches all
 * rows, otherwise its trimmed value must equal the row's, and Status, when given, must equal the
 * row's status.
 */
using System.Linq;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class SearchBulkRefundDetails : SearchBulkRefundDetails<SearchBulkRefundDetailsReq, SearchBulkRefundDetailsRes>
    {
    }

    /// <summary>The rows of a bulk refund file (of a system reference, of a status) with the file itself.</summary>
    public class SearchBulkRefundDetails<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkRefundDetailsReq, new()
        where R : SearchBulkRefundDetailsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkRefundDetails = BulkRefundDetailsDBHelper.SearchBulkRefundDetails(requestParameter);
            responseParameter.BulkRefundMaster = BulkRefundMasterDBHelper.GetBulkRefundMaster(requestParameter.BulkRefundMasterId);
            // This count loads every row of the file to filter it, so its cost grows with the file
            // rather than with the page.
            responseParameter.TotalCount = BulkRefundDetailsDBHelper.GetBulkRefundDetails(null, requestParameter.BulkRefundMasterId)
                .Count(d => (string.IsNullOrWhiteSpace(requestParameter.SystemReference) || d.SystemReference == requestParameter.SystemReference.Trim())
                            && (!requestParameter.Status.HasValue || d.Status == requestParameter.Status));
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
