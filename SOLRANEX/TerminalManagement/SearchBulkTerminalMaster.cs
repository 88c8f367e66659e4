/*
 * Fills the response with the bulk terminal file rows the database helper finds for the request,
 * then takes the total from the first row and marks success. Nothing is exported or changed.
 */
using System.Linq;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchBulkTerminalMaster : SearchBulkTerminalMaster<SearchBulkTerminalMasterReq, SearchBulkTerminalMasterRes>
    {
    }

    /// <summary>The bulk terminal files of a bank (or of every bank), newest first.</summary>
    public class SearchBulkTerminalMaster<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkTerminalMasterReq, new()
        where R : SearchBulkTerminalMasterRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkTerminalMasters = BulkTerminalMasterDBHelper.SearchBulkTerminalMaster(requestParameter);
            // Only the first row's TotalCount is read, because the list holds one page. With no
            // rows, FirstOrDefault yields the default value of TotalCount's type.
            responseParameter.TotalCount = responseParameter.BulkTerminalMasters.Select(m => m.TotalCount).FirstOrDefault();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
