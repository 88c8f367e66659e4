/*
 * Lists configuration history rows for one configuration, terminal and template, with shared
 * paging; ids that are not bound stay at zero.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class ConfigurationChangesViewModel: SearchViewModelBase
    {
        public int ConfigId { get; set; }
        public int TerminalId { get; set; }
        public int TemplateId { get; set; }
        public List<SearchConfigHistory> ChangeActions { get; set; }
    }
}
