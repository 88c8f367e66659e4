/*
 * Search page data for bulk dispute masters: result rows, optional id and status filters, status
 * choices and the current page index, added to the shared search base.
 */
using System.Collections.Generic;
using System.Web;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using Common.Message.TransactionMessages;
using System.Web.Mvc;

namespace Portal.Models.TransactionModel
{
    public class BulkDisputeMasterSearchModel : SearchViewModelBase
    {
        public List<BulkDisputeMasterModel> BulkDisputeMasters { get; set; }
        public long? Id { get; set; }
        public int? Status { get; set; }
        public List<SelectListItem> StatusList { get; set; }
        public int? CurrentPageIndex { get; set; }
    }
}
