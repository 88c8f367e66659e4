/*
 * Searches inventory terminals through the database helper and copies the total and the four
 * status counts from the first row. When the request asks for export, it then runs the base
 * class's export step. GetExportFile writes the rows as CSV, resolving the type, status and bank
 * ids through three lookups.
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
    public class SearchInventoryTerminal : SearchInventoryTerminal<SearchInventoryTerminalReq, SearchInventoryTerminalRes>
    {
    }

    /// <summary>
    /// Terminal/SearchInventoryTerminal: a page of the inventory terminals that match the search, their count and the
    /// counts of those active, in maintenance, in stock and terminated or lost; or all of them as a CSV export.
    /// </summary>
    public class SearchInventoryTerminal<T, R> : TransformOperationBase<T, R>
        where T : SearchInventoryTerminalReq, new()
        where R : SearchInventoryTerminalRes, new()
    {
        public override string ReportFileName => "InventoryTerminalsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.InventoryTerminals = InventoryTerminalDBHelper.SearchInventoryTerminal(requestParameter);
            var first = responseParameter.InventoryTerminals.FirstOrDefault();
            // With no rows, none of the five totals is assigned, so they keep whatever a new
            // response holds.
            if (first != null)
            {
                // All five counts are read from the first row only, because the list holds one
                // page.
                responseParameter.TotalCount = first.TotalCount;
                responseParameter.TotalActive = first.TotalActive;
                responseParameter.TotalInMaintainence = first.TotalInMaintainence;
                responseParameter.TotalStock = first.TotalStock;
                responseParameter.TotalTerminatedLost = first.TotalTerminatedLost;
            }
            // Export follows the totals so GetExportFile sees the filled response.
            if (requestParameter.IsForExport)
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var types = new LookupNames(LookupEntities.TerminalType);
            // Status names here come from the InvetoryItemStatus lookup, a different lookup from
            // the one the SIM card export uses.
            var statuses = new LookupNames(LookupEntities.InvetoryItemStatus);
            var banks = new LookupNames(LookupEntities.Bank);
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Serial Number,Terminal Type,Status,Bank,Purchased Date,Deploy Date");
            foreach (var item in responseParameter.InventoryTerminals)
            {
                // Type and status names are written raw, while the serial and bank name are
                // escaped by UnicodeSpecialCharacters. Null dates become empty fields.
                exportFile.AppendLine(string.Join(",", item.SerialNumber.UnicodeSpecialCharacters(), types[item.TerminalTypeId],
                    statuses[item.StatusId], banks[item.BankId].UnicodeSpecialCharacters(), item.PurchasedDate, item.DeployDate));
            }
            return exportFile;
        }
    }
}
