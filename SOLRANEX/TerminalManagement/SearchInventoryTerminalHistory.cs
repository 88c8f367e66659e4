/*
 * Fetches one page of an inventory terminal's history through the database helper, sets the total
 * from the first entry, and marks success.
 */
using System.Linq;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchInventoryTerminalHistory : SearchInventoryTerminalHistory<SearchInventoryTerminalHistoryReq, SearchInventoryTerminalHistoryRes>
    {
    }

    /// <summary>Terminal/SearchInventoryTerminalHistory: a page of what was done to an inventory terminal, with its status and user.</summary>
    public class SearchInventoryTerminalHistory<T, R> : TransformOperationBase<T, R>
        where T : SearchInventoryTerminalHistoryReq, new()
        where R : SearchInventoryTerminalHistoryRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.InventoryTerminalHistory = InventoryTerminalHistoryDBHelper.SearchInventoryTerminalHistory(requestParameter);
            var first = responseParameter.InventoryTerminalHistory.FirstOrDefault();
            // An empty page gives 0. Otherwise the total is the first entry's TotalCount, since
            // the list's Count is only the page size.
            responseParameter.TotalCount = first == null ? 0 : first.TotalCount;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
