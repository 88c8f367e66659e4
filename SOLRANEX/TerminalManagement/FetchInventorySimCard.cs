/*
 * Looks up one SIM card inventory record by InventoryId and returns it unchanged.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchInventorySimCard : FetchInventorySimCard<FetchInventorySimCardReq, FetchInventorySimCardRes>
    {
    }

    /// <summary>Terminal/FetchInventorySimCard: the SIM card of the id (none when it is deleted or unknown).</summary>
    public class FetchInventorySimCard<T, R> : TransformOperationBase<T, R>
        where T : FetchInventorySimCardReq, new()
        where R : FetchInventorySimCardRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Success is set whatever the lookup returns, so a caller has to check InventSimCard
            // itself to detect a missing record.
            responseParameter.InventSimCard = InventorySIMCardDBHelper.GetInventorySIMCard(requestParameter.InventoryId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
