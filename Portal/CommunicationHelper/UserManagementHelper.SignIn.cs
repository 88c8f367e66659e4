// The Cube's sign-in operations as Account/Login calls them.
using Common.Message.UserMessages;
using CTMS.Constants;

namespace CommunicationHelper
{
    public partial class UserManagementHelper
    {
        /// <summary>
        /// AccountController.Login posts this first. When the response asks for a one-time code,
        /// ValidateOtp below completes the sign-in instead.
        /// </summary>
        public UserLoginRes UserLogin(UserLoginReq request)
        {
            return Post<UserLoginRes>(Services.User, UserServiceActions.UserLogin, request);
        }

        public ValidateOtpRes ValidateOtp(ValidateOtpReq request)
        {
            return Post<ValidateOtpRes>(Services.User, UserServiceActions.ValidateOtp, request);
        }

        /// <summary>
        /// AccountController.SignOut passes an empty SignOutReq, so the request itself names no
        /// session.
        /// </summary>
        public SignOutRes SignOut(SignOutReq request)
        {
            return Post<SignOutRes>(Services.User, UserServiceActions.SignOut, request);
        }
    }
}
