/*
 * Fetches the matching users through UserProfileDBHelper.SearchUsers and, for an export, passes
 * them to the inherited CallGetAndSaveExportFile, which uses GetExportFile to build one CSV line
 * per user under a header line. ReportFileName supplies the export file's name.
 */
using System.Linq;
using System.Text;
using Common.Constants;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.UserManagement
{
    /// <summary>The portal's user search (User/Search), a page of it or, for an export, all of it as CSV.</summary>
    public class SearchUser : SearchUser<SearchUserReq, SearchUserRes>
    {
    }

    public class SearchUser<T, R> : TransformOperationBase<T, R>
        where T : SearchUserReq, new()
        where R : SearchUserRes, new()
    {
        public override string ReportFileName => "UsersReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Users = UserProfileDBHelper.SearchUsers(requestParameter);
            // The total is read from the first row's TotalCount; no rows gives 0.
            responseParameter.TotalCount = responseParameter.Users.Count > 0 ? responseParameter.Users.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("User Name,Full Name,Email,Phone,Role,Bank Id,Merchant Ref Id,Terminal Node Id,Status,Online,Created By");
            foreach (var user in responseParameter.Users)
            {
                // Text columns go through UnicodeSpecialCharacters, while role, ids, status and
                // online are written as they are; the status prints as its UserStatus name, and
                // IsOnline == true turns a null into False.
                file.AppendLine(string.Join(",", user.UserName.UnicodeSpecialCharacters(), user.FullName.UnicodeSpecialCharacters(),
                    user.Email.UnicodeSpecialCharacters(), user.Phone.UnicodeSpecialCharacters(), user.UserTypeDescription,
                    user.BankId, user.MerchantRefId, user.TerminalNodeId, (UserStatus)user.Status, user.IsOnline == true,
                    user.CreatedByUserName.UnicodeSpecialCharacters()));
            }
            return file;
        }
    }
}
