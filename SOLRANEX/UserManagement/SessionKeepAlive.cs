/*
 * Marks the operation's loaded profile online, with the current time as its last activity, and
 * saves it. It relies on the inherited profile being loaded for the caller, and it compares no
 * session id, so every call refreshes the user.
 */
using System;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>Keeps the signed-in user's session alive (User/SessionKeepAlive): he is online, active now.</summary>
    public class SessionKeepAlive : SessionKeepAlive<SessionKeepAliveReq, SessionKeepAliveRes>
    {
    }

    public class SessionKeepAlive<T, R> : TransformOperationBase<T, R>
        where T : SessionKeepAliveReq, new()
        where R : SessionKeepAliveRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            profile.IsOnline = true;
            profile.LastActivityDate = DateTime.Now;
            UserProfileDBHelper.SaveUserProfile(profile);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
