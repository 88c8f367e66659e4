/*
 * Holds the schedule for a terminal configuration update: update now, or a start date with a
 * From-To time window; each Display name becomes the form label.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Portal.Areas.TerminalManagement.Models
{
    public class TerminalScheduleUpdate
    {
        [Display(Name = "Update Now")]
        public bool IsUpdateNow { get; set; }

        [Display(Name = "Update Start Date")]
        public DateTime UpdateStartDate { get; set; }

        [Display(Name = "Update Time From")]
        public DateTime TimeFrom { get; set; }

        [Display(Name = "Update Time To")]
        public DateTime TimeTo { get; set; }
    }
}
