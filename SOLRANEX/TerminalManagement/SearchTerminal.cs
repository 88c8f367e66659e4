/*
 * Fills the terminals grid from the database helper and sets the total from the first row. When
 * the request asks for export, it runs the base class's export step, and GetExportFile then writes
 * the grid as CSV. Type and status names come from enum casts rather than lookups.
 */
using System.Text;
using Common.Constants;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TerminalManagement
{
    public class SearchTerminal : SearchTerminal<SearchTerminalReq, SearchTerminalRes>
    {
    }

    /// <summary>The terminals page: a page of the terminals the filters select, or all of them as a CSV export.</summary>
    public class SearchTerminal<T, R> : TransformOperationBase<T, R>
        where T : SearchTerminalReq, new()
        where R : SearchTerminalRes, new()
    {
        public override string ReportFileName => "TerminalsReport";

        /// <summary>
        /// This operation overrides IsApplyUnicode to false; the other searches keep the base class
        /// default.
        /// </summary>
        public override bool IsApplyUnicode => false;

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.TerminalsGrid = TerminalDBHelper.SearchTerminalGrid(requestParameter);
            // An empty grid gives 0. Otherwise the total is the first row's TotalCount, not the
            // page length.
            responseParameter.TotalCount = responseParameter.TerminalsGrid.Count > 0 ? responseParameter.TerminalsGrid[0].TotalCount : 0;
            if (requestParameter.IsForExport)
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Node,Terminal ID,Terminal Name,Terminal Type,Acquirer Terminal ID,Status,Updated,Last Update,Deploy Date");
            foreach (var t in responseParameter.TerminalsGrid)
            {
                // A null TerminalTypeId becomes 0 through GetValueOrDefault before the cast. An id
                // with no matching member of TerminalTypes or TerminalStatus prints as its number,
                // for example (TerminalStatus)99 prints 99. IsUpdated prints True or False, and
                // null dates print as empty fields.
                exportFile.AppendLine($"{t.NodeId},{t.TerminalId},{t.Name.UnicodeSpecialCharacters()},{(TerminalTypes)t.TerminalTypeId.GetValueOrDefault()},{t.AcquirerTerminalId.UnicodeSpecialCharacters()},{(TerminalStatus)t.Status},{t.IsUpdated},{t.LastUpdate},{t.DeployDate}");
            }
            return exportFile;
        }
    }
}
