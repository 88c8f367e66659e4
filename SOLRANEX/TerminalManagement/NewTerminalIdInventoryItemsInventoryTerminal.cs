/*
 * Proposes a terminal ID one above the current maximum returned by GetMaxTerminalId.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class NewTerminalIdInventoryItemsInventoryTerminal : NewTerminalIdInventoryItemsInventoryTerminal<NewTerminalIdReq, NewTerminalIdRes>
    {
    }

    /// <summary>The terminal ID the deploy page proposes: the next after the highest one.</summary>
    public class NewTerminalIdInventoryItemsInventoryTerminal<T, R> : TransformOperationBase<T, R>
        where T : NewTerminalIdReq, new()
        where R : NewTerminalIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Nothing is reserved here. Uniqueness is checked only later, when DeployTerminal
            // calls IsExistTerminalByTerminalId.
            responseParameter.Maxvalue = TerminalDBHelper.GetMaxTerminalId() + 1;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
