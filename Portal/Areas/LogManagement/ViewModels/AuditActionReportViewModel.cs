/*
 * Holds one audit action row for a report, with every value, including the ids and the date,
 * already stored as a string.
 */
namespace Portal.Areas.LogManagement.ViewModels
{
    public class AuditActionReportViewModel
    {
        public string AuditLogId { get; set; }

        public string SessionAuditId { get; set; }

        public string ActionDate { get; set; }

        public string ActionName { get; set; }
        public string ActionDetails { get; set; }
        public string Details { get; set; }
    }
}
