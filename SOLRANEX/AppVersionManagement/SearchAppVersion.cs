using System;
using System.Linq;
using Common.Message.AppVersionMessages;
using Common.DbPropertyLayer;
using Framework.Core;
using SOLRANEX.DBHelper;

namespace SOLRANEX.AppVersionManagement
{
    /// <summary>
    /// Base Class for Search App Version Transaction
    /// </summary>
    /// <typeparam name="T">Request type </typeparam>
    /// <typeparam name="R">Response type</typeparam>
    /// <seealso cref="Framework.Core.TransformOperationBase&lt;T, R&gt;" />
    public class SearchAppVersion<T, R> : TransformOperationBase<T, R>
        where T : SearchAppVersionReq, new()
        where R : SearchAppVersionRes, new()
    {
        /// <summary>
        /// Performs the business operations for SearchAppVersion below.
        /// </summary>
        /// <param name="requestParameter">Request parameter for the base oepration</param>
        /// <param name="responseParameter">Response parameter for the base oepration</param>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Stays 0 when the search returns no rows, so an empty page reports a total of zero.
            int totalCount = 0;
            //Calling the method in Database helper
            responseParameter.AppVersions = ApplicationVersionsDBHelper.SearchAppVersions((SearchAppVersionReq) requestParameter);

            // Only the first row's TotalCount is read, so it is taken as the full match count
            // across pages rather than this page's size. AppVersions must not be null here.
            if (responseParameter.AppVersions.Count > 0)
            {
                //Getting the total count from db result to set it in the repsonse  
                totalCount = responseParameter.AppVersions.First().TotalCount;
            }

            //Set the total count of records for pagination purpose
            responseParameter.TotalCount = totalCount;

            //Set response status for successful transaction
            responseParameter.Success = Framework.Definitions.SuccessEnum.SUCCESS;
        }
    }
}
