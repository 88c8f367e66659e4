/*
 * Holds search state for the tasks inside one approval batch: the batch id and record, optional
 * transaction, merchant and terminal filters with their combo-box options, and the matching rows.
 */
namespace Portal.Areas.ApprovalPipelineManagement.ViewModels
{
	#region Usings

	using Portal.Areas.ViewModels;
    using Common.DbPropertyLayer;
    using System.Collections.Generic;
    using Portal.Models;
    using System.Web.Mvc;
    #endregion

    public class SearchApprovalBatchDetailViewModel : SearchViewModelBase
    {
        #region Public Properties

        public int BatchId { get; set; }

        public long? TxnId { get; set; }
        public int? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }

        public ComboBoxModel MerchantList { get; set; }
        public ComboBoxModel TerminalNodeList { get; set; }


        public List<SearchApprovalBatchDetail> BatchTasks { get; set; }
        public ApprovalBatch ApprovalBatch { get; set; }
        /// <summary>
        /// Transaction ids are carried as one string, not as a list.
        /// </summary>
        public string TxnIdsList { get; set; }

        public int DecimalFraction { get; set; }


        

        #endregion
    }
}
