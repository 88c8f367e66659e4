/*
 * Pairs a terminal template with a terminal tree for the terminals assigned to it.
 */
using Common.DbPropertyLayer;
using Portal.Areas.AppVersionManagement.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class EditAssignedTerminalsViewModel
    {
        public TerminalsTreeViewModel TerminalsTree { get; set; }
        public TerminalTemplate Template { get; set; }
    }
}
