// The Cube's Terminal operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Terminal service (POST {CubeServerUrl}/Terminal/{Action}).</summary>
    public partial class TerminalManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Built once at type initialisation and held static readonly, so every reader of Instance
        /// gets this same object.
        /// </summary>
        private static readonly TerminalManagementHelper instance = new TerminalManagementHelper();

        /// <summary>
        /// The methods below give Post only constants and their request, so the shared instance
        /// serves all callers.
        /// </summary>
        public static TerminalManagementHelper Instance => instance;

        /// <summary>
        /// Each method here is a single Post with Services.Terminal and one TerminalServiceActions
        /// constant, with no try/catch, so exceptions from Post reach the caller. Template
        /// assignment is its own post, separate from SaveTerminalTemplate.
        /// </summary>
        public Common.Message.TerminalMessages.AssignTerminalsToTemplateRes AssignTerminalsToTemplate(Common.Message.TerminalMessages.AssignTerminalsToTemplateReq request)
        {
            return Post<Common.Message.TerminalMessages.AssignTerminalsToTemplateRes>(Services.Terminal, TerminalServiceActions.AssignTerminalsToTemplate, request);
        }

        /// <summary>
        /// Builds a configuration profile through its own action; SaveConfigurationProfile is a
        /// separate post, and SearchConfigHistory is another.
        /// </summary>
        public Common.Message.TerminalMessages.BuildConfigurationProfileRes BuildConfigurationProfile(Common.Message.TerminalMessages.BuildConfigurationProfileReq request)
        {
            return Post<Common.Message.TerminalMessages.BuildConfigurationProfileRes>(Services.Terminal, TerminalServiceActions.BuildConfigurationProfile, request);
        }

        /// <summary>
        /// Deploy goes through the DeployTerminal action with its own message types; no fetch or
        /// save happens as part of this call.
        /// </summary>
        public Common.Message.TerminalMessages.DeployTerminalRes DeployTerminal(Common.Message.TerminalMessages.DeployTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.DeployTerminalRes>(Services.Terminal, TerminalServiceActions.DeployTerminal, request);
        }

        /// <summary>
        /// List read of inventory terminals. FetchInventoryTerminal reads one;
        /// SearchInventoryTerminal and SearchInventoryTerminalHistory are separate searches.
        /// </summary>
        public Common.Message.TerminalMessages.FetchAllInventoryTerminalRes FetchAllInventoryTerminal(Common.Message.TerminalMessages.FetchAllInventoryTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchAllInventoryTerminalRes>(Services.Terminal, TerminalServiceActions.FetchAllInventoryTerminal, request);
        }

        /// <summary>
        /// Terminal types are read as a list through FetchAllTerminalType.
        /// </summary>
        public Common.Message.TerminalMessages.FetchAllTerminalTypeRes FetchAllTerminalType(Common.Message.TerminalMessages.FetchAllTerminalTypeReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchAllTerminalTypeRes>(Services.Terminal, TerminalServiceActions.FetchAllTerminalType, request);
        }

        /// <summary>
        /// The method name is plural but the action constant is the generic FetchAll; FetchTerminal
        /// uses the generic Fetch.
        /// </summary>
        public Common.Message.TerminalMessages.FetchAllTerminalRes FetchAllTerminals(Common.Message.TerminalMessages.FetchAllTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchAllTerminalRes>(Services.Terminal, TerminalServiceActions.FetchAll, request);
        }

        /// <summary>
        /// Inventory paper rolls have fetch, save, search and history-search actions, each its own
        /// post; sim cards have fetch, save and search.
        /// </summary>
        public Common.Message.TerminalMessages.FetchInventoryPaperRollRes FetchInventoryPaperRoll(Common.Message.TerminalMessages.FetchInventoryPaperRollReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchInventoryPaperRollRes>(Services.Terminal, TerminalServiceActions.FetchInventoryPaperRoll, request);
        }

        public Common.Message.TerminalMessages.FetchInventorySimCardRes FetchInventorySimCard(Common.Message.TerminalMessages.FetchInventorySimCardReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchInventorySimCardRes>(Services.Terminal, TerminalServiceActions.FetchInventorySimCard, request);
        }

        public Common.Message.TerminalMessages.FetchInventoryTerminalRes FetchInventoryTerminal(Common.Message.TerminalMessages.FetchInventoryTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchInventoryTerminalRes>(Services.Terminal, TerminalServiceActions.FetchInventoryTerminal, request);
        }

        /// <summary>
        /// Reads one terminal under Fetch; FetchWebTerminalByQRNode sends and reads the same
        /// message types under a different action.
        /// </summary>
        public Common.Message.TerminalMessages.FetchTerminalRes FetchTerminal(Common.Message.TerminalMessages.FetchTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchTerminalRes>(Services.Terminal, TerminalServiceActions.Fetch, request);
        }

        /// <summary>
        /// Terminal files are read and written through FetchTerminalFile and SaveTerminalFile, each
        /// its own action.
        /// </summary>
        public Common.Message.TerminalMessages.FetchTerminalFileRes FetchTerminalFile(Common.Message.TerminalMessages.FetchTerminalFileReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchTerminalFileRes>(Services.Terminal, TerminalServiceActions.FetchTerminalFile, request);
        }

        /// <summary>
        /// Template read; SearchTerminalTemplate searches and SaveTerminalTemplate writes, each a
        /// separate action.
        /// </summary>
        public Common.Message.TerminalMessages.FetchTerminalTemplateRes FetchTerminalTemplate(Common.Message.TerminalMessages.FetchTerminalTemplateReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchTerminalTemplateRes>(Services.Terminal, TerminalServiceActions.FetchTerminalTemplate, request);
        }

        /// <summary>
        /// Shares FetchTerminalReq and FetchTerminalRes with FetchTerminal, so both compile against
        /// the same request object; only the FetchWebTerminalByQRNode action decides which lookup
        /// the Cube makes.
        /// </summary>
        public Common.Message.TerminalMessages.FetchTerminalRes FetchWebTerminalByQRNode(Common.Message.TerminalMessages.FetchTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.FetchTerminalRes>(Services.Terminal, TerminalServiceActions.FetchWebTerminalByQRNode, request);
        }

        /// <summary>
        /// Request and reply are NewTerminalIdReq and NewTerminalIdRes, while the action carries
        /// the longer name NewTerminalIdInventoryItemsInventoryTerminal; the new id comes from the
        /// Cube's reply, not from local code.
        /// </summary>
        public Common.Message.TerminalMessages.NewTerminalIdRes NewTerminalIdInventoryItemsInventoryTerminal(Common.Message.TerminalMessages.NewTerminalIdReq request)
        {
            return Post<Common.Message.TerminalMessages.NewTerminalIdRes>(Services.Terminal, TerminalServiceActions.NewTerminalIdInventoryItemsInventoryTerminal, request);
        }

        /// <summary>
        /// Bulk save for inventory terminals, separate from SaveBulkTerminal, which has its own
        /// action and message types.
        /// </summary>
        public Common.Message.TerminalMessages.SaveBulkInventoryTerminalRes SaveBulkInventoryTerminal(Common.Message.TerminalMessages.SaveBulkInventoryTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveBulkInventoryTerminalRes>(Services.Terminal, TerminalServiceActions.SaveBulkInventoryTerminal, request);
        }

        /// <summary>
        /// The bulk terminal calls (ValidateBulkTerminal, SaveBulkTerminal, StopSaveBulkTerminal,
        /// SearchBulkTerminalMaster, SearchBulkTerminalDetails) are independent posts. Nothing here
        /// keeps state between them or enforces an order, so the caller sequences them.
        /// </summary>
        public Common.Message.TerminalMessages.SaveBulkTerminalRes SaveBulkTerminal(Common.Message.TerminalMessages.SaveBulkTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveBulkTerminalRes>(Services.Terminal, TerminalServiceActions.SaveBulkTerminal, request);
        }

        /// <summary>
        /// Saves a configuration profile; building one is the separate BuildConfigurationProfile
        /// post, which this call does not make.
        /// </summary>
        public Common.Message.TerminalMessages.SaveConfigurationProfileRes SaveConfigurationProfile(Common.Message.TerminalMessages.SaveConfigurationProfileReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveConfigurationProfileRes>(Services.Terminal, TerminalServiceActions.SaveConfigurationProfile, request);
        }

        public Common.Message.TerminalMessages.SaveInventoryPaperRollRes SaveInventoryPaperRoll(Common.Message.TerminalMessages.SaveInventoryPaperRollReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveInventoryPaperRollRes>(Services.Terminal, TerminalServiceActions.SaveInventoryPaperRoll, request);
        }

        public Common.Message.TerminalMessages.SaveInventorySimCardRes SaveInventorySimCard(Common.Message.TerminalMessages.SaveInventorySimCardReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveInventorySimCardRes>(Services.Terminal, TerminalServiceActions.SaveInventorySimCard, request);
        }

        /// <summary>
        /// Single inventory terminal save; bulk inventory saves go through
        /// SaveBulkInventoryTerminal.
        /// </summary>
        public Common.Message.TerminalMessages.SaveInventoryTerminalRes SaveInventoryTerminal(Common.Message.TerminalMessages.SaveInventoryTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveInventoryTerminalRes>(Services.Terminal, TerminalServiceActions.SaveInventoryTerminal, request);
        }

        /// <summary>
        /// Single terminal save under SaveTerminal; DeployTerminal and AssignTerminalsToTemplate
        /// are separate posts that this call does not make.
        /// </summary>
        public Common.Message.TerminalMessages.SaveTerminalRes SaveTerminal(Common.Message.TerminalMessages.SaveTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveTerminalRes>(Services.Terminal, TerminalServiceActions.SaveTerminal, request);
        }

        public Common.Message.TerminalMessages.SaveTerminalFileRes SaveTerminalFile(Common.Message.TerminalMessages.SaveTerminalFileReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveTerminalFileRes>(Services.Terminal, TerminalServiceActions.SaveTerminalFile, request);
        }

        public Common.Message.TerminalMessages.SaveTerminalTemplateRes SaveTerminalTemplate(Common.Message.TerminalMessages.SaveTerminalTemplateReq request)
        {
            return Post<Common.Message.TerminalMessages.SaveTerminalTemplateRes>(Services.Terminal, TerminalServiceActions.SaveTerminalTemplate, request);
        }

        /// <summary>
        /// The details and master searches of a bulk terminal upload are separate actions with
        /// separate reply types, so a caller needing both makes two posts.
        /// </summary>
        public Common.Message.TerminalMessages.SearchBulkTerminalDetailsRes SearchBulkTerminalDetails(Common.Message.TerminalMessages.SearchBulkTerminalDetailsReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchBulkTerminalDetailsRes>(Services.Terminal, TerminalServiceActions.SearchBulkTerminalDetails, request);
        }

        public Common.Message.TerminalMessages.SearchBulkTerminalMasterRes SearchBulkTerminalMaster(Common.Message.TerminalMessages.SearchBulkTerminalMasterReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchBulkTerminalMasterRes>(Services.Terminal, TerminalServiceActions.SearchBulkTerminalMaster, request);
        }

        /// <summary>
        /// Searches configuration history under SearchConfigHistory; building and saving profiles
        /// go through their own actions.
        /// </summary>
        public Common.Message.TerminalMessages.SearchConfigHistoryRes SearchConfigHistory(Common.Message.TerminalMessages.SearchConfigHistoryReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchConfigHistoryRes>(Services.Terminal, TerminalServiceActions.SearchConfigHistory, request);
        }

        public Common.Message.TerminalMessages.SearchInventoryPaperRollRes SearchInventoryPaperRoll(Common.Message.TerminalMessages.SearchInventoryPaperRollReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchInventoryPaperRollRes>(Services.Terminal, TerminalServiceActions.SearchInventoryPaperRoll, request);
        }

        /// <summary>
        /// History searches for paper rolls and inventory terminals are their own actions, apart
        /// from the plain searches for the same items.
        /// </summary>
        public Common.Message.TerminalMessages.SearchInventoryPaperRollHistoryRes SearchInventoryPaperRollHistory(Common.Message.TerminalMessages.SearchInventoryPaperRollHistoryReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchInventoryPaperRollHistoryRes>(Services.Terminal, TerminalServiceActions.SearchInventoryPaperRollHistory, request);
        }

        /// <summary>
        /// The request type sits in the nested InventorySimCard namespace while the reply sits
        /// directly in TerminalMessages, so a caller imports both namespaces or qualifies the names
        /// as here.
        /// </summary>
        public Common.Message.TerminalMessages.SearchInventorySimCardRes SearchInventorySimCard(Common.Message.TerminalMessages.InventorySimCard.SearchInventorySimCardReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchInventorySimCardRes>(Services.Terminal, TerminalServiceActions.SearchInventorySimCard, request);
        }

        public Common.Message.TerminalMessages.SearchInventoryTerminalRes SearchInventoryTerminal(Common.Message.TerminalMessages.SearchInventoryTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchInventoryTerminalRes>(Services.Terminal, TerminalServiceActions.SearchInventoryTerminal, request);
        }

        public Common.Message.TerminalMessages.SearchInventoryTerminalHistoryRes SearchInventoryTerminalHistory(Common.Message.TerminalMessages.SearchInventoryTerminalHistoryReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchInventoryTerminalHistoryRes>(Services.Terminal, TerminalServiceActions.SearchInventoryTerminalHistory, request);
        }

        /// <summary>
        /// Terminal search under SearchTerminal; template and state searches are separate actions.
        /// </summary>
        public Common.Message.TerminalMessages.SearchTerminalRes SearchTerminal(Common.Message.TerminalMessages.SearchTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchTerminalRes>(Services.Terminal, TerminalServiceActions.SearchTerminal, request);
        }

        public Common.Message.TerminalMessages.SearchTerminalTemplateRes SearchTerminalTemplate(Common.Message.TerminalMessages.SearchTerminalTemplateReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchTerminalTemplateRes>(Services.Terminal, TerminalServiceActions.SearchTerminalTemplate, request);
        }

        /// <summary>
        /// This method only posts the SearchUpdateTerminalState action and returns the reply; it
        /// writes nothing itself.
        /// </summary>
        public Common.Message.TerminalMessages.SearchUpdateTerminalStateRes SearchUpdateTerminalState(Common.Message.TerminalMessages.SearchUpdateTerminalStateReq request)
        {
            return Post<Common.Message.TerminalMessages.SearchUpdateTerminalStateRes>(Services.Terminal, TerminalServiceActions.SearchUpdateTerminalState, request);
        }

        /// <summary>
        /// Stopping a bulk save is its own post; nothing here links it to an earlier
        /// SaveBulkTerminal call.
        /// </summary>
        public Common.Message.TerminalMessages.StopSaveBulkTerminalRes StopSaveBulkTerminal(Common.Message.TerminalMessages.StopSaveBulkTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.StopSaveBulkTerminalRes>(Services.Terminal, TerminalServiceActions.StopSaveBulkTerminal, request);
        }

        /// <summary>
        /// Validates an acquirer terminal id under its own action; the result is whatever the Cube
        /// puts in ValidateAcquirerTerminalIdRes.
        /// </summary>
        public Common.Message.TerminalMessages.ValidateAcquirerTerminalIdRes ValidateAcquirerTerminalId(Common.Message.TerminalMessages.ValidateAcquirerTerminalIdReq request)
        {
            return Post<Common.Message.TerminalMessages.ValidateAcquirerTerminalIdRes>(Services.Terminal, TerminalServiceActions.ValidateAcquirerTerminalId, request);
        }

        /// <summary>
        /// Bulk validation is a separate post: it does not run SaveBulkTerminal, and
        /// SaveBulkTerminal does not run it first.
        /// </summary>
        public Common.Message.TerminalMessages.ValidateBulkTerminalRes ValidateBulkTerminal(Common.Message.TerminalMessages.ValidateBulkTerminalReq request)
        {
            return Post<Common.Message.TerminalMessages.ValidateBulkTerminalRes>(Services.Terminal, TerminalServiceActions.ValidateBulkTerminal, request);
        }
    }
}
