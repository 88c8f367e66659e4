/*
 * Serves an admin-only search page for refund transactions and its paged result grid. Index
 * renders the page from the request-bound model. Search copies the model's filters, page number
 * and sort settings into a fetch request and runs it through SecureExecute with the transaction
 * management helper. It then writes the returned total and rows back into the same model for the
 * _ViewAllRecords partial.
 */
using System;
using System.Web.Mvc;
using CTMS.Constants;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using Portal.Areas.MomoPayTransactions.ViewModels;
using Portal.Base;

namespace Portal.Areas.MomoPayTransactions.Controller
{
	[Authorize(Roles = "Admin")]
	public class MomoPayRefundTransactionsController : BaseController
	{
		public ActionResult Index(MomoPayRefundTransactionsViewModel model)
		{
			return View(model);
		}

		public ActionResult Search(MomoPayRefundTransactionsViewModel model)
        {
            if (model != null)
            {
                // The paging offset is page times length minus length; with a length of 10, page 3
                // starts at row 20 and page 1 at row 0.
                var fetchMomoPayRefundTransactionDetailsReq = new FetchMomoPayRefundTransactionDetailsReq
                {
                    DateTime = model.DateTime,
                    MerchantId = model.MerchantId,
                    MasterTransactionId = model.MasterTransactionId,
                    TransactionId = model.TransactionId,
                    TerminalId = model.TerminalId,
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                    SortCol = model.grid_column,
                    SortDir = model.grid_dir.ToString()
                };

                var resp = SecureExecute(TransactionManagementHelper.Instance.FetchMomoPayRefundTransactionsDetails, fetchMomoPayRefundTransactionDetailsReq);
                // A null reply leaves ItemsCount and the row list as they were bound.
                if (resp != null)
                {
                    model.ItemsCount = resp.TotalCount;
                    model.MomoPayRefundTxnDetails = resp.MomoPayRefundTxnDetails;
                }
            }
            return View("_ViewAllRecords", model);
        }
    }
}
