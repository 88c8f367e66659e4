/*
 * Loads approval batches for a comma-separated list of IDs, synchronously, and reports how many
 * matched.
 */
using Common.Message;
using CommonMessageTransTypes = Common.Message.ApprovalPipelineMessages;
using DBHelper = SOLRANEX.DBHelper;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using System;
using System.Data;
using System.Linq;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class SearchBulkBatchDetails : SearchBulkBatchDetails<CommonMessageTransTypes.SearchBulkBatchDetailsReq, CommonMessageTransTypes.SearchBulkBatchDetailsRes>
    {
    }

    public class SearchBulkBatchDetails<T, R> : TransformOperationBase<T, R>
        where T : CommonMessageTransTypes.SearchBulkBatchDetailsReq, new()
        where R : CommonMessageTransTypes.SearchBulkBatchDetailsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            int totalCount = 0;
            // The IDs go into a one-column table of longs passed to GetApprovalBatchByIds; a null
            // Ids string yields an empty table.
            DataTable dtIds = new DataTable("MerchantIDList");
            dtIds.Columns.Add("ID", typeof(long));
            // Empty pieces are dropped, so "12,,7" adds rows 12 and 7; each piece goes through
            // Convert.ToInt32, so a non-numeric piece throws FormatException and one beyond the
            // Int32 range throws OverflowException.
            foreach (string id in (requestParameter.Ids ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                dtIds.Rows.Add(Convert.ToInt32(id));
            }
            responseParameter.BulkApprovalDetails = DBHelper.ApprovalBatchDBHelper.GetApprovalBatchByIds(dtIds);

            // The total is the first row's TotalCount, or 0 when no batches come back.
            if (responseParameter.BulkApprovalDetails.Count > 0)
            {
                totalCount = responseParameter.BulkApprovalDetails.First().TotalCount;
            }

            responseParameter.TotalCount = totalCount;

            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
