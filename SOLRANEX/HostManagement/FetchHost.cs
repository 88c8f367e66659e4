/*
 * Returns one host, looked up by its reference id or by its host id, and reports success whether
 * or not a host was found.
 */
using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostManagement
{
    /// <summary>Host/Fetch: a host by its HostRefId, else by its HostId.</summary>
    public class FetchHost : FetchHost<FetchHostReq, FetchHostRes>
    {
    }

    public class FetchHost<T, R> : TransformOperationBase<T, R>
        where T : FetchHostReq, new()
        where R : FetchHostRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // HostRefId wins. With HostRefId 5 and HostId 12, only reference 5 is read; with both
            // at 0 or below, Host stays null.
            responseParameter.Host = requestParameter.HostRefId > 0
                ? HostsDBHelper.GetHost(requestParameter.HostRefId)
                : requestParameter.HostId > 0 ? HostsDBHelper.GetHostByHostId(requestParameter.HostId) : null;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
