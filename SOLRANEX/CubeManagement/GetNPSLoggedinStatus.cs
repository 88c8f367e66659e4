/*
 * Reports the NPS communicator's IsLoggedIn flag. The non-generic class only fixes the message
 * types for the generic class that does the work.
 */
using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>Whether the Cube is signed on to the NPS host (NPS/GetNPSLoggedinStatus).</summary>
    public class GetNPSLoggedinStatus : GetNPSLoggedinStatus<GetNPSLoggedinStatusReq, GetNPSLoggedinStatusRes>
    {
    }

    /// <summary>
    /// Generic, so message types derived from these can reuse the same logic.
    /// </summary>
    public class GetNPSLoggedinStatus<T, R> : TransformOperationBase<T, R>
        where T : GetNPSLoggedinStatusReq, new()
        where R : GetNPSLoggedinStatusRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.IsLoggedIn = NPSCommunicator.Instance.IsLoggedIn;
            // Success is set either way, so IsLoggedIn false is still a successful answer.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
