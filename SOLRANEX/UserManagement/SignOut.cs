using System;
using Common.Constants;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>Ends the signed-in user's session (User/SignOut): he is no longer online and his session id is dropped.</summary>
    public class SignOut : SignOut<SignOutReq, SignOutRes>
    {
    }

    public class SignOut<T, R> : TransformOperationBase<T, R>
        where T : SignOutReq, new()
        where R : SignOutRes, new()
    {
        /// <summary>
        /// Sign-out stays open while maintenance mode shuts other operations.
        /// </summary>
        protected override bool IgnoreCheckMaintenanceMode
        {
            get { return true; }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A sign-out from an older session (the user signed in again elsewhere) leaves the newer session open.
            if (string.IsNullOrEmpty(requestParameter.SessionId) || requestParameter.SessionId == profile.CurrentSessionId)
            {
                // An empty SessionId counts as a match, so it closes whichever session is current.
                profile.IsOnline = false;
                profile.CurrentSessionId = null;
                profile.LastActivityDate = DateTime.Now;
                UserProfileDBHelper.SaveUserProfile(profile);
            }
            // Success is answered even when an older session leaves the profile unchanged.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
