/*
 * Searches SIM card stock through the database helper and sets the total from the first row. When
 * the request asks for export, it runs the base class's export step once the rows are on the
 * response. GetExportFile turns those rows into CSV, mapping status and bank ids to names through
 * lookups.
 */
using System.Linq;
using System.Text;
using Common.Message.TerminalMessages;
using Common.Message.TerminalMessages.InventorySimCard;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TerminalManagement
{
    public class SearchInventorySimCard : SearchInventorySimCard<SearchInventorySimCardReq, SearchInventorySimCardRes>
    {
    }

    /// <summary>Terminal/SearchInventorySimCard: a page of the SIM cards of the bank and serial number searched, or all of them as a CSV export.</summary>
    public class SearchInventorySimCard<T, R> : TransformOperationBase<T, R>
        where T : SearchInventorySimCardReq, new()
        where R : SearchInventorySimCardRes, new()
    {
        public override string ReportFileName => "InventorySimCardsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.InventorySimCards = InventorySIMCardDBHelper.SearchInventorySimCard(requestParameter);
            var first = responseParameter.InventorySimCards.FirstOrDefault();
            // An empty result gives 0 rather than a null reference.
            responseParameter.TotalCount = first == null ? 0 : first.TotalCount;
            // This must run after InventorySimCards is set, since GetExportFile reads it.
            if (requestParameter.IsForExport)
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // Status names come from the TerminalInventoryStats lookup and bank names from the
            // Bank lookup. Each is built once per export.
            var statuses = new LookupNames(LookupEntities.TerminalInventoryStats);
            var banks = new LookupNames(LookupEntities.Bank);
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Serial Number,Operator,Status,Bank,Purchased Date,Deploy Date");
            foreach (var item in responseParameter.InventorySimCards)
            {
                // Serial, operator and bank name pass through UnicodeSpecialCharacters; the status
                // name does not. The dates are joined with their default ToString, and a null date
                // becomes an empty field in string.Join. So a card never deployed gives a line
                // ending in a comma.
                exportFile.AppendLine(string.Join(",", item.SerialNumber.UnicodeSpecialCharacters(), item.Operator.UnicodeSpecialCharacters(),
                    statuses[item.StatusId], banks[item.BankId].UnicodeSpecialCharacters(), item.PurchasedDate, item.DeployDate));
            }
            return exportFile;
        }
    }
}
