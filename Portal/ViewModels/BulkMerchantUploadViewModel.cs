/*
 * Holds a list of bank options and a BankId, which is 0 until set, on top of SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class BulkMerchantUploadViewModel : SearchViewModelBase
    {
        public List<SelectListItem> BankList { get; set; }
        public long BankId { get; set; }
    }
}
