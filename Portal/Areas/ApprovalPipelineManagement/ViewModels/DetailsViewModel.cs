/*
 * Gathers what a pipeline details view shows: one approval pipeline, its data audit entries, the
 * maker's full name, status choices, an optional child pipeline id, a lock flag and a destination
 * string.
 */
namespace Portal.Areas.ApprovalPipelineManagement.ViewModels
{
    using Common.DbPropertyLayer;
    using System.Collections.Generic;
    using System.Web.Mvc;
    using Common.Message.ApprovalPipelineMessages;

    public class DetailsViewModel
    {
        #region Public Properties

        public ApprovalPipeline Pipeline { get; set; }
        public List<DataAudit> DataAuditList { get; set; }
        public string MakerFullName { get; set; }
        public List<SelectListItem> PipelineStatusList { get; set; }
        public long? PipelineChildId { get; set; }
        public bool IsLockForPipelineApproval { get; set; }
        public string Destination { get; set; }

        #endregion
    } 
}
