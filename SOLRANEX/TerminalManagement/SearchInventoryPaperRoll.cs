/*
 * Searches paper-roll stocks through the database helper and sets the total from the first row.
 * When the request is for export, it runs the base class's export step after the rows are on the
 * response. GetExportFile builds the CSV text from those same rows, and ReportFileName names the
 * report.
 */
using System.Linq;
using System.Text;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TerminalManagement
{
    public class SearchInventoryPaperRoll : SearchInventoryPaperRoll<SearchInventoryPaperRollReq, SearchInventoryPaperRollRes>
    {
    }

    /// <summary>Terminal/SearchInventoryPaperRoll: a page of the paper-roll stocks of the bank and location searched, or all of them as a CSV export.</summary>
    public class SearchInventoryPaperRoll<T, R> : TransformOperationBase<T, R>
        where T : SearchInventoryPaperRollReq, new()
        where R : SearchInventoryPaperRollRes, new()
    {
        public override string ReportFileName => "InventoryPaperRollsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.InventoryPaperRolls = InventoryItems_PaperRollDBHelper.SearchInventoryPaperRoll(requestParameter);
            var first = responseParameter.InventoryPaperRolls.FirstOrDefault();
            // An empty result gives 0. Otherwise the first row's TotalCount is the total, since
            // the list is one page and its Count is not.
            responseParameter.TotalCount = first == null ? 0 : first.TotalCount;
            // The export step comes after the rows and total are set because GetExportFile reads
            // them from the response. If the export throws, Success is never set.
            if (requestParameter.IsForExport)
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // The bank-name lookup is built once per export and reused by the indexer for every
            // row.
            var banks = new LookupNames(LookupEntities.Bank);
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Location,Quantity,Bank");
            foreach (var item in responseParameter.InventoryPaperRolls)
                exportFile.AppendLine(string.Join(",", item.Location.UnicodeSpecialCharacters(), item.Qty, banks[item.BankId].UnicodeSpecialCharacters()));
            return exportFile;
        }
    }
}
