/*
 * Serves the merchant portal's request-to-pay pages: paged search of bulk upload batches and their
 * detail rows, CSV reports for a batch, confirming or stopping a batch's send, and sending one
 * request. Each action builds a request message, runs it through SecureExecute with a
 * MerchantManagementHelper method, and copies the response into the view model. The two search
 * actions restore criteria from TempData["SearchValues"] when present. On AJAX calls they return a
 * partial view, or JSON when exporting; otherwise they return the full view. The search, report,
 * save and posted send actions first call CheckR2PAuth, which throws DataAuthException when the
 * current user's merchant is not enabled for R2P.
 */
using CommunicationHelper;
using CTMS.Constants;
using Common.Exceptions;
using Common.Message;
using Common.Message.MerchantMessages;
using Framework.Definitions;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Portal.Base;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.ViewModels;
using System.Net.Http;
using PWMS.QRParser;
using Common.Constants;
using Common.Message.LookupMessages;
using Common.DbPropertyLayer;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController

    {

        #region Merchant new UI-R2P

        /// <summary>
        /// Lists the current merchant's bulk upload batches, filtered by batch Id and status, one
        /// grid page at a time.
        /// </summary>
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult BulkR2PMasterSearch(BulkR2PMasterSearchModel model)
        {

            CheckR2PAuth();
            // Criteria saved in TempData replace the bound model entirely. Reading TempData also
            // marks the entry for removal after this request, so the saved criteria are used once.
            if (TempData["SearchValues"] != null)
            {

                model = (BulkR2PMasterSearchModel)TempData["SearchValues"];
            }
            // The status drop-down is rebuilt on every request because it is not posted back. Each
            // value is the integer of a MerchantBulkR2PMasterStatus member, and the placeholder
            // has an empty value.
            model.StatusList = new List<SelectListItem>
            {
                new SelectListItem {Text = "Select...", Value = "" },
                new SelectListItem { Text = "Valid", Value = ((int)MerchantBulkR2PMasterStatus.Valid).ToString() },
                new SelectListItem { Text = "Sent", Value = ((int)MerchantBulkR2PMasterStatus.Sent).ToString() },
                new SelectListItem { Text = "Sent with Error", Value = ((int)MerchantBulkR2PMasterStatus.SentWithError).ToString() },
                new SelectListItem { Text = "Invalid", Value = ((int)MerchantBulkR2PMasterStatus.Invalid).ToString() },
                new SelectListItem { Text = "Processing", Value = ((int)MerchantBulkR2PMasterStatus.Processing).ToString() },
                new SelectListItem { Text = "Uploading", Value = ((int)MerchantBulkR2PMasterStatus.Uploading).ToString() },
                 new SelectListItem { Text = "Error", Value = ((int)MerchantBulkR2PMasterStatus.Error).ToString() },
                 new SelectListItem { Text = "Excecution Stoped", Value = ((int)MerchantBulkR2PMasterStatus.StopSend).ToString() },
                 new SelectListItem { Text = "Partial Valid", Value = ((int)MerchantBulkR2PMasterStatus.PartialValid).ToString() }
            };

            if (model != null)
            {
                var request = new SearchBulkR2PMasterReq()
                {
                    Id = model.Id.GetValueOrDefault(),
                    MerchantRefId = CurrentUser.Profile.MerchantRefId.GetValueOrDefault(),
                    Status = model.Status
                };

                request.DisplayLength = PortalConstants.GridDisplayLength;
                // Converts the 1-based grid page into a row offset: with a page length of 10, page
                // 3 gives 10*3 - 10 = 20, and page 1 gives 0.
                request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
                request.SortCol = model.grid_column;
                request.SortDir = model.grid_dir.ToString();

                // Export fetches every row in one call, so page length and offset are replaced
                // after the paging values are set.
                if (model.IsForExport)
                {
                    request.DisplayLength = int.MaxValue;
                    request.DisplayStart = 0;
                }

                int currentPageIndex = 0;

                // An explicit CurrentPageIndex overrides grid_page for the offset and is written
                // back to grid_page, so CurrentPage below reports the page that was fetched.
                // Export ignores it, keeping offset 0.
                if (model.CurrentPageIndex.HasValue && !model.IsForExport)
                {
                    request.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    currentPageIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentPageIndex;
                }
                else
                {
                    currentPageIndex = model.grid_page;
                }

                // When SecureExecute returns null, BulkR2PMasters and ItemsCount keep their bound
                // values.
                var result = SecureExecute<SearchBulkR2PMasterReq, SearchBulkR2PMasterRes>(MerchantManagementHelper.Instance.SearchBulkR2PMaster, request);
                if (result != null)
                {
                    model.BulkR2PMasters = result.BulkR2PMasters;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                }

            }
            // The same action feeds three callers: AJAX export gets JSON, AJAX paging gets only
            // the grid partial, and a normal request gets the whole page.
            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {

                    // The export JSON carries only file name, create and update dates, and status
                    // for each batch.
                    var fms1 = from b in model.BulkR2PMasters
                               select new
                               {
                                   b.FileName,
                                   b.CreateDate,
                                   b.UpdateDate,
                                   b.Status
                               };
                    return Json(fms1, JsonRequestBehavior.AllowGet);
                }
                else
                    return PartialView("_ViewAllRecordsBulkR2P", model);
            }
            else
            {
                return View(model);
            }


        }

        /// <summary>
        /// Lists the rows of one bulk batch, filtered by status and optionally by receiver,
        /// together with the batch header and its expected execution time.
        /// </summary>
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult BulkR2PDetailsSearch(BulkR2PDetailsSearchModel model)
        {
            CheckR2PAuth();
            if (TempData["SearchValues"] != null)
            {
                model = (BulkR2PDetailsSearchModel)TempData["SearchValues"];
            }
            // Values are the integers of MerchantBulkR2PDetailsStatus members, with an empty
            // placeholder first.
            model.StatusList = new List<SelectListItem>
            {
                new SelectListItem {Text = "Select...", Value = "" },
                new SelectListItem {Text = "Sending", Value = ((int)MerchantBulkR2PDetailsStatus.Sending).ToString() },
                new SelectListItem { Text = "Sent", Value = ((int)MerchantBulkR2PDetailsStatus.Sent).ToString() },
                new SelectListItem { Text = "Not Sent", Value = ((int)MerchantBulkR2PDetailsStatus.NotSent).ToString() },
                new SelectListItem { Text = "Error", Value = ((int)MerchantBulkR2PDetailsStatus.Error).ToString()  }
            };
            if (model != null)
            {
                // ValidRecord is always true here, and no sort column is sent, only the direction.
                var request = new SearchBulkR2PDetailsReq()
                {
                    BulkR2PMasterId = model.BulkR2PMasterId.GetValueOrDefault(),
                    MerchantRefId = CurrentUser.Profile.MerchantRefId.GetValueOrDefault(),
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                    SortDir = model.grid_dir.ToString(),
                    Status = model.Status,
                    ValidRecord = true
                };
                // The receiver filter is set only when the user typed something other than
                // whitespace.
                if (!string.IsNullOrWhiteSpace(model.ReceiverId))
                    request.ReceiverId = model.ReceiverId;
                if (model.IsForExport)
                {
                    request.DisplayLength = int.MaxValue;
                    request.DisplayStart = 0;
                }

                int currentPageIndex = 0;

                if (model.CurrentPageIndex.HasValue && !model.IsForExport)
                {
                    request.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    currentPageIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentPageIndex;
                }
                else
                {
                    currentPageIndex = model.grid_page;
                }

                var result = SecureExecute<SearchBulkR2PDetailsReq, SearchBulkR2PDetailsRes>(MerchantManagementHelper.Instance.SearchBulkR2PDetails, request);
                if (result != null)
                {
                    model.BulkR2PDetailsList = result.BulkR2PDetails;
                    model.BulkR2PMaster = result.BulkR2PMaster;
                    model.ItemsCount = result.TotalCount;
                    // currentPageIndex equals grid_page after the branch above, so either could be
                    // used here.
                    model.CurrentPage = currentPageIndex;
                    model.ExepectedExecutionTime = result.ExepectedExecutionTime;
                }
            }
            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {


                    var billingDet = model.BulkR2PDetailsList;



                    // Unlike the batch export, detail export serializes each detail object with
                    // all its properties.
                    return Json(billingDet, JsonRequestBehavior.AllowGet);
                }
                else
                    return PartialView("_ViewAllRecordsBulkR2PDetails", model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Builds a CSV download for one batch; isValidationReport chooses the validation layout or
        /// the execution layout.
        /// </summary>
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult BulkR2PMasterReport(BulkR2PDetailsSearchModel model, bool isValidationReport)
        {
            CheckR2PAuth();
            // All rows are fetched in one call with no status or receiver filter; the validation
            // report filters afterwards.
            var request = new SearchBulkR2PDetailsReq()
            {
                BulkR2PMasterId = model.BulkR2PMasterId.GetValueOrDefault(),
                MerchantRefId = CurrentUser.Profile.MerchantRefId.GetValueOrDefault(),
                DisplayLength = int.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString()
            };
            var result = SecureExecute<SearchBulkR2PDetailsReq, SearchBulkR2PDetailsRes>(MerchantManagementHelper.Instance.SearchBulkR2PDetails, request);
            if (result != null)
            {
                model.BulkR2PDetailsList = result.BulkR2PDetails;
                model.ItemsCount = result.TotalCount;
            }


            // Rows are sorted by upload row number, and IsPaid becomes "Yes" whenever a
            // TransactionId is present.
            var details = model.BulkR2PDetailsList.OrderBy(x => x.RowNum).Select(b => new
            {
                b.RecordStatus,
                b.ReceiverId,
                b.ValidationMessage,
                b.InsertionMessage,
                b.TransactionAmount,
                b.RowNum,
                IsPaid = (b.TransactionId != null ? "Yes" : "No")
            });
            StringBuilder csvSB = new StringBuilder();
            var fileName = string.Empty;
            if (isValidationReport)
            {
                fileName = $"{"Bulk R2P Upload Report Tikect Id"}{model.BulkR2PMasterId}.csv";
                //Only invalid record details needed for validation report.
                details = details.Where(x => x.RecordStatus == 1);
                // The header line is written even when no rows match, so an empty report still has
                // its column names.
                csvSB.AppendLine("Row_Number,Receiver_Id,ValidationMessage");
                if (details.Any())
                {
                    if (details.ToList().Count > 0)
                    {
                        foreach (var row in details)
                        {
                            csvSB.AppendLine($"{ row.RowNum },{ row.ReceiverId },{ row.ValidationMessage}");
                        }
                    }
                }
            }
            else
            {
                fileName = $"{"Bulk R2P Execution Report Tikect Id"}{model.BulkR2PMasterId}.csv";
                // The execution report lists every row, valid or not, with amount, paid flag and
                // insertion message.
                csvSB.AppendLine("Row_Number,Receiver_Id,Amount,IsPaid,ExecutionMessage");


                if (details.Any())
                {
                    if (details.ToList().Count > 0)
                    {
                        foreach (var row in details)
                        {

                            csvSB.AppendLine($"{ row.RowNum },{ row.ReceiverId },{ row.TransactionAmount },{ row.IsPaid},{ row.InsertionMessage}");
                        }
                    }
                }
            }
            // The encoder is built with BOM emission on and invalid-byte checking on, so an
            // unpaired surrogate in the text throws instead of being replaced.
            var encoding = new UTF8Encoding(true, true);
            // GetBytes never writes a preamble, so the BOM is decoded to its single character and
            // prepended to the text; encoding it yields the bytes EF BB BF at the start of the
            // file.
            string utf8WithBomAsString = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

            // Returning a FileResult with a file name makes the browser download the CSV rather
            // than display it.
            var csVs = File(encoding.GetBytes(utf8WithBomAsString + csvSB.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8",fileName);
            return csVs;
        }

        /// <summary>
        /// Confirms a validated bulk batch for sending; the client receives only a success flag.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult BulkR2PSave(long bulkR2PMasterId)
        {
            CheckR2PAuth();
            var request = new SaveBulkR2PReq()
            {
                BulkR2PMasterId = bulkR2PMasterId
            };


            var result = SecureExecute<SaveBulkR2PReq, SaveBulkR2PRes>(MerchantManagementHelper.Instance.SaveBulkR2P, request);
            // A null result and any non-Success value both give success false; no error text is
            // passed on.
            if (result != null && result.Success == SuccessEnum.Success)
            {
                return Json(new { success = true }, JsonRequestBehavior.AllowGet);

            }
            else
            {
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Throws instead of returning a value, so callers need no check of their own; the
        /// exception ends the action before any request is sent.
        /// </summary>
        void CheckR2PAuth()
        {
            if (!CurrentUser.MerchantIsR2P)
                throw new DataAuthException("Unauthorized");
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult BulkR2PSaveStop(long bulkR2PMasterId)
        {
            // Asks the middleware to stop sending a batch, identified by Id alone.
            var request = new StopSaveBulkR2PReq()
            {
                BulkR2PMasterId = bulkR2PMasterId
            };


            var result = SecureExecute<StopSaveBulkR2PReq, StopSaveBulkR2PRes>(MerchantManagementHelper.Instance.StopSaveBulkR2P, request);
            if (result != null && result.Success == SuccessEnum.Success)
            {
                // A Success reply that still carries errors is reported as failed with the first
                // error: Errors ["x"] gives success false and message "x", while Errors null gives
                // success true and an empty message.
                return Json(new { success = result.Errors == null, message = result.Errors != null ? result.Errors.FirstOrDefault() : "" }, JsonRequestBehavior.AllowGet);

            }
            else
            {
                return Json(new { success = false, message = "An error occured." }, JsonRequestBehavior.AllowGet);
            }
        }
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult SendR2P()
        {
            // Shows an empty send form, with terminal and receiver-type drop-downs filled.
            var model = new SendR2PViewModel();

            FillR2PLookups(model);
            return PartialView("_SendR2P", model);
        }

        /// <summary>
        /// Sends a single request to pay and uses post-redirect-get on success.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult SendR2P(SendR2PViewModel model)
        {
            CheckR2PAuth();
            // Lookups are filled before sending so the form can be redisplayed with its drop-downs
            // if the send fails.
            FillR2PLookups(model);
            var request = new SendR2PReq();
            request.MerchantRefId = CurrentUser.Profile.MerchantRefId;
            // Receiver type 0 is a mobile number, where "+" becomes "00" ("+123" gives "00123").
            // Type 1 puts the merchant Id into the same ReceiverMobileNumber field, and any other
            // type leaves it unset.
            if (model.ReceiverType == 0 && !string.IsNullOrWhiteSpace(model.ReceiverNumber))
            {
                request.ReceiverMobileNumber = model.ReceiverNumber.Replace("+", "00");
            }
            else if (model.ReceiverType == 1 && !string.IsNullOrWhiteSpace(model.ReceiverId))
            {
                request.ReceiverMobileNumber = model.ReceiverId;
            }
            request.TxnAmount = AmountConverter.ConvertToPiaster(model.TxnAmount, 2);
            request.TerminalNodeId = model.TerminalNodeId.GetValueOrDefault();
            request.TipsEnabled = model.TipsEnabled;
            request.FixedConvenienceFees = model.FixedConvenienceFees;
            request.PercentageConvenienceFees = model.PercentageConvenienceFees;
            request.BillNumber = model.BillNumber;
            request.TransactionReference = model.TransactionReference;
            // The optional customer mobile number is sent only when it has at least 11 characters;
            // a shorter value is left out of the request.
            if (!string.IsNullOrWhiteSpace(model.MobileNumber) && model.MobileNumber.Length >= 11)
            {
                request.MobileNumber = model.MobileNumber.Replace("+", "00");
            }
            request.LoyaltyNumber = model.LoyaltyNumber;
            request.CustomerLabel = model.CustomerLabel;
            request.PurposeOfTransaction = model.PurposeOfTransaction;
            request.ReceiverType = model.ReceiverType;

            var response = SecureExecute<SendR2PReq, SendR2PRes>(MerchantManagementHelper.Instance.SendR2P, request);
            if (response != null && response.Success == SuccessEnum.Success)
            {
                // The message goes into TempData because ViewBag would not survive the redirect to
                // the GET action.
                TempData["Success"] = "Request has been successfully sent";
                return RedirectToAction("SendR2P");

            }

            // Shows the first returned error, or the generic RequestError when there is no
            // response or no error list.
            ViewBag.Error = response == null || response.Errors == null || response.Errors.Count <= 0
                ? MwServerConstants.RequestError
                : response.Errors[0];

            // On failure the partial view is rendered as a full view with the posted values, so
            // the user can correct and resend.
            return View("_SendR2P", model);
        }

        /// <summary>
        /// Fills the terminal list from the lookup service and the receiver-type list with the two
        /// types SendR2P handles.
        /// </summary>
        private void FillR2PLookups(SendR2PViewModel model)
        {
            // Asks for the ReceipentNumbers lookup of the current merchant on the portal channel,
            // excluding suspended entries.
            var req = new FetchLookupReq { Entity = LookupEntities.ReceipentNumbers, MerchantRefId = CurrentUser.Profile.MerchantRefId, SupportChannel = (int)SupportedChannel.Portal, IsSuspend=false};
            FetchLookupRes res = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, req);
            model.TerminalListModel = new List<SelectListItem>();
            if (res.Lookup != null && res.Lookup.Any())
            {
                model.TerminalListModel.AddRange(
                    res.Lookup.ConvertAll<SelectListItem>(
                        delegate (Lookup x)
                        {
                            return new SelectListItem()
                            {
                                Text = (x.DisplayName),
                                Value = x.Value,
                            };
                        }));
            }
            // The placeholder is added only when there are at least two terminals, so a single
            // terminal is already the selected option.
            if (model.TerminalListModel.Count > 1)
            {
                var selectItem = new SelectListItem()
                {
                    Text = "Select Terminal...",
                    Value = "",
                };
                model.TerminalListModel.Insert(0, selectItem);
            }

            var receivers = new List<SelectListItem>();
            // Values "0" and "1" must match the ReceiverType checks in SendR2P.
            receivers.Insert(0, new SelectListItem { Text = "Mobile", Value = "0" });
            receivers.Insert(1, new SelectListItem { Text = "Merchant Id", Value = "1" });

            model.ReceiverListModel = receivers;
        }

        /// <summary>
        /// Returns the refund upload partial with the bound model as given, for the BankFinancial
        /// role; it does not call CheckR2PAuth.
        /// </summary>
        [AuthorizeRoles("BankFinancial")]
        public ActionResult BulkRefundUpload(BulkRefundUploadViewModel model)
        {
            return PartialView("_RefundFileUpload", model);
        }
        #endregion
    }
}
