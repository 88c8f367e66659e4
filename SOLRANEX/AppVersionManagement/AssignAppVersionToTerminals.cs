using System;
using Framework.Core;
using Common.Message.AppVersionMessages;
using Common.Constants;
using SOLRANEX.DBHelper;
using Common.Exceptions;

namespace SOLRANEX.AppVersionManagement
{
    /// <summary>
    /// Base Class for Assign A Application Version To Terminals Transaction
    /// </summary>
    /// <typeparam name="T">Request type </typeparam>
    /// <typeparam name="R">Response type</typeparam>
    /// <seealso cref="Framework.Core.TransformOperationBase&lt;T, R&gt;" />
    public class AssignAppVersionToTerminals<T, R> : TransformOperationBase<T, R>
        where T : AssignAppVersionToTerminalsReq, new()
        where R : AssignAppVersionToTerminalsRes, new()
    {
        //Validate request 
        protected override void ValidateRequest(T requestParameter)
        {
            //Check whether the selected version is exist in the system
            ApplicationVersionsDBHelper.CheckApplicationVersionExists(requestParameter.AppVersionId);

            //Check whether terminals have been selected
            if (requestParameter.Terminals.Count==0)
            {
                // The version existence check above runs first, so a missing version is reported
                // before an empty terminal list. Terminals must not be null, because Count is read
                // directly and a null list would fail before this business exception.
                throw new SOLRANEXSystemException(BusinessExceptionConstants.SeletedTerminalsCount);
            }
            
        }
        /// <summary>
        /// Performs the business operations for AssignAppVersionToTerminals below.
        /// </summary>
        /// <param name="requestParameter">Request parameter for the base oepration</param>
        /// <param name="responseParameter">Response parameter for the base oepration</param>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Call the DB helper methos to perform database actions
            ApplicationVersionsDBHelper.AssignApplicationVersionToTerminals(requestParameter.AppVersionId,requestParameter.IsUpdateNow,requestParameter.UpdateStartDate,requestParameter.UpdateTimeFrom,requestParameter.UpdateTimeTo,requestParameter.Terminals);

            //Only the response status is considered as the success parameter
            responseParameter.Success = Framework.Definitions.SuccessEnum.SUCCESS;
        }
    }
}
