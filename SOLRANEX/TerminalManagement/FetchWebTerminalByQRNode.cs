/*
 * Reuses the request and response types of FetchTerminal but fills only Terminal, found through
 * the QR node link.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchWebTerminalByQRNode : FetchWebTerminalByQRNode<FetchTerminalReq, FetchTerminalRes>
    {
    }

    /// <summary>The web terminal paired with the digital QR terminal of the request's node.</summary>
    public class FetchWebTerminalByQRNode<T, R> : TransformOperationBase<T, R>
        where T : FetchTerminalReq, new()
        where R : FetchTerminalRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // NodeId here is the QR terminal's node, not the web terminal's. Every other
            // FetchTerminalRes field stays unset.
            responseParameter.Terminal = TerminalDBHelper.GetWebTerminalByQRNode(requestParameter.NodeId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
