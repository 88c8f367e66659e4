/*
 * Pairs a terminal template with the configuration profile view model shown beside it.
 */
using Common.DbPropertyLayer;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TemplateConfigurationViewModel
    {
        public TerminalConfigurationProfileViewModel TemplateConfigurationProfile { get; set; }

        public TerminalTemplate Template { get; set; }
    }
}
