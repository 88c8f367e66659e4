/*
 * Form data for changing a terminal's status: node and terminal ids, the chosen status value, and
 * the status options for the dropdown.
 */
using Portal.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalStatusViewModel
    {
        public int NodeId { get; set; }

        public decimal TerminalID { get; set; }

        public int Status { get; set; }

        public List<SelectListItem> TerminalStatuses { get; set; }
    }
}
