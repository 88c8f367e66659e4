/*
 * Fetches one page of a paper-roll stock's history entries through the database helper, sets the
 * total from the first entry, and marks success. This search has no export.
 */
using System.Linq;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchInventoryPaperRollHistory : SearchInventoryPaperRollHistory<SearchInventoryPaperRollHistoryReq, SearchInventoryPaperRollHistoryRes>
    {
    }

    /// <summary>Terminal/SearchInventoryPaperRollHistory: a page of the quantities added to and deducted from a paper-roll stock, with who did it and why.</summary>
    public class SearchInventoryPaperRollHistory<T, R> : TransformOperationBase<T, R>
        where T : SearchInventoryPaperRollHistoryReq, new()
        where R : SearchInventoryPaperRollHistoryRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.InventoryPaperRollHistoryList = InventoryItems_PaperRollHistoryDBHelper.SearchInventoryPaperRollHistory(requestParameter);
            var first = responseParameter.InventoryPaperRollHistoryList.FirstOrDefault();
            // With no entries the total is 0. Otherwise it is the first entry's TotalCount,
            // because the list's own Count would be only the page size.
            responseParameter.TotalCount = first == null ? 0 : first.TotalCount;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
