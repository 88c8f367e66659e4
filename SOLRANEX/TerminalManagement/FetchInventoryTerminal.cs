/*
 * Looks up one inventory terminal by the request's Id and returns it unchanged.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchInventoryTerminal : FetchInventoryTerminal<FetchInventoryTerminalReq, FetchInventoryTerminalRes>
    {
    }

    /// <summary>Terminal/FetchInventoryTerminal: the inventory terminal of the id (none when it is deleted or unknown).</summary>
    public class FetchInventoryTerminal<T, R> : TransformOperationBase<T, R>
        where T : FetchInventoryTerminalReq, new()
        where R : FetchInventoryTerminalRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Id is cast to int for the helper. Success is set whatever the lookup returns, so a
            // missing record shows only in InventoryTerminal.
            responseParameter.InventoryTerminal = InventoryTerminalDBHelper.GetInventoryTerminal((int)requestParameter.Id);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
