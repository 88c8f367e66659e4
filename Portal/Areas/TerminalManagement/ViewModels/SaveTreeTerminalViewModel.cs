/*
 * Wraps the list of deployed terminal nodes to be saved.
 */
using System.Collections.Generic;
using Common.Message.TerminalMessages;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class SaveTreeTerminalViewModel
    {
        public List<TerminalNodesModel> DeployedTerminals { get; set; }
    }
}
