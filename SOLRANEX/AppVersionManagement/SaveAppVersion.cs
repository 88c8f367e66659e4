using System;
using Common.Message.AppVersionMessages;
using Framework.Core;
using SOLRANEX.DBHelper;


namespace SOLRANEX.AppVersionManagement
{
    /// <summary>
    /// Base Class for Save App Version Transaction
    /// </summary>
    /// <typeparam name="T">Request type </typeparam>
    /// <typeparam name="R">Response type</typeparam>
    /// <seealso cref="Framework.Core.TransformOperationBase&lt;T, R&gt;" />
    public class SaveAppVersion<T, R> : TransformOperationBase<T, R>
        where T : SaveAppVersionReq, new()
        where R : SaveAppVersionRes, new()
    {
        /// <summary>
        /// Performs the business operations for SaveAppVersion below.
        /// </summary>
        /// <param name="requestParameter">Request parameter for the base oepration</param>
        /// <param name="responseParameter">Response parameter for the base oepration</param>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Calling save method in database helper
            long appVersionId = ApplicationVersionsDBHelper.SaveApplicationVersions(requestParameter.AppVersion);

            //Set app version to response
            responseParameter.AppVesionId = appVersionId;
            
            //Set response status for successful transaction
            responseParameter.Success = Framework.Definitions.SuccessEnum.SUCCESS;
        }
    }
}
