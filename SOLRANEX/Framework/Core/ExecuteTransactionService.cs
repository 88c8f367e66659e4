/*
 * Binds the generic ExecuteTransaction to the Cube's request and response messages.
 */
using Common.Message.CubeMessages;

namespace Framework.Core
{
    public class ExecuteTransaction : ExecuteTransaction<ExecuteTransactionReq, ExecuteTransactionRes>
    {
    }
}
