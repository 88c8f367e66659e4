/*
 * Backs the terminal template search: an optional bank filter, a type id filter that is 0 when not
 * bound, their option lists and the result rows, with shared paging.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalTemplatesViewModel : SearchViewModelBase
    {
        public long? BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public List<SearchTerminalTemplate> TerminalTemplates { get; set; }
        public int TerminalTypeId { get; set; }
        public List<SelectListItem> TemplateTypes { get; set; }
    }
}
