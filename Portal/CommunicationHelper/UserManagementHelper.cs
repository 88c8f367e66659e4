// The Cube's User operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's User service (POST {CubeServerUrl}/User/{Action}).</summary>
    public partial class UserManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Built once by the static initializer and shared by every caller through Instance. This
        /// file and the sign-in part both add operations to this same object.
        /// </summary>
        private static readonly UserManagementHelper instance = new UserManagementHelper();

        /// <summary>
        /// AccountController and AdminController both reach the helper only through this property.
        /// </summary>
        public static UserManagementHelper Instance => instance;

        public Common.Message.UserMessages.ActivateUserRes ActivateUser(Common.Message.UserMessages.ActivateUserReq request)
        {
            return Post<Common.Message.UserMessages.ActivateUserRes>(Services.User, UserServiceActions.Activate, request);
        }

        /// <summary>
        /// DoSaveUser posts the Save action and DoUpdateUser below posts Update, each with its own
        /// message pair. Which one to call for a given user is decided by the caller.
        /// </summary>
        public Common.Message.UserMessages.SaveUserRes DoSaveUser(Common.Message.UserMessages.SaveUserReq request)
        {
            return Post<Common.Message.UserMessages.SaveUserRes>(Services.User, UserServiceActions.Save, request);
        }

        public Common.Message.UserMessages.UpdateUserRes DoUpdateUser(Common.Message.UserMessages.UpdateUserReq request)
        {
            return Post<Common.Message.UserMessages.UpdateUserRes>(Services.User, UserServiceActions.Update, request);
        }

        /// <summary>
        /// AdminController calls this with DisplayLength 1 and reads only TotalCount, so it can
        /// count users, including online users with IsOnline set, without pulling the full list.
        /// </summary>
        public Common.Message.UserMessages.SearchUserRes DoUserSearch(Common.Message.UserMessages.SearchUserReq request)
        {
            return Post<Common.Message.UserMessages.SearchUserRes>(Services.User, UserServiceActions.Search, request);
        }

        /// <summary>
        /// The method name says UserId while the message types say TerminalUserId, and the action
        /// constant keeps the method's spelling.
        /// </summary>
        public Common.Message.UserMessages.GenerateTerminalUserIdRes GenerateUserId(Common.Message.UserMessages.GenerateTerminalUserIdReq request)
        {
            return Post<Common.Message.UserMessages.GenerateTerminalUserIdRes>(Services.User, UserServiceActions.GenerateUserId, request);
        }

        /// <summary>
        /// The method is named Get but posts the plain Fetch action of the User service.
        /// </summary>
        public Common.Message.UserMessages.FetchUserRes GetUser(Common.Message.UserMessages.FetchUserReq request)
        {
            return Post<Common.Message.UserMessages.FetchUserRes>(Services.User, UserServiceActions.Fetch, request);
        }

        public Common.Message.UserMessages.RegisterUserRes RegisterUser(Common.Message.UserMessages.RegisterUserReq request)
        {
            return Post<Common.Message.UserMessages.RegisterUserRes>(Services.User, UserServiceActions.Register, request);
        }

        /// <summary>
        /// The method name is ResetUserPassword, but the action and message types are named
        /// ResetPassword.
        /// </summary>
        public Common.Message.UserMessages.ResetPasswordRes ResetUserPassword(Common.Message.UserMessages.ResetPasswordReq request)
        {
            return Post<Common.Message.UserMessages.ResetPasswordRes>(Services.User, UserServiceActions.ResetPassword, request);
        }

        public Common.Message.UserMessages.SessionKeepAliveRes SessionKeepAlive(Common.Message.UserMessages.SessionKeepAliveReq request)
        {
            return Post<Common.Message.UserMessages.SessionKeepAliveRes>(Services.User, UserServiceActions.SessionKeepAlive, request);
        }
    }
}
