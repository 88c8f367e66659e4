/*
 * Search page data for one bulk dispute's details: the master record and its detail rows, optional
 * filters by master id, merchant ref id, status and approval status, choice lists for both
 * statuses, the page index and the expected execution time as a string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using Common.Message.TransactionMessages;
using System.Web.Mvc;

namespace Portal.Models.TransactionModel
{
    public class BulkDisputeDetailsSearchModel : SearchViewModelBase
    {
        public BulkDisputeMaster BulkDisputeMaster { get; set; }
        public List<BulkDisputeDetailsModel> BulkDisputeDetailsList { get; set; }
        public long? BulkDisputeMasterId { get; set; }
        public int? MerchantRefId { get; set; }
        public int? Status { get; set; }
        public int? ApprovedStatus { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public List<SelectListItem> ApprovalStatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
        public String ExepectedExecutionTime { get; set; }
    }
}
