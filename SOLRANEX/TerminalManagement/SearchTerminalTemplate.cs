/*
 * Fetches one page of terminal templates through the database helper, then sets the total from the
 * first row and marks success.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SearchTerminalTemplate : SearchTerminalTemplate<SearchTerminalTemplateReq, SearchTerminalTemplateRes>
    {
    }

    /// <summary>A page of the templates of the bank and terminal type, each with the count of its terminals.</summary>
    public class SearchTerminalTemplate<T, R> : TransformOperationBase<T, R>
        where T : SearchTerminalTemplateReq, new()
        where R : SearchTerminalTemplateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.TerminalTemplates = TerminalTemplateDBHelper.SearchTerminalTemplate(requestParameter);
            // An empty page gives 0. Otherwise the total is the first template's TotalCount, which
            // the list's Count cannot give for a single page.
            responseParameter.TotalCount = responseParameter.TerminalTemplates.Count > 0 ? responseParameter.TerminalTemplates[0].TotalCount : 0;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
