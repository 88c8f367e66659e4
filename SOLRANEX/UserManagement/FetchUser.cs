/*
 * Loads one user's profile, failing with DataNotFoundException when there is none, and lists the
 * pipeline operations from his approval module access records.
 */
using System.Linq;
using Common.Exceptions;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>A user's profile (deleted ones too) with the pipeline operations he has access to (User/Fetch).</summary>
    public class FetchUser : FetchUser<FetchUserReq, FetchUserRes>
    {
    }

    public class FetchUser<T, R> : TransformOperationBase<T, R>
        where T : FetchUserReq, new()
        where R : FetchUserRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.User = UserProfileDBHelper.GetUserProfile(requestParameter.UserId, true);
            if (responseParameter.User == null)
            {
                throw new DataNotFoundException("User not found");
            }
            // Only each access record's PipelineOperation is returned, one per record, so an
            // operation repeated across records appears more than once.
            responseParameter.ApprovalModuleAccessList = ApprovalModuleAccessDBHelper.GetApprovalModuleAccessByUserId(requestParameter.UserId)
                .Select(a => a.PipelineOperation).ToList();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
