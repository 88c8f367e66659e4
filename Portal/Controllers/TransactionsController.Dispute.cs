/*
 * Lets a bank financial user post a manual credit or debit (dispute) against a merchant, either
 * one at a time or in bulk from an uploaded CSV that is saved, virus-scanned, parsed, turned into
 * JSON and sent for validation. It also serves the manual-settlement screens: a terminal lookup
 * per merchant, paging of a non-settled transaction list held in TempData, and submission of those
 * transactions as an approval batch. The settlement list must first be stored through
 * SetNonSettledTransaction under the "TxnList" key, because SettleTransactionDetails reads it from
 * there and keeps it alive for later pages. Both dispute forms redisplay themselves with errors on
 * failure and move on to a success view or a redirect only when the backend reports success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.ApprovalPipelineMessages;
using Common.Message.BankMessages;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using Common.Message.TransactionMessages;
using Common.Message.UserMessages;
using CommunicationHelper;
using CTMS.Constants;
using CTMS.Helper.HtmlHelpers;
using Framework.Definitions;
using Newtonsoft.Json;
using Portal.Base;
using Portal.Models;
using Portal.Utility;
using Portal.ViewModels;
using PWMS.QRParser;
using SOLRANEX.Utilities;

using AntiVirus;

namespace Portal.Controllers
{
    [AuthorizeRoles(RoleConstants.MERCHANT,
            RoleConstants.AGGREGATOR_MERCHANT_ADMIN,
            RoleConstants.AGGREGATOR_ACCOUNT_ADMIN,
            RoleConstants.BANK,
            RoleConstants.TERMINAL,
            RoleConstants.MERCHANT_BRANCH,
            RoleConstants.MERCHANT_SUPERVISOR,
            RoleConstants.BANK_HELP_DESK,
            RoleConstants.BANK_AUDITOR,
            RoleConstants.ACCOUNTING_ADMIN,
            RoleConstants.BANK_FINANCIAL,
            RoleConstants.ADMIN)]
    public partial class TransactionsController : BaseController
    {
        #region Dispute Transaction
        /// <summary>
        /// Shows the single dispute form, but only for banks whose configuration does not turn
        /// disputes off.
        /// </summary>
        [AuthorizeRoles(RoleConstants.BANK_FINANCIAL)]
        public ActionResult DisputeTransaction()
        {
            var bankReq = new FetchBankReq();
            // A user profile without a bank id is looked up as bank 0.
            bankReq.BankId = (CurrentUser.Profile.BankId).GetValueOrDefault();

            var bankRes = SecureExecute((req => BankManagementHelper.Instance.GetBank(req)), bankReq);

            // The request is refused only when a configuration was returned and disables disputes;
            // a null response or a null configuration lets the form through.
            if (bankRes != null && bankRes.BankConfiguration != null
                && !bankRes.BankConfiguration.IsDisputeEnabled)
            {
                throw new SOLRANEXNotAuthorizedException("");
            }

            var debitCreditList = new List<SelectListItem>();

            // Credit is the preselected entry, so the form defaults to CR.
            debitCreditList.Add(new SelectListItem { Value = ((int)TransactionAction.Credit).ToString(), Selected = true, Text = "CR" });
            debitCreditList.Add(new SelectListItem { Value = ((int)TransactionAction.Debit).ToString(), Selected = false, Text = "DR" });

            var debitCreditComboBox = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.TransactionActionId,
                Label = ControlPropertyConstants.TransactionActionLabel,
                PlaceHolder = ControlPropertyConstants.TransactionActionPlacehoder,
                Items = debitCreditList,
                IsRequired = true,
            };
            DisputeTransactionViewModel model = null;
            // A model placed in TempData under the pipeline key prefills the form; reading it
            // through the indexer marks it for removal after this request.
            if (TempData[PortalConstants.RequestFromPipeline] != null)
            {
                model = (DisputeTransactionViewModel)TempData[PortalConstants.RequestFromPipeline];

            }
            else
            {
                model = new DisputeTransactionViewModel();
            }

            // The action combo box is rebuilt here, so it replaces any TransactionAction the
            // prefilled model carried; this action does not fill Merchants.
            model.TransactionAction = debitCreditComboBox;
            return View(model);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(RoleConstants.BANK_FINANCIAL)]
        public ActionResult DisputeTransaction(DisputeTransactionViewModel model)
        {
            // All three checks share the "Error" key, so every failing field adds its own message
            // before IsValid is tested.
            if (model.merchantRefID <= 0)
            {
                ModelState.AddModelError("Error", "Please select merchant");
            }
            if (model.TrxnAmount <= 0)
            {
                ModelState.AddModelError("Error", "Please enter amount");
            }
            if (string.IsNullOrWhiteSpace(model.Reason))
            {
                ModelState.AddModelError("Error", "Please enter reason");
            }
            if (ModelState.IsValid)
            {
                // IncludeDeleted is set, so a deleted merchant is still found here; a merchant
                // that cannot be loaded at all is treated as unauthorized.
                var merchantDetails = SecureExecute((req => MerchantManagementHelper.Instance.GetMerchant(req)),
                    new FetchMerchantReq { MerchantRefId = model.merchantRefID, IncludeDeleted = true });

                if (merchantDetails == null || merchantDetails.Merchant == null)
                {
                    throw new SOLRANEXNotAuthorizedException("");
                }
                // Data access is checked against the merchant's own bank id, not the bank of the
                // current user.
                CheckDataAuth(merchantDetails.Merchant.BankId, model.merchantRefID, null);

                // Any action id other than the two enum values is refused, which is why the
                // mapping below only has to choose between Credit and Debit.
                if (model.TransactionActionId != (int)TransactionAction.Credit
                    && model.TransactionActionId != (int)TransactionAction.Debit)
                {
                    throw new SOLRANEXNotAuthorizedException("");
                }

                // The bank id comes from the user's profile, and PipelineParentId is carried over
                // from the posted model, for example from a form prefilled out of the pipeline.
                var request = new DebitCreditTransactionReq
                {
                    BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                    MerchantRefId = model.merchantRefID,
                    Reason = model.Reason,
                    AmountTxn = model.TrxnAmount,
                    TransactionAction = model.TransactionActionId == (int)TransactionAction.Credit ? TransactionAction.Credit : TransactionAction.Debit,
                    PipelineParentId = model.PipelineParentId
                };


                // Any outcome other than Success falls through to the code below and the form is
                // shown again.
                var response = TransactionManagementHelper.Instance.DebitCreditTransaction(request);

                if (response.Success == SuccessEnum.Success)
                {
                    return View("DisputeTransactionSuccess");
                }
            }

            // Reached after validation errors or an unsuccessful save; both combo boxes are
            // rebuilt so the redisplayed view has its lists.
            var merchantList = new List<SelectListItem>();
            // The merchant list is limited to the current user's bank.
            var merchants = LookupManagementHelper.Instance.GetLookup(LookupEntities.Merchant, CurrentUser.Profile.BankId);

            if (merchants != null)
            {
                merchantList = merchants.ConvertSelectList();
            }

            var merchantComboBox = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.merchantRefId,
                Label = ControlPropertyConstants.MerchantId,
                PlaceHolder = ControlPropertyConstants.MerchantIdPlacehoder,
                Items = merchantList,
                IsRequired = true,
            };

            var debitCreditList = new List<SelectListItem>();

            debitCreditList.Add(new SelectListItem { Value = ((int)TransactionAction.Credit).ToString(), Selected = true, Text = "CR" });
            debitCreditList.Add(new SelectListItem { Value = ((int)TransactionAction.Debit).ToString(), Selected = false, Text = "DR" });

            var debitCreditComboBox = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.TransactionActionId,
                Label = ControlPropertyConstants.TransactionActionLabel,
                PlaceHolder = ControlPropertyConstants.TransactionActionPlacehoder,
                Items = debitCreditList,
                IsRequired = true,
            };

            model.Merchants = merchantComboBox;
            model.TransactionAction = debitCreditComboBox;

            return View(model);
        }

        #endregion Dispute Transaction

        #region Manual Settlement
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(RoleConstants.BANK_FINANCIAL)]
        public ActionResult GetTerminalForMerchant(int? merchantRefId)
        {
            // Fetches the terminals of the given merchant within the user's bank; a null
            // merchantRefId is passed on unchanged.
            var response = LookupManagementHelper.Instance.GetLookup(new FetchLookupReq
            {
                Entity = Framework.Definitions.LookupEntities.Terminal,
                MerchantRefId = merchantRefId,
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault()
            });

            if (response.Success == SuccessEnum.Success)
            {
                var respList = response.Lookup.ToList().ConvertAll(x => new SelectListItem
                {
                    Text = x.DisplayName,
                    Value = x.Value
                });

                // The status field here is always true, since this branch only runs on success.
                var data1 = new
                {
                    status = (response.Success == SuccessEnum.Success),
                    lookup = respList
                };

                // Data is already a JSON string, so JsonResult encodes that string once more and
                // the client gets a quoted JSON string that it must parse a second time.
                return new JsonResult()
                {
                    Data = JsonConvert.SerializeObject(data1),
                    MaxJsonLength = Int32.MaxValue,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };


            }
            else
            {
                // On failure the lookup field holds a single placeholder object rather than an
                // array, and status is false, so the client has to handle both shapes.
                var lookup = new SelectListItem
                {
                    Text = "Select...",
                    Value = ""
                };


                var data1 = new
                {
                    status = (response.Success == SuccessEnum.Success),
                    lookup = lookup
                };
                return new JsonResult()
                {
                    Data = JsonConvert.SerializeObject(data1),
                    MaxJsonLength = Int32.MaxValue,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
        }

        [AuthorizeRoles(RoleConstants.AGGREGATOR_MERCHANT_ADMIN)]
        public ActionResult SetNonSettledTransaction(List<AMSTransactionNonSettledSearch> TxnList)
        {
            // Stores the posted list for SettleTransactionDetails; the empty JSON reply only
            // confirms receipt.
            TempData["TxnList"] = TxnList;
            return Json("");
        }

        [AuthorizeRoles(RoleConstants.AGGREGATOR_MERCHANT_ADMIN)]
        public ActionResult SettleTransactionDetails(SettleTransactionDetailsModel model)
        {
            // Expects the list stored by SetNonSettledTransaction; each grid page request reads it
            // again from TempData.
            var TxnList = (List<AMSTransactionNonSettledSearch>)TempData["TxnList"];
            // range is the zero-based start index of the requested page: with DispalyLength 10 and
            // grid_page 3 it is 20.
            var range = model.DispalyLength * model.grid_page - model.DispalyLength;
            // length is a full page or whatever remains: with 25 items and range 20, 10 + 20 < 25
            // is false, so length is 25 - 20 = 5.
            var length = ((model.DispalyLength + range) < TxnList.Count ? model.DispalyLength : TxnList.Count - range);
            // Keep stops TempData from dropping the list after this read, so the next page or the
            // batch screen can still use it.
            TempData.Keep("TxnList");

            model = new SettleTransactionDetailsModel
            {
                IsSettle = model.IsSettle,
                TransactionQueryResult = TxnList.GetRange(range, length),
                TxnList = TxnList.Select(s => s.TxnId.ToString()).Aggregate((i, j) => i + "," + j),
                ItemsCount = TxnList.Count,
                DecimalFraction = model.DecimalFraction
            };

            return View(model);
        }


        [HttpPost]
        [AuthorizeRoles(RoleConstants.AGGREGATOR_MERCHANT_ADMIN)]
        public ActionResult CreateApprovalBatch(bool isSettle, string txnList)
        {
            // txnList is a comma-separated id string such as the one built by
            // SettleTransactionDetails.
            var approvalBatchReq = new SaveApprovalBatchReq { IsSettle = isSettle, TxnList = txnList };

            var approvalBatchRes = SecureExecute((req => ApprovalPipelineManagementHelper.Instance.SaveApprovalBatch(req)), approvalBatchReq);
            if (approvalBatchRes == null || approvalBatchRes.Success != SuccessEnum.Success)
            {
                // Shows ViewBag.Error if something set it during the call, otherwise a generic
                // message.
                return Json((string)ViewBag.Error ?? "The batch was not created.");
            }

            // TicketId is shown as the batch id and BatchNo as the batch number.
            return Json(String.Format("Your request have been submitted for approval, Batch ID {0},  Batch # {1}", approvalBatchRes.TicketId, approvalBatchRes.BatchNo));
        }
        #endregion

        /// <summary>
        /// render partial view
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AuthorizeRoles(RoleConstants.BANK_FINANCIAL)]
        public ActionResult BulkDisputeUpload(BulkDisputeUploadViewModel model)
        {
            return PartialView("_DisputeFileUpload", model);
        }

        /// <summary>
        /// render partial view to upload and save dispute
        /// </summary>
        /// <param name="model"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(RoleConstants.BANK_FINANCIAL)]
        public ActionResult BulkDisputeUpload(BulkDisputeUploadViewModel model, HttpPostedFileBase attachments)
        {
            // A file that fails IsValidFile raises an exception instead of redisplaying the form.
            if (attachments != null)
            {
                var validUploadFile = new List<HttpPostedFileBase>
                {
                    attachments
                };
                if (!IsValidFile(validUploadFile, 5, new List<string>{ ".csv" }, true))
                {
                    throw new SOLRANEXSystemException("Invalid File");
                }
            }

            // A missing file or an invalid model goes to the last branch, which renders through
            // View rather than PartialView.
            if (ModelState.IsValid && attachments != null)
            {
                var fileExtension = Path.GetExtension(attachments.FileName);
                // The comparison is case-sensitive, so a name ending in ".CSV" goes to the not-CSV
                // branch.
                if (fileExtension == ".csv")
                {
                    // The stored file gets a new GUID name with the uploaded extension, so
                    // repeated uploads of the same file do not overwrite each other.
                    var fileName = Guid.NewGuid() + Path.GetExtension(attachments.FileName);
                    // retFilePath and fullFilePath point to the same file; retFilePath is the one
                    // parsed and sent in the request.
                    var retFilePath = Server.MapPath("~/BulkDisputeFiles/") + fileName;
                    var fullFilePath = string.Empty;
                    string folderPath = string.Empty;
                    byte[] FileData = null;

                    FileData = new byte[attachments.InputStream.Length];
                    folderPath = Path.Combine(Server.MapPath("~/BulkDisputeFiles"));
                    fullFilePath = Path.Combine(folderPath, fileName);
                    attachments.InputStream.Read(FileData, 0, (int)attachments.InputStream.Length);

                    // The folder has to exist before SaveAs writes into it.
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    attachments.SaveAs(fullFilePath);

                    try
                    {
                         var scanner = new Scanner();

                        // The scan runs over the whole upload folder; if it throws, only this
                        // upload is deleted and rejected.
                        var result = scanner.ScanAndClean(folderPath);
                    }
                    catch (Exception)
                    {
                        System.IO.File.Delete(fullFilePath);
                        throw new SOLRANEXSystemException("Invalid File");
                    }


                    bool fileConatinScript;
                    bool hasEmptyRow;
                    bool hasColumnsEmpty;
                    var errorCols = new List<string>();
                    // The parser reports through out flags whether the file holds a script, empty
                    // rows or empty columns, and returns the header names in errorCols.
                    var tblDynamic = CSVHandler.DataTableFromCSV(retFilePath, out errorCols,
                        out hasEmptyRow, out hasColumnsEmpty, out fileConatinScript);

                    // Checks run in a fixed order, so a file with several problems reports only
                    // the first: script, structure, empty row, no data, then size.
                    if (fileConatinScript)
                    {
                        ViewBag.Error = "File conatains CSV injection script.";
                        return PartialView("_DisputeFileUpload", model);
                    }
                    else if (hasColumnsEmpty || errorCols.Count == 0 || !CSVHandler.ValidateBulkDisputeCols(errorCols))
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_DisputeFileUpload", model);
                    }
                    else if (hasEmptyRow)
                    {
                        ViewBag.Error = "Empty row is not valid.";
                        return PartialView("_DisputeFileUpload", model);
                    }
                    else if (tblDynamic == null || tblDynamic.Rows.Count < 1)
                    {
                        ViewBag.Error = "No data in file to save.";
                        return PartialView("_DisputeFileUpload", model);
                    }
                    else if (tblDynamic.Rows.Count > 10000)
                    {
                        ViewBag.Error = "Maximum 10000 Dispute Per File";
                        return PartialView("_DisputeFileUpload", model);
                    }

                    var strDispute = string.Empty;
                    try
                    {
                        // Each row becomes a dictionary from column name to cell value, giving one
                        // dictionary per row in file order.
                        var query = tblDynamic.AsEnumerable().Select(r => tblDynamic.Columns.Cast<DataColumn>().Select(c => new KeyValuePair<string, object>(c.ColumnName, r[c.Ordinal])).ToDictionary(z => z.Key, z => z.Value)).ToList();
                        // DataContractJsonSerializer writes each dictionary as an array of
                        // Key/Value objects, not as a plain JSON object, so the receiver must read
                        // that shape.
                        var ser = new DataContractJsonSerializer(query.GetType());
                        var stream1 = new MemoryStream();
                        ser.WriteObject(stream1, query);
                        strDispute = StreamToString(stream1);
                    }
                    catch (Exception)
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_DisputeFileUpload", model);
                    }

                    var disputeUploadModelReq = new ValidateBulkDisputeReq
                    {
                        CurrentUserId = CurrentUser.Profile.UserId,
                        FileName = attachments.FileName,
                        FilePath = retFilePath,
                        Dispute = strDispute,
                        BankId = CurrentUser.Profile.BankId.Value,
                        Count = tblDynamic.Rows.Count
                    };

                    var res = SecureExecute((req => TransactionManagementHelper.Instance.ValidateBulkDispute(req)),
                        disputeUploadModelReq);

                    // On success the user is sent to the bulk dispute search; any other result
                    // falls through to redisplay the upload view.
                    if (res.Success == SuccessEnum.Success)
                    {
                        return RedirectToAction("BulkDisputeMasterSearch");
                    }
                }
                else
                {
                    ViewBag.Error = PortalConstants.FileUpoadFileNotCsv;
                    return PartialView("_DisputeFileUpload", model);
                }
            }
            else
            {
                ViewBag.Error = PortalConstants.ErrorInBulkUpload;
                return View("_DisputeFileUpload", model);
            }

            return PartialView("_DisputeFileUpload", model);
        }

        private static string StreamToString(Stream stream)
        {
            // WriteObject leaves the position at the end of the stream, so without this rewind
            // ReadToEnd would return an empty string.
            stream.Position = 0;
            // Disposing the reader also disposes the stream passed in, so the caller cannot use it
            // afterwards.
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
