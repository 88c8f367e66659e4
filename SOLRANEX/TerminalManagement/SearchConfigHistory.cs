/*
 * Fetches one page of a configuration profile's change entries through the database helper, then
 * sets the total and marks success.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchConfigHistory : SearchConfigHistory<SearchConfigHistoryReq, SearchConfigHistoryRes>
    {
    }

    /// <summary>A page of a configuration profile's changes, newest first.</summary>
    public class SearchConfigHistory<T, R> : TransformOperationBase<T, R>
        where T : SearchConfigHistoryReq, new()
        where R : SearchConfigHistoryRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.ChangeActions = ConfigHistoryDBHelper.SearchConfigHistory(requestParameter);
            // The total is the first entry's TotalCount, not ChangeActions.Count, which counts
            // only this page. An empty page gives 0.
            responseParameter.TotalCount = responseParameter.ChangeActions.Count > 0 ? responseParameter.ChangeActions[0].TotalCount : 0;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
