/*
 * Reports a template's update state: a flag, the counts of updated and not-updated terminals (both
 * starting at 0), and the terminal rows, with shared paging.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TemplateUpdateStateViewModel: SearchViewModelBase
    {
        public bool IsUpdated { get; set; }

        public int UpdatedCount { get; set; } = 0;
        public int NotUpdatedCount { get; set; } = 0;
        public int TemplateId { get; set; }
        public List<SearchUpdateTerminalState> TerminalList { get; set; }
    }
}
