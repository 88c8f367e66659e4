/*
 * Asks the host database helper for the next free host id and returns it with success.
 */
using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostManagement
{
    /// <summary>Host/GetAvailableHostId: the host id a new host gets (one above the highest).</summary>
    public class GetAvailableHostId : GetAvailableHostId<GetNewHostIdReq, GetNewHostIdRes>
    {
    }

    public class GetAvailableHostId<T, R> : TransformOperationBase<T, R>
        where T : GetNewHostIdReq, new()
        where R : GetNewHostIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // This operation only reads the id; it saves no host.
            responseParameter.HostId = HostsDBHelper.GetAvailableHostId();
            // Reached only when the helper returns; an exception from it leaves Success unset.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
