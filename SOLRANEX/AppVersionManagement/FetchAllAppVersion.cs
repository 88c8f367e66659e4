using Common.Message.AppVersionMessages;
using Common.DbPropertyLayer;
using Framework.Core;
using SOLRANEX.DBHelper;


namespace SOLRANEX.AppVersionManagement
{
    /// <summary>
    /// Base Class for Fetch All AppVersion Transaction
    /// </summary>
    /// <typeparam name="T">Request type </typeparam>
    /// <typeparam name="R">Response type</typeparam>
    /// <seealso cref="Framework.Core.TransformOperationBase&lt;T, R&gt;" />
    public class FetchAllAppVersion<T, R> : TransformOperationBase<T, R>
        where T : FetchAllAppVersionReq, new()
        where R : FetchAllAppVersionRes, new()
    {
        /// <summary>
        /// Performs the business operations for FetchAllAppVersion below.
        /// </summary>
        /// <param name="requestParameter">Request parameter for the base oepration</param>
        /// <param name="responseParameter">Response parameter for the base oepration</param>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Any BankId of zero or below acts as "no bank filter". For example, 0 or -1 both
            // return every application version in the system.
            if (requestParameter.BankId > 0)
            {
                responseParameter.AppVersions = ApplicationVersionsDBHelper.GetAllApplicationVersionsByBank(requestParameter.BankId);
            }
            else {
                // Unfiltered path: used whenever no positive bank id is supplied.
                responseParameter.AppVersions = ApplicationVersionsDBHelper.GetAllApplicationVersions();
            }
            //Set response status for successful transaction
            responseParameter.Success = Framework.Definitions.SuccessEnum.SUCCESS;
        }
    }
}
