/*
 * A single-operation contract from request T to response R. Both must derive from the service base
 * types and have parameterless constructors.
 */
using INVCHost.Messages;

namespace INVCHost.Services
{
    public interface IOperationsBase<T, R>
        where T : ServiceBaseRequest, new()
        where R : ServiceBaseResponse, new()
    {
        R ExecuteOperation(T request);
    }
}
