/*
 * Extends the shared search base with bulk batch detail rows, an optional status filter, and an
 * approval status with reject reason; Ids is kept as one string rather than a list.
 */
namespace Portal.Areas.ApprovalPipelineManagement.ViewModels
{
	#region Usings

	using Portal.Areas.ViewModels;
    using Common.Message.ApprovalPipelineMessages;
    using System.Collections.Generic;
    using Portal.Models;
    #endregion

    public class BulkBatchDetailsSearchModel : SearchViewModelBase
    {
        #region Public Properties

        public List<BulkBatchDetailsModel> BulkBatchDetailsList { get; set; }
        public string Ids { get; set; }
        public int ApprovalStatus { get; set; }
        public string RejectReason { get; set; }
        public int? Status { get; set; }
        #endregion
    }
}
