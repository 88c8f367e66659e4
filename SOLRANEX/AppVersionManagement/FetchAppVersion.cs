using System;
using Common.Message.AppVersionMessages;
using Common.DbPropertyLayer;
using Framework.Core;
using SOLRANEX.DBHelper;


namespace SOLRANEX.AppVersionManagement
{
    /// <summary>
    /// Base Class for Fetch App Version Transaction
    /// </summary>
    /// <typeparam name="T">Request type </typeparam>
    /// <typeparam name="R">Response type</typeparam>
    /// <seealso cref="Framework.Core.TransformOperationBase&lt;T, R&gt;" />
    public class FetchAppVersion<T, R> : TransformOperationBase<T, R>
        where T : FetchAppVersionReq, new()
        where R : FetchAppVersionRes, new()
    {
        /// <summary>
        /// Performs the business operations for FetchAppVersion below.
        /// </summary>
        /// <param name="requestParameter">Request parameter for the base oepration</param>
        /// <param name="responseParameter">Response parameter for the base oepration</param>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Calling the methods in Database helper
            responseParameter.AppVersion = ApplicationVersionsDBHelper.GetApplicationVersion(requestParameter.AppVersionId);

            // Starts empty so the response always carries a non-null name, even when the version
            // or its terminal type is not found.
            responseParameter.TerminalTypeName = String.Empty;

            if(responseParameter.AppVersion!=null)
            {
                // The terminal type id is optional, so the lookup runs only when it is set.
                if (responseParameter.AppVersion.TerminalType_Id.HasValue)
                {
                    TerminalType terminalType =
                        TerminalTypeDBHelper.GetTerminalType(responseParameter.AppVersion.TerminalType_Id.Value, null);

                    if (terminalType != null)
                    {
                        responseParameter.TerminalTypeName = terminalType.TypeName;
                    }
                }
            }

            //Set response status for successful transaction
            responseParameter.Success = Framework.Definitions.SuccessEnum.SUCCESS;
        }
    }
}
