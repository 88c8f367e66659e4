/*
 * Holds one audit details row for a report, with every value stored as a string, including the
 * maker and checker and the action and operation types.
 */
namespace Portal.Areas.LogManagement.ViewModels
{
    public class AuditDetailsLogReportViewModel
    {
        public string AuditLogId { get; set; }
        public string ActionDate { get; set; }
        public string Maker { get; set; }
        public string Checker { get; set; }
        public string IPAddress { get; set; }
        public string OperationType { get; set; }
        public string ActionType { get; set; }
        public string ActionDetails { get; set; }
        public string DestinationName { get; set; }
        public string Details { get; set; }
    }
}
