/*
 * Looks up one paper-roll inventory record by InventoryId and returns it unchanged.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchInventoryPaperRoll : FetchInventoryPaperRoll<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>
    {
    }

    /// <summary>Terminal/FetchInventoryPaperRoll: the paper-roll stock of the id (none when it is deleted or unknown).</summary>
    public class FetchInventoryPaperRoll<T, R> : TransformOperationBase<T, R>
        where T : FetchInventoryPaperRollReq, new()
        where R : FetchInventoryPaperRollRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Success is set whatever the lookup returns, so a caller has to check InventPaperRoll
            // itself to detect a missing record.
            responseParameter.InventPaperRoll = InventoryItems_PaperRollDBHelper.GetInventoryItems_PaperRoll(requestParameter.InventoryId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
