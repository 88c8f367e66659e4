using Common.Constants;
using Common.Exceptions;
using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostManagement
{
    /// <summary>Host/Save: adds a host (no HostRefId) or updates the host of its HostRefId.</summary>
    public class SaveHost : SaveHost<SaveHostReq, SaveHostRes>
    {
    }

    public class SaveHost<T, R> : TransformOperationBase<T, R>
        where T : SaveHostReq, new()
        where R : SaveHostRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.Host == null)
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            HostsDBHelper.SaveHost(requestParameter.Host);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
