/*
 * Returns one page of a template's terminals filtered by the request. It adds the counts of
 * updated and not-updated terminals, each from a separate one-row query whose TotalCount is read,
 * so one call makes three database searches.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchUpdateTerminalState : SearchUpdateTerminalState<SearchUpdateTerminalStateReq, SearchUpdateTerminalStateRes>
    {
    }

    /// <summary>A page of the template's terminals that took (or not yet) their configuration, with both counts.</summary>
    public class SearchUpdateTerminalState<T, R> : TransformOperationBase<T, R>
        where T : SearchUpdateTerminalStateReq, new()
        where R : SearchUpdateTerminalStateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Terminals = TerminalTemplateDBHelper.SearchUpdateTerminalState(requestParameter);
            responseParameter.TotalCount = responseParameter.Terminals.Count > 0 ? responseParameter.Terminals[0].TotalCount : 0;
            // These counts use new requests holding only the template id and IsUpdated. They cover
            // the whole template no matter how the page itself was filtered.
            responseParameter.UpdatedCount = Count(requestParameter.TerminalTemplateId, true);
            responseParameter.NotUpdatedCount = Count(requestParameter.TerminalTemplateId, false);
            responseParameter.Success = SuccessEnum.Success;
        }

        private static int Count(long templateId, bool isUpdated)
        {
            // DisplayLength 1 asks for a single row, which is enough to read TotalCount. No row
            // means no terminal is in that state, which gives 0.
            var first = TerminalTemplateDBHelper.SearchUpdateTerminalState(new SearchUpdateTerminalStateReq { TerminalTemplateId = templateId, IsUpdated = isUpdated, DisplayLength = 1 });
            return first.Count > 0 ? first[0].TotalCount : 0;
        }
    }
}
