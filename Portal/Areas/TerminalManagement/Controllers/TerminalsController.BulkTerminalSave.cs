/*
 * Serves the bulk terminal upload screens. It pages through the detail rows of one upload batch
 * for a grid or export, builds two CSV reports for a batch, and starts or stops saving a batch.
 * Each action puts the batch id, and the bank id where the request has one, into a request
 * message. It sends that message through SecureExecute to TerminalManagementHelper and turns the
 * response into a view, JSON or a file. When setting the bank id, the current user's profile bank
 * id wins over the posted one, so a bank-bound user cannot query another bank by changing the
 * form. The save and stop actions both read Success == 0 as a successful call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Common.Message.UserMessages;
using CommunicationHelper;
using CTMS.Constants;
using Newtonsoft.Json;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Areas.ViewModels;
using Portal.Base;

namespace Portal.Areas.TerminalManagement.Controllers
{
    public partial class TerminalsController : BaseController
    {
        /// <summary>
        /// Returns the full view on a normal request. On an AJAX request it returns either the JSON
        /// rows for export or the partial grid for paging, based on IsForExport.
        /// </summary>
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalDetailsSearch(BulkTerminalDetailsSearchModel model)
        {
            // Search values left in TempData replace the model-bound values entirely. Reading
            // TempData also marks the entry for removal, so this override applies to one request.
            if (TempData["SearchValues"] != null)
            {
                model = (BulkTerminalDetailsSearchModel)TempData["SearchValues"];
            }
            // Each option value is the enum's hash code, which for an int-backed enum is its
            // numeric value. The bound Status is sent back in that form.
            model.StatusList = new List<SelectListItem>()
                {
                    new SelectListItem(){Text = "Select...", Value = ""},
                    new SelectListItem(){Text = TerminalStatus.Saved.ToString(), Value = TerminalStatus.Saved.GetHashCode().ToString()},
                    new SelectListItem(){Text = TerminalStatus.Saving.ToString(), Value = TerminalStatus.Saving.GetHashCode().ToString()},
                    new SelectListItem(){Text = "Not Saved", Value = TerminalStatus.NotSaved.GetHashCode().ToString()}
                };

            if (model != null)
            {
                // DisplayStart turns a 1-based page into a row offset. For example, with a display
                // length of 10, page 3 gives 30 - 10 = 20, and page 1 gives 0.
                var message = new SearchBulkTerminalDetailsReq
                {
                    BulkTerminalMasterId = model.BulkTerminalMasterId.GetValueOrDefault(),
                    BankId = CurrentUser.Profile.BankId ?? model.BankId.GetValueOrDefault(),
                    TerminalName = model.TerminalName,
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                    SortCol = model.grid_column,
                    SortDir = SortEnum.asc.ToString(),
                    Status = model.Status,
                    ValidRecord = true
                };

                // An export asks for every row from the start in one page, ignoring the grid page.
                if (model.IsForExport)
                {
                    message.DisplayLength = Int32.MaxValue;
                    message.DisplayStart = 0;
                }

                var currentPage = 0;
                // An explicit CurrentPageIndex overrides grid_page for a normal page request. It
                // is copied into grid_page so that CurrentPage reports the page that was actually
                // fetched.
                if (model.CurrentPageIndex.HasValue && !model.IsForExport)
                {
                    message.DisplayStart = PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault() - PortalConstants.GridDisplayLength;
                    currentPage = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentPage;
                }
                else
                {
                    currentPage = model.grid_page;
                }

                var response = SecureExecute<SearchBulkTerminalDetailsReq, SearchBulkTerminalDetailsRes>(TerminalManagementHelper.Instance.SearchBulkTerminalDetails, message);

                if (response != null)
                {
                    model.BulkTerminalDetailsList = response.BulkTerminalDetails;
                    model.BulkTerminalMaster = response.BulkTerminalMaster;
                    model.ItemsCount = response.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
                // Cleared after use so a later postback of the model falls back to grid_page
                // instead of repeating this jump.
                model.CurrentPageIndex = null;
            }
            if (!Request.IsAjaxRequest())
                return View(model);

            if (model.IsForExport)
            {
                var vTrans = model.BulkTerminalDetailsList;
                return Json(vTrans, JsonRequestBehavior.DenyGet);
            }

            return PartialView("_ViewAllRecordsBulkTerminalDetails", model);
        }

        /// <summary>
        /// Builds a one-column-message CSV for a batch. The message is the validation message or
        /// the insertion message, depending on isValidationReport. A positive BulkTerminaltMasterId
        /// argument takes precedence over the id in the model.
        /// </summary>
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalMasterReport(BulkTerminalDetailsSearchModel model, bool isValidationReport, long? BulkTerminaltMasterId)
        {
            var message = new SearchBulkTerminalDetailsReq
            {
                BulkTerminalMasterId = BulkTerminaltMasterId.GetValueOrDefault() <= 0 ? model.BulkTerminalMasterId.GetValueOrDefault() : BulkTerminaltMasterId.GetValueOrDefault(),
                BankId = CurrentUser.Profile.BankId ?? model.BankId.GetValueOrDefault(),
                DisplayLength = Int32.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                ValidRecord = false
            };

            var response = SecureExecute<SearchBulkTerminalDetailsReq, SearchBulkTerminalDetailsRes>(TerminalManagementHelper.Instance.SearchBulkTerminalDetails, message);

            if (response != null)
            {
                model.BulkTerminalDetailsList = response.BulkTerminalDetails;
                model.ItemsCount = response.TotalCount;
            }
            // A missing response or zero rows raises a not-authorized exception instead of
            // returning an empty CSV. An unknown batch and one from another bank therefore look
            // the same to the caller.
            if (response == null || response.TotalCount == 0)
            {
                throw new SOLRANEXNotAuthorizedException("Not Authorized");
            }
            // Each row stores its uploaded terminal as JSON in TerminalObj. That JSON is
            // deserialized to BulkTerminal just to read the name, and rows are written in RowNum
            // order.
            var res = model.BulkTerminalDetailsList.OrderBy(x => x.RowNum)
                .Select(b => new
                {
                    TerminalName = JsonConvert.DeserializeObject<BulkTerminal>(b.TerminalObj).TerminalName.ToString(),
                    Message = isValidationReport ? b.ValidationMessage : b.InsertionMessage,
                    RowNum = b.RowNum

                }).Select(s => new
                {
                    s.RowNum,
                    s.TerminalName,
                    s.Message
                });

            var vStr = new StringBuilder();

            vStr.AppendLine("Row_Number,TerminalName,Message");

            if (res.Any())
            {
                if (res.ToList().Count > 0)
                {
                    foreach (var item in res)
                    {
                        // Only the text fields go through UnicodeSpecialCharacters; RowNum is
                        // written as is.
                        vStr.AppendLine(string.Format("{0},{1},{2}", item.RowNum, item.TerminalName.UnicodeSpecialCharacters(), item.Message.UnicodeSpecialCharacters()));
                    }
                }
            }


            // GetBytes does not emit a byte order mark by itself, so the UTF-8 preamble is decoded
            // to a string and prepended. The output bytes therefore start with the mark. The
            // second true makes encoding throw on invalid characters instead of substituting them.
            var utf8Encoder = new UTF8Encoding(true, true);
            var preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            return File(utf8Encoder.GetBytes(preamble + vStr.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", string.Format("Bulk Terminal Upload Report Tikect Id {0}.csv", model.BulkTerminalMasterId.ToString()));
        }

        /// <summary>
        /// Builds the per-row registration status CSV for a batch. Unlike the other report,
        /// ValidRecord is left at its default, and TerminalObj is deserialized once for each field
        /// read.
        /// </summary>
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalMasterResultReport(BulkTerminalDetailsSearchModel model, long? BulkTerminaltMasterId)
        {
            var message = new SearchBulkTerminalDetailsReq
            {
                BulkTerminalMasterId = BulkTerminaltMasterId.GetValueOrDefault() <= 0 ? model.BulkTerminalMasterId.GetValueOrDefault() : BulkTerminaltMasterId.GetValueOrDefault(),
                BankId = CurrentUser.Profile.BankId ?? model.BankId.GetValueOrDefault(),
                DisplayLength = Int32.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),

            };

            var response = SecureExecute<SearchBulkTerminalDetailsReq, SearchBulkTerminalDetailsRes>(TerminalManagementHelper.Instance.SearchBulkTerminalDetails, message);

            if (response != null)
            {
                model.BulkTerminalDetailsList = response.BulkTerminalDetails;
                model.ItemsCount = response.TotalCount;
            }
            if (response == null || response.TotalCount == 0)
            {
                throw new SOLRANEXNotAuthorizedException("Not Authorized");
            }
            var res = model.BulkTerminalDetailsList.OrderBy(x => x.RowNum)
                .Select(b => new
                {
                    CYDARELMerchantID = JsonConvert.DeserializeObject<BulkTerminal>(b.TerminalObj).CYDARELMerchantID.ToString(),
                    MerchantAcquiringID = JsonConvert.DeserializeObject<BulkTerminal>(b.TerminalObj).MerchantAcquiringID.ToString(),
                    TerminalAcquiringID = JsonConvert.DeserializeObject<BulkTerminal>(b.TerminalObj).TerminalAcquiringID.ToString(),
                    ErrorDescription = b.TerminalID > 0 ? String.Empty : (String.IsNullOrWhiteSpace(b.InsertionMessage) ? b.ValidationMessage : String.Empty),
                    ValidationMessage = b.TerminalID > 0 ? String.Empty : b.InsertionMessage,
                    StatusOfRegistration = b.TerminalID > 0 ? b.InsertionMessage : "Failed",
                    TerminalID = b.TerminalID.ToString(),
                    RowNum = b.RowNum

                }).Select(s => new
                {
                    s.RowNum,
                    s.CYDARELMerchantID,
                    s.TerminalAcquiringID,
                    s.MerchantAcquiringID,
                    s.ErrorDescription,
                    s.ValidationMessage,
                    s.StatusOfRegistration,
                    s.TerminalID
                });

            var vStr = new StringBuilder();

            // The header names CYDARELTerminalID where the row writes TerminalID. The column order
            // must stay aligned with the placeholder order in the format string below.
            vStr.AppendLine("Row_Number,CYDARELMerchantID,MerchantAcquiringID,CYDARELTerminalID,TerminalAcquiringID,StatusOfRegistration,ValidationMessage,ErrorDescription");

            if (res.Any())
            {
                if (res.ToList().Count > 0)
                {
                    foreach (var item in res)
                    {
                        // Fields here are written without UnicodeSpecialCharacters, unlike the
                        // name and message in the other report.
                        vStr.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", item.RowNum, item.CYDARELMerchantID, item.MerchantAcquiringID, item.TerminalID, item.TerminalAcquiringID, item.StatusOfRegistration, item.ValidationMessage, item.ErrorDescription));
                    }
                }
            }

            var utf8Encoder = new UTF8Encoding(true, true);
            var preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            return File(utf8Encoder.GetBytes(preamble + vStr.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", string.Format("Bulk Terminal Upload Status Tikect Id {0}.csv", model.BulkTerminalMasterId.ToString()));
        }

        /// <summary>
        /// Asks the service to save the batch and reports only a boolean. Any response other than
        /// Success == 0, including no response, becomes success = false.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalSave(long bulkTerminalMasterId)
        {
            var message = new SaveBulkTerminalReq
            {
                BulkTerminalMasterId = bulkTerminalMasterId
            };

            var response = SecureExecute<SaveBulkTerminalReq, SaveBulkTerminalRes>(TerminalManagementHelper.Instance.SaveBulkTerminal, message);

            if (response != null && response.Success == 0)
            {
                return Json(new { success = true }, JsonRequestBehavior.DenyGet);
            }
            else
            {
                return Json(new { success = false }, JsonRequestBehavior.DenyGet);
            }
        }


        /// <summary>
        /// Asks the service to stop an ongoing save of the batch.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalSaveStop(long bulkTerminalMasterId)
        {
            var message = new StopSaveBulkTerminalReq
            {
                BulkTerminalMasterId = bulkTerminalMasterId
            };

            var response = SecureExecute<StopSaveBulkTerminalReq, StopSaveBulkTerminalRes>(TerminalManagementHelper.Instance.StopSaveBulkTerminal, message);

            if (response != null && response.Success == 0)
            {
                // Even when Success is 0, the result counts as successful only if Errors is null.
                // The first error, if any, is returned as the message shown to the user.
                return Json(new { success = response.Errors == null, message = response.Errors != null ? response.Errors.FirstOrDefault() : "" }, JsonRequestBehavior.DenyGet);
            }
            else
            {
                // A missing response or a non-zero Success falls back to a fixed generic message.
                return Json(new { success = false, message = "An error occured." }, JsonRequestBehavior.DenyGet);
            }
        }

    }
}
