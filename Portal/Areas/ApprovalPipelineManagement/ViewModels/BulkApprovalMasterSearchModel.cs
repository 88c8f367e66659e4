/*
 * Holds search filters, status options and the result list for browsing bulk approval master
 * records, building on the shared search base with an optional id, status id and page index.
 */
namespace Portal.Areas.ApprovalPipelineManagement.ViewModels
{
	#region Usings

	using Portal.Areas.ViewModels;
    using Common.Message.ApprovalPipelineMessages;
    using System.Collections.Generic;
    using Portal.Models;
    #endregion

    public class BulkApprovalMasterSearchModel : SearchViewModelBase
    {
        #region Public Properties

        public List<BulkApprovalMasterModel> BulkApprovalMasters { get; set; }
        public long? Id { get; set; }
        public int? StatusId { get; set; }
        public ComboBoxModel StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
        #endregion
    }
    }
