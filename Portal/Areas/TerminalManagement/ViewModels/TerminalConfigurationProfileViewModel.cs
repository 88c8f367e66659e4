/*
 * Carries a terminal configuration profile to its view: the tab parameter list, the profile,
 * terminal and template ids, and the scheduled update settings.
 */
using Common.Message.TerminalMessages;
using System.Collections.Generic;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalConfigurationProfileViewModel
    {
        public List<ConfTabModel> TabParameterList { get; set; }

        public int ConfigurationProfileId { get; set; }

        public int TerminalId { get; set; }

        public int TemplateId { get; set; }

        public Models.TerminalScheduleUpdate TerminalScheduledUpdate { get; set; }
    }
}
