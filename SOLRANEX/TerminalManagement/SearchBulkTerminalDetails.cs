/*
 * Returns one page of a bulk terminal file's rows together with the file's master record and the
 * total row count. The total comes from the TotalCount on the first returned row.
 */
using System.Linq;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchBulkTerminalDetails : SearchBulkTerminalDetails<SearchBulkTerminalDetailsReq, SearchBulkTerminalDetailsRes>
    {
    }

    /// <summary>The rows of a bulk terminal file (ValidRecord: those that passed validation) with the file itself.</summary>
    public class SearchBulkTerminalDetails<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkTerminalDetailsReq, new()
        where R : SearchBulkTerminalDetailsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkTerminalDetails = BulkTerminalDetailsDBHelper.SearchBulkTerminalDetails(requestParameter);
            responseParameter.BulkTerminalMaster = BulkTerminalMasterDBHelper.GetBulkTerminalMaster(requestParameter.BulkTerminalMasterId);
            // An empty page gives the default value instead of a count.
            responseParameter.TotalCount = responseParameter.BulkTerminalDetails.Select(d => d.TotalCount).FirstOrDefault();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
