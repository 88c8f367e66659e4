/*
 * Holds filters and results for searching approval pipeline tasks on the shared search base:
 * pipeline, maker, approver, status, merchant, user and bulk batch filters, multi-select action
 * and operation types, a creation date range, their options and the matching rows.
 */
namespace Portal.Areas.ApprovalPipelineManagement.ViewModels
{
	#region Usings

	using System;
	using Portal.Areas.ViewModels;
    using Common.DbPropertyLayer;
    using System.Collections.Generic;
    using Portal.Models;
    using System.Web.Mvc;
    #endregion

    public class SearchApprovalPipelineViewModel : SearchViewModelBase
    {

        #region Public Properties

        public long? PiplineId { get; set; }
        public int? MakerUserId { get; set; }
        public int? approvalUserId { get; set; }
        public ComboBoxModel UsersList { get; set; }
        public ComboBoxModel ApprovalUsersList { get; set; }
        public List<SearchApprovalPipeline> PipelineTasks { get; set; }

        /// <summary>
        /// Waiting pipeline ids and their list are kept as plain strings.
        /// </summary>
        public string ApprovalPipelinesWaitingIds { get; set; }
        public string ApprovalPipelinesWaitingList { get; set; }

        public string ApprovalPipelinesIdsList { get; set; }

        public int? StatusId { get; set; }

        public ComboBoxModel StatusList { get; set; }

        public int? merchantRefID { get; set; }
        public ComboBoxModel Merchants { get; set; }

        public int? userId { get; set; }
        public ComboBoxModel Users { get; set; }

        public MultiSelectListModel ActionTypeListModel { get; set; }
        public MultiSelectListModel OperationTypeListModel { get; set; }
        /// <summary>
        /// Chosen operation and action types are plain string arrays, held apart from the
        /// multi-select list models above.
        /// </summary>
        public string[] OperationTypes { get; set; }
        public string[] ActionTypes { get; set; }
        public long? BulkBatchID { get; set; }

		/// <summary>
		/// Either creation date bound may be left null.
		/// </summary>
		public DateTime? CreationDateFrom { get; set; }
		public DateTime? CreationDateTo { get; set; }
		#endregion
	}
}
