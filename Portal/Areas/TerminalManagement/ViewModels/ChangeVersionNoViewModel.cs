/*
 * Pairs a terminal with the application versions offered as choices for it.
 */
using Common.DbPropertyLayer;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class ChangeVersionNoViewModel
    {
        public Terminal Terminal { get; set; }
        public List<SelectListItem> ApplicationVersions { get; set; }
    }
}
