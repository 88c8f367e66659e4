/*
 * Holds filters and results for searching approval batches on the shared search base: an optional
 * date range, batch, transaction, maker, approver and status filters, their combo-box options, and
 * the matching batch rows.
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

    public class SearchApprovalBatchViewModel : SearchViewModelBase
    {
        #region Public Properties

        /// <summary>
        /// Both dates are nullable, so either end of the range may be left unset.
        /// </summary>
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }

        public long? BatchId { get; set; }
        public string BatchNo { get; set; }
        public int? TransactionId { get; set; }
        public int? MakerUserId { get; set; }
        public int? approvalUserId { get; set; }


        public ComboBoxModel UsersList { get; set; }
        public ComboBoxModel ApprovalUsersList { get; set; }


        public List<SearchApprovalBatch> PipelineTasks { get; set; }

        /// <summary>
        /// Waiting batch ids and the batch id list are each packed into a single string.
        /// </summary>
        public string ApprovalBatchWaitingIds { get; set; }

        public string ApprovalBatchIdsList { get; set; }

        public int? StatusId { get; set; }

        public ComboBoxModel StatusList { get; set; }

        public int DecimalFraction { get; set; }

        #endregion
    }
}
