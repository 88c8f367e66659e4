/*
 * Returns the bulk dispute master records matching the request, as found by
 * BulkDisputeMasterDBHelper, with the search's total count.
 */
using System.Linq;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    public class SearchBulkDisputeMaster : SearchBulkDisputeMaster<SearchBulkDisputeMasterReq, SearchBulkDisputeMasterRes>
    {
    }

    /// <summary>The bulk dispute files of a bank (or of every bank), newest first.</summary>
    public class SearchBulkDisputeMaster<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkDisputeMasterReq, new()
        where R : SearchBulkDisputeMasterRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkDisputeMasters = BulkDisputeMasterDBHelper.SearchBulkDisputeMaster(requestParameter);
            // The total is carried on the returned records and read from the first; with none
            // found it is 0.
            responseParameter.TotalCount = responseParameter.BulkDisputeMasters.Select(m => m.TotalCount).FirstOrDefault();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
