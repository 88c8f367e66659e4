/*
 * Backs the terminal template form: the template, its terminal type id and name, the bank name,
 * and the option lists for banks and template types.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalTemplateViewModel
    {
        public int TerminalTypeId { get; set; }
        public string TerminalTypeName { get; set; }
        public string BankName { get; set; }
        public TerminalTemplate Template { get; set; }
        public List<SelectListItem> BanksList { get; set; }
        public List<SelectListItem> TemplateTypes { get; set; }
    }
}
