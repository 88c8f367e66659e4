/*
 * Returns a page of bulk refund file headers from the database search, with the total read from
 * the returned rows.
 */
using System.Linq;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class SearchBulkRefundMaster : SearchBulkRefundMaster<SearchBulkRefundMasterReq, SearchBulkRefundMasterRes>
    {
    }

    /// <summary>The bulk refund files of a bank (or of every bank), newest first.</summary>
    public class SearchBulkRefundMaster<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkRefundMasterReq, new()
        where R : SearchBulkRefundMasterRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkRefundMasters = BulkRefundMasterDBHelper.SearchBulkRefundMaster(requestParameter);
            // The first row's TotalCount is used as the overall count; an empty page gives the
            // default value.
            responseParameter.TotalCount = responseParameter.BulkRefundMasters.Select(m => m.TotalCount).FirstOrDefault();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
