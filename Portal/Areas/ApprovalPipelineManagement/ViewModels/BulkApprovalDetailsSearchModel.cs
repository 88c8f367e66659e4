/*
 * Holds search and paging state for the detail rows of one bulk approval master, extending the
 * shared search base with the master record, its detail rows, a status filter with options, and a
 * status and reject reason for a decision.
 */
namespace Portal.Areas.ApprovalPipelineManagement.ViewModels
{
	#region Usings

	using Portal.Areas.ViewModels;
    using Common.Message.ApprovalPipelineMessages;
    using Common.DbPropertyLayer;
    using System.Collections.Generic;
    using Portal.Models;
    using System.Web.Mvc;
    #endregion

    public class BulkApprovalDetailsSearchModel : SearchViewModelBase
    {
        #region Public Properties
        public BulkApprovalMaster BulkApprovalMaster { get; set; }
        public List<BulkApprovalDetailsModel> BulkApprovalDetailsList { get; set; }
        public long? Id { get; set; }
        public long? BulkApprovalMasterId { get; set; }
        public int BulkApprovalStatus { get; set; }
        public string RejectReason { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        /// <summary>
        /// Nullable, so a missing page index stays null rather than becoming 0.
        /// </summary>
        public int? CurrentPageIndex { get; set; } 
        #endregion
    }
    }
