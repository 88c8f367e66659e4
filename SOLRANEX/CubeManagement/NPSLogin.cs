/*
 * Exposes the NPS sign-in as an operation. The non-generic class fixes the generic one to the NPS
 * login request and response types.
 */
using Common.Exceptions;
using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>Signs the Cube on to the NPS host again (NPS/NPSLogin).</summary>
    public class NPSLogin : NPSLogin<NPSLoginReq, NPSLoginRes>
    {
    }

    public class NPSLogin<T, R> : TransformOperationBase<T, R>
        where T : NPSLoginReq, new()
        where R : NPSLoginRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Login is given the server's hosts factory. A false result becomes a business error,
            // and only a true one marks the response a success.
            if (!NPSCommunicator.Instance.Login(MWServer.Instance.HostsFactory))
            {
                throw new SOLRANEXBusinessException("The NPS refused the sign-in");
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
