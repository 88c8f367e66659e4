/*
 * Returns inventory terminals. With IsForDeploy set, it returns those the helper gives for the
 * request's merchant; otherwise it returns every one from GetInventoryTerminals.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchAllInventoryTerminal : FetchAllInventoryTerminal<FetchAllInventoryTerminalReq, FetchAllInventoryTerminalRes>
    {
    }

    /// <summary>
    /// Terminal/FetchAllInventoryTerminal: the inventory terminals deployed on the terminals of the merchant (IsForDeploy),
    /// or all of them.
    /// </summary>
    public class FetchAllInventoryTerminal<T, R> : TransformOperationBase<T, R>
        where T : FetchAllInventoryTerminalReq, new()
        where R : FetchAllInventoryTerminalRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // MerchantRefId is cast to int and read only when IsForDeploy is set; otherwise it is
            // ignored.
            responseParameter.InventoryTerminals = requestParameter.IsForDeploy
                ? InventoryTerminalDBHelper.GetTerminalsForDeploy((int)requestParameter.MerchantRefId)
                : InventoryTerminalDBHelper.GetInventoryTerminals();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
