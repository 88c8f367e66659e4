/*
 * Serves an admin screen for searching balance audit records. Index builds the dropdown lists,
 * picks a bank, fills in default dates and audit type, pages the search request and calls the
 * balance management service. It then returns a full view, a grid partial, or JSON for export.
 * Audit messages are decrypted before display. The total record count is carried between paged
 * requests in TempData, so pages after the first reuse the count from the previous response.
 * GetBankMerchants fills a merchant dropdown for a chosen bank and search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CommunicationHelper;
using Common.Message.LookupMessages;
using CTMS.Constants;
using SOLRANEX.Security;
using Portal.Areas.BalanceManagement.ViewModels;
using Common.Message.BalanceManagement;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Newtonsoft.Json;
using AdvancedAuditing.Models;

namespace Portal.Areas.BalanceManagement.Controllers
{
    [Authorize(Roles = Constants.AdminRole)]
    public class BalanceController : Base.BaseController
    {
        [Audit(AuditingLevel = 2, OperationType = -1)]
        [Authorize(Roles = Constants.AdminRole)]
        // GET: BalanceManagement/Balance
        public ActionResult Index(BalanceManagementModel model)
        {
            // Search values left in TempData replace the whole bound model, including its paging
            // fields.
            if (TempData["SearchValues"] != null)
            {
                model = (BalanceManagementModel)TempData["SearchValues"];
            }
            long bankId;
            // This is 0 when the profile has no bank, and it is used only if no bank is chosen and
            // the list below is empty.
            bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            FetchLookupReq fetchLookupReqBank = new FetchLookupReq
            {
                Entity = LookupEntities.BANK,
                BankId = bankId
            };
            FetchLookupReq fetchLookupReq = new FetchLookupReq
            {
                Entity = LookupEntities.AGENT
            };
            FetchLookupRes recordsLookupRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchLookupReq);
            // BankList comes from the lookup fetched with the AGENT entity and is then sorted by
            // its display text.
            model.BankList = new SelectList(recordsLookupRes.Lookup, CTMS.Constants.PortalConstants.Value, CTMS.Constants.PortalConstants.DisplayName).ToList();
            model.BankList = model.BankList.OrderBy(b => b.Text).ToList();

            // A positive BankId from the model wins. Otherwise the first entry of the sorted list
            // is used, and if the list is empty the profile value stays.
            if (model.BankId > 0)
            {
                bankId = model.BankId;
            }
            else
            {
                var firstBankFromList = model.BankList.FirstOrDefault();
                if (firstBankFromList != null)
                {
                    bankId = Convert.ToInt64(firstBankFromList.Value);
                }
            }

            model.AuditTypes = new List<SelectListItem>
                               {
                                   new SelectListItem()
                                       {
                                           Text = "AMS",
                                           Value = "1"
                                       },
                                    new SelectListItem()
                                       {
                                           Text = "Shadow",
                                           Value = "2"
                                       },
                               };

            // A missing start or end date becomes today, so the first load searches a single day.
            if (!model.StartDate.HasValue)
            {
                model.StartDate = DateTime.Today;
            }

            if (!model.EndDate.HasValue)
            {
                model.EndDate = DateTime.Today;
            }

            // An unchosen audit type is sent as 0, which matches neither option listed above.
            if (!model.AuditType.HasValue)
            {
                model.AuditType = 0;
            }

            SearchBalanceManagementReq searchBalanceManagementReq = new SearchBalanceManagementReq
            {
                BankId = bankId,
                StartDate = model.StartDate.Value,
                EndDate = model.EndDate.Value,
                AuditType = model.AuditType
            };
            // A merchant filter is sent only when an id above zero was chosen.
            long? longAgentId = model.MerchantRefId;
            if (longAgentId > 0 && longAgentId != null)
            {
                searchBalanceManagementReq.MerchantRefId = model.MerchantRefId;
            }

            searchBalanceManagementReq.DisplayLength = PortalConstants.GridDisplayLength;
            // The grid page is 1-based, so the start offset is (page - 1) times the page size.
            // With a page size of 10 and page 3, this gives 30 - 10 = 20.
            searchBalanceManagementReq.DisplayStart = (searchBalanceManagementReq.DisplayLength * model.grid_page) - searchBalanceManagementReq.DisplayLength;
            searchBalanceManagementReq.SortCol = model.grid_column;
            searchBalanceManagementReq.SortDir = model.grid_dir.ToString();

            // for export just display all records.
            if (model.IsForExport)
            {
                // Export asks for every record in a single request, starting at offset 0.
                searchBalanceManagementReq.DisplayLength = int.MaxValue;
                searchBalanceManagementReq.DisplayStart = 0;
            }

            // On the first page the count is sent as 0. Later pages send the count kept in
            // TempData by the previous response.
            searchBalanceManagementReq.TotalCount = searchBalanceManagementReq.DisplayStart == 0 ? 0 : Convert.ToInt32(TempData["TotalCount"]);
            searchBalanceManagementReq.IsForExport = model.IsForExport;

            if (model.MethodId.HasValue)
            {
                searchBalanceManagementReq.MethodId = model.MethodId;
            }

            if (model.TransactionTypeId.HasValue)
            {
                searchBalanceManagementReq.TransactionTypeId = model.TransactionTypeId;
            }


            SearchBalanceManagementRes searchBalanceManagementRes = SecureExecute(BalanceManagementHelper.Instance.SearchBalanceManagement,
                                                                            searchBalanceManagementReq);

            // Export returns JSON with the file URL and flag true only on a successful response
            // that has a URL. Every other outcome returns flag false.
            if (model.IsForExport)
            {
                return searchBalanceManagementRes != null &&
                       searchBalanceManagementRes.Success == SuccessEnum.TRUE &&
                       !string.IsNullOrWhiteSpace(searchBalanceManagementRes.ExportFileUrl)
                    ? Json(new
                    {
                        url = GetExportFileUrl(searchBalanceManagementRes.ExportFileUrl),
                        flag = true
                    }, JsonRequestBehavior.AllowGet)
                    : Json(new { flag = false }, JsonRequestBehavior.AllowGet);
            }

            if (searchBalanceManagementRes != null)
            {
                if (searchBalanceManagementRes.BalanceAudit != null && searchBalanceManagementRes.BalanceAudit.Any())
                {
                    foreach (SearchBalanceAudit balanceAudit in searchBalanceManagementRes.BalanceAudit)
                    {
                        if (!string.IsNullOrWhiteSpace(balanceAudit.AuditMessage))
                        {
                            try
                            {
                                // Messages are stored RC5-encrypted. If decryption throws, the
                                // stored text is left as it is and the loop goes on.
                                balanceAudit.AuditMessage = RC5DataEncryption.DecryptData(balanceAudit.AuditMessage);
                            }
                            catch (Exception)
                            {
                                balanceAudit.AuditMessage = balanceAudit.AuditMessage;
                            }
                        }
                    }
                }
                model.BalanceAudit = searchBalanceManagementRes.BalanceAudit;

                model.ItemsCount = searchBalanceManagementRes.TotalCount;

                // The count is kept here for the next paged request to read back.
                TempData["TotalCount"] = model.ItemsCount;
                model.CurrentPage = model.grid_page;
            }
            // Ajax grid refreshes get only the records partial. Normal requests get the full page.
            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {
                    return Json(model.BalanceAudit.Select(b => new { b.AuditMessage, b.CreateDate }), JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return PartialView("_ViewAllBalanceAuditRecords", model);
                }
            }
            return View(model);
        }

        /// <summary>
        /// Returns merchants of a bank filtered by the typed text, for a dropdown. The POST needs
        /// an anti-forgery token.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(long bankId, string searchTxt)
        {
            var merchantDropDown = new List<SelectListItem>();
            bool result = false;
            var merchantList = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MERCHANT, bankId, true, false, "Select...", searchTextboxVal: searchTxt);
            if (merchantList != null)
            {
                // Only a non-null lookup sets result to true. Otherwise an empty list is sent with
                // result false.
                merchantDropDown = merchantList.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                result = true;
            }
            var data = new { result = result, ddlMerchantList = merchantDropDown };

            // The data is serialized to a string with Newtonsoft first, so the client receives a
            // JSON string that it must parse itself. MaxJsonLength is raised so that long merchant
            // lists are not cut off.
            return new JsonResult { Data = JsonConvert.SerializeObject(data), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }
    }
}
