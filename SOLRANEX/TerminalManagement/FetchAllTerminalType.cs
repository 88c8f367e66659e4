/*
 * Lists terminal types through a single TerminalTypeDBHelper call.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchAllTerminalType : FetchAllTerminalType<FetchAllTerminalTypeReq, FetchAllTerminalTypeRes>
    {
    }

    /// <summary>Terminal/FetchAllTerminalType: the terminal types, only those kept in the inventory when InvetoryAllowed.</summary>
    public class FetchAllTerminalType<T, R> : TransformOperationBase<T, R>
        where T : FetchAllTerminalTypeReq, new()
        where R : FetchAllTerminalTypeRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The flag becomes a three-state filter. True asks for inventory-allowed types, while
            // false becomes null, which applies no filter rather than selecting only non-inventory
            // types.
            responseParameter.TerminalTypes = TerminalTypeDBHelper.GetAllTerminalTypes(requestParameter.InvetoryAllowed ? true : (bool?)null);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
