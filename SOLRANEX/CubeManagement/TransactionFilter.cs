/*
 * Binds the generic transaction filter to its filter request and response types.
 */
using Common.Message.CubeMessages;

namespace SOLRANEX.CubeManagement
{
    public class TransactionFilter : TransactionFilter<TransactionFilterReq, TransactionFilterRes>
    {
    }
}
