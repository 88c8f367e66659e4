/*
 * Returns one bulk request-to-pay file's header, a page of its rows, and their total. The header
 * is returned only when it exists and belongs to the requesting merchant, or when no merchant is
 * given. The total is counted in memory over all of the file's rows and is zero whenever the
 * header was withheld.
 */
using System.Linq;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class SearchBulkR2PDetails : SearchBulkR2PDetails<SearchBulkR2PDetailsReq, SearchBulkR2PDetailsRes>
    {
    }

    /// <summary>The rows of a merchant's bulk request-to-pay file (ValidRecord: those that passed validation) with the file itself.</summary>
    public class SearchBulkR2PDetails<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkR2PDetailsReq, new()
        where R : SearchBulkR2PDetailsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var master = BulkR2PMasterDBHelper.GetBulkR2PMaster(requestParameter.BulkR2PMasterId);
            // A MerchantRefId of zero or less turns off the ownership check; otherwise another
            // merchant's file gives a null header.
            responseParameter.BulkR2PMaster = master != null && (requestParameter.MerchantRefId <= 0 || master.MerchantRefId == requestParameter.MerchantRefId) ? master : null;
            responseParameter.BulkR2PDetails = BulkR2PDetailsDBHelper.SearchBulkR2PDetails(requestParameter);
            // With ValidRecord set, rows of RecordStatus 1 are left out; a blank ReceiverId
            // matches every row, otherwise it is compared trimmed; Status, when given, must equal
            // RecordStatus.
            responseParameter.TotalCount = BulkR2PDetailsDBHelper.GetBulkR2PDetails(requestParameter.BulkR2PMasterId)
                .Count(d => responseParameter.BulkR2PMaster != null && (!requestParameter.ValidRecord || d.RecordStatus != 1)
                            && (string.IsNullOrWhiteSpace(requestParameter.ReceiverId) || d.ReceiverId == requestParameter.ReceiverId.Trim())
                            && (!requestParameter.Status.HasValue || d.RecordStatus == requestParameter.Status));
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
