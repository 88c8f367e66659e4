/*
 * Finds an unused user name for a terminal by trying the terminal's id followed by 01, 02 and so
 * on up to 99, until no profile has that name.
 */
using Common.Exceptions;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// A free user name for a new user of a terminal (User/GenerateUserId): the terminal's id followed by the first
    /// two-digit number no user has yet.
    /// </summary>
    public class GenerateUserId : GenerateUserId<GenerateTerminalUserIdReq, GenerateTerminalUserIdRes>
    {
    }

    public class GenerateUserId<T, R> : TransformOperationBase<T, R>
        where T : GenerateTerminalUserIdReq, new()
        where R : GenerateTerminalUserIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A missing node id and an unknown terminal fail the same way.
            var terminal = requestParameter.TerminalNodeId.HasValue ? TerminalDBHelper.GetTerminal(requestParameter.TerminalNodeId.Value) : null;
            if (terminal == null)
            {
                throw new DataNotFoundException("Terminal doesn't exist at the system");
            }
            for (var number = 1; number < 100; number++)
            {
                // {1:00} pads the number to two digits: terminal 12345 gives 1234501, then 1234502
                // if that name is taken.
                var userName = string.Format("{0:0}{1:00}", terminal.TerminalId, number);
                if (UserProfileDBHelper.GetUserProfileByUserName(userName) == null)
                {
                    responseParameter.GenratedId = userName;
                    responseParameter.Success = SuccessEnum.Success;
                    return;
                }
            }
            // Reached only when all 99 names are in use.
            throw new SOLRANEXBusinessException("The terminal has no free user id left");
        }
    }
}
