using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class NewTerminalIdInventoryItemsInventoryTerminal : NewTerminalId<NewTerminalIdReq, NewTerminalIdRes>
    {
    }

    /// <summary>The terminal id a new terminal takes: the one after the highest given so far.</summary>
    public class NewTerminalId<T, R> : TransformOperationBase<T, R>
        where T : NewTerminalIdReq, new()
        where R : NewTerminalIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Maxvalue = TerminalDBHelper.GetMaxTerminalId() + 1;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
