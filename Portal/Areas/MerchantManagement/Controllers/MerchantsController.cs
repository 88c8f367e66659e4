/*
 * Serves the merchant search screens and two AJAX checks used by the merchant forms. Index turns
 * the posted filters and the signed-in user's profile into a SearchMerchantReq, fills the page's
 * dropdowns, and then either runs a paged grid search or an export search that returns a file URL
 * as JSON. CheckMerchantData and CheckBankTahweelData return JSON with a success flag and an error
 * text. FetchMerchantBatchs loads the merchant for a data-access check, then pages its batches and
 * builds a terminal combo box. TempData carries saved search values and errors between requests,
 * and a profile BankId always overrides a posted bank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using AdvancedAuditing;
using AdvancedAuditing.Models;
using DataAnnotationsExtensions;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using CommunicationHelper;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Framework.Definitions;
using Portal.Models;
using Common.Constants;
using Common.Message;
using Common.Message.LookupMessages;
using SOLRANEX.Security;
using CTMS.Constants;
using CTMS.Helper;
namespace Portal.Areas.MerchantManagement.Controllers
{
    [AuthorizeRoles(nameof(SystemUserType.Admin), nameof(SystemUserType.BankAdmin), nameof(SystemUserType.BankFinancial),
       nameof(SystemUserType.BankMerchantsAdministrator), nameof(SystemUserType.AccountingAdmin), nameof(SystemUserType.Merchant), nameof(SystemUserType.AggregatorAccountAdmin), nameof(SystemUserType.AggregatorMerchantAdmin)
        , nameof(SystemUserType.BankMerchantReviewer), nameof(SystemUserType.Bank))]
    public partial class MerchantsController : BaseController
    {
        #region Fetch Functions
        /// <summary>
        /// Index answers the full page, the AJAX grid refresh and the export call. The IsForExport
        /// flag decides which dropdowns are built, how many rows are requested and which search
        /// helper is called.
        /// </summary>
        [Audit(AuditingLevel = AuditingLevel.Advanced, OperationType = AuditOperationType.Search)]
        [OverrideAuthorization] // the merchants' administrators HomeController lands here too (Index and the details it loads)
        [AuthorizeRoles(nameof(SystemUserType.Admin), nameof(SystemUserType.BankAdmin), nameof(SystemUserType.BankMerchantsAdministrator), nameof(SystemUserType.AccountingAdmin), nameof(SystemUserType.AggregatorAccountAdmin), nameof(SystemUserType.AggregatorMerchantAdmin), nameof(SystemUserType.BankMerchantReviewer), nameof(SystemUserType.Bank), nameof(SystemUserType.RALTERIXMerchantlsAdmin))]

        public ActionResult Index(SearchMerchantsViewModel model)
        {
            // An error stored in TempData under the controller's full type name is shown on this
            // page; Convert.ToString turns a missing entry into an empty string, so nothing is set
            // then.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[GetType().ToString()])))
            {
                ViewBag.Error = TempData[GetType().ToString()];
            }

            // Saved search values replace the whole incoming model, including paging and the
            // export flag, so the posted filters are ignored whenever TempData holds them.
            if (TempData["SearchValues"] != null)
            {
                model = (SearchMerchantsViewModel)TempData["SearchValues"];
            }

            //Transform form inserted data to Transform class
            var req = new SearchMerchantReq();
            req.DisplayLength = PortalConstants.GridDisplayLength;
            // DisplayStart is a zero-based row offset: with a display length of 10 and grid_page 3
            // it is 10 * 3 - 10 = 20, so rows 21 to 30 are shown.
            req.DisplayStart = ((req.DisplayLength) * model.grid_page) - req.DisplayLength;
            req.SortCol = model.grid_column;
            req.SortDir = model.grid_dir.ToString();
            // A user tied to a bank is always limited to that bank, whatever BankId was posted.
            if (CurrentUser.Profile.BankId != null)
                model.BankId = CurrentUser.Profile.BankId ?? 0;
            // A null or zero BankId leaves the request without a bank filter.
            if (model.BankId > 0)
                req.BankId = model.BankId ?? 0;

            if (!string.IsNullOrWhiteSpace(model.MerchantName))
            {
                req.Name = model.MerchantName;
            }

            if (model.CategoryCodeId > 0)
                req.CategoryCodeId = model.CategoryCodeId ?? 0;

            // A missing MerchantId is sent as 0.
            req.MerchantId = model.MerchantId.HasValue ? model.MerchantId.Value : 0;
            req.MerchantRefId = model.MerchantRefId;

            // Dropdown lists are only needed when a page is rendered, so the export path skips
            // building them.
            if (!model.IsForExport)
            {
                //Statuses List
                var statuses = new List<SelectListItem>();
                // "Select..." carries the value 0, the choice for no status filter.
                statuses.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
                statuses.Insert(1, new SelectListItem { Text = "Active", Value = "1" });
                statuses.Insert(2, new SelectListItem { Text = "InActive", Value = "2" });
                statuses.Insert(3, new SelectListItem { Text = "Deleted", Value = "3" });
                model.MerchantStatusList = statuses;
            }

            // Status maps onto two nullable flags: Active sends IsActive true and IsDeleted false,
            // InActive sends false and false, Deleted sends IsDeleted true with IsActive null so
            // both active and inactive deleted merchants match, and any other value leaves both
            // null.
            if (model.MerchantStatus == (short)MerchantStatusEnum.Active)
            {
                req.IsActive = true;
                req.IsDeleted = false;
            }
            else if (model.MerchantStatus == (short)MerchantStatusEnum.InActive)
            {
                req.IsActive = false;
                req.IsDeleted = false;
            }
            else if (model.MerchantStatus == (short)MerchantStatusEnum.Deleted)
            {
                req.IsDeleted = true;
                req.IsActive = null;
            }
            else
            {
                req.IsActive = null;
                req.IsDeleted = null;
            }
            // A missing parent id is sent as 0.
            req.MerchantParentId = model.MerchantParentId ?? 0;

            if (!string.IsNullOrWhiteSpace(model.AcquirerId))
            {
                req.AcquirerId = model.AcquirerId;
            }

            if (model.CreationDateFrom.HasValue)
            {
                req.CreationDateFrom = model.CreationDateFrom;
            }

            if (model.CreationDateTo.HasValue)
            {
                req.CreationDateTo = model.CreationDateTo;
            }

            if (model.UpdatedDateFrom.HasValue)
            {
                req.UpdatedDateFrom = model.UpdatedDateFrom;
            }

            if (model.UpdatedDateTo.HasValue)
            {
                req.UpdatedDateTo = model.UpdatedDateTo;
            }

            if (!model.IsForExport)
            {
                //Fetch Banks List
                var typesList = new List<Lookup>();
                var fetchLookupTypesReq = new FetchLookupReq { Entity = LookupEntities.BankDisplayName };
                // If the lookup call returns null, the bank list stays empty and only the
                // placeholder item is shown.
                var FetchLookupTypesRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchLookupTypesReq);
                if (FetchLookupTypesRes != null)
                {
                    typesList = FetchLookupTypesRes.Lookup;
                }

                FetchAllMerchantReq fetchTerminalsReq = new FetchAllMerchantReq();
                if (model.TerminalNodeId > 0)
                {
                    fetchTerminalsReq.TerminalNodeId = model.TerminalNodeId;
                }
                // The SelectList reads the Value and DisplayName properties of each Lookup;
                // sorting happens before the placeholder is inserted so "Select..." stays at the
                // top.
                List<SelectListItem> TerminalBanks = new SelectList(typesList, "Value", "DisplayName").ToList();

                TerminalBanks = TerminalBanks.OrderBy(b => b.Text).ToList();
                TerminalBanks.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
                model.BankList = TerminalBanks;



                // The Yes/No strings chosen here are turned into a boolean filter further down;
                // "0" means no filter.
                List<SelectListItem> documentsReceivedList = new SelectList(new List<Lookup>(), "Value", "DisplayName").ToList();
                documentsReceivedList.Insert(0, new SelectListItem { Text = "Select...", Value = "0", Selected = true });
                documentsReceivedList.Insert(1, new SelectListItem { Text = "Yes", Value = "Yes" });
                documentsReceivedList.Insert(2, new SelectListItem { Text = "No", Value = "No" });
                model.DocumentsReceivedList = documentsReceivedList;


                // Only Bank and BankMerchantReviewer users get the aggregator dropdown, matching
                // the branch below where their posted AggregatorId is used.
                if (CurrentUser.UserType == SystemUserType.Bank|| CurrentUser.UserType == SystemUserType.BankMerchantReviewer)
                {
                    //Fetch Aggregator 
                    var AggregatorList =
                   LookupManagementHelper.Instance.GetLookup(LookupEntities.MerchantSearchByBankCode, CurrentUser.Profile.BankId ?? 0);

                    var aggregator = AggregatorList.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
                    model.AggregatorList = aggregator;

                }
            }
            // Export asks for every matching row, starting at offset 0 with no practical length
            // limit.
            if (model.IsForExport)
            {
                req.DisplayStart = 0;
                req.DisplayLength = int.MaxValue;
            }

            // Aggregator and cashier admins are restricted to their own MerchantRefId as
            // aggregator; if their profile has none, no aggregator filter is set.
            if (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.CashierAdmin)
            {
                if (CurrentUser.Profile.MerchantRefId != null)
                {
                    req.AggregatorId = CurrentUser.Profile.MerchantRefId;
                }

            }
            else if (CurrentUser.UserType == SystemUserType.Bank|| CurrentUser.UserType == SystemUserType.BankMerchantReviewer)
            {
                req.AggregatorId = model.AggregatorId;
            }
            req.BulkMerchantMasterId = model.BulkMerchantMasterId;

            #region  NationalId, CyberSourceMID
                       req.NationalId = !string.IsNullOrWhiteSpace(model.NationalId)?model.NationalId:null;
            // The CyberSource MID is encrypted before it is sent, so the search compares it in
            // encrypted form; an empty value sends null.
            req.CyberSourceMID = !(string.IsNullOrEmpty(model.CyberSourceMID)) ? RC4DataEncryption.EncryptData(model.CyberSourceMID) : null;
            // The comparison is case-insensitive: "Yes" or "yes" gives true, any other
            // non-placeholder value such as "No" gives false.
            if (model.IsDocumentsReceived != null && model.IsDocumentsReceived != "0")
            {
                req.IsDocumentsReceived = model.IsDocumentsReceived.ToUpper() == "YES";
            }
            if (model.TerminalNodeId > 0)
                req.TerminalNodeId = model.TerminalNodeId;
            #endregion NationalId, CyberSourceMID
            // The grid path uses DoMerchantGridSearch, while the export path below uses
            // DoMerchantSearch.
            if (!model.IsForExport)
            {
                //Search Operation
                var result = SecureExecute(MerchantManagementHelper.Instance.DoMerchantGridSearch, req);

                //Construct Result data
                model.MerchantsGrid = result.Merchants;
                model.ItemsCount = result.TotalCount;
                model.CurrentPage = model.grid_page;
                var merchantcategorycodelist = new List<Lookup>();
                // Category codes reach the view through ViewBag as a ComboBoxModel whose items are
                // sorted by display text.
                var fetchLookupCityReq = new FetchLookupReq { Entity = LookupEntities.MerchantCategoryCode };
                var fetchLookupCityRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchLookupCityReq);
                if (fetchLookupCityRes != null)
                {
                    merchantcategorycodelist = fetchLookupCityRes.Lookup;
                }
                var categorycodelist = new ComboBoxModel();
                categorycodelist.ControlId = ControlPropertyConstants.CategoryCodeId;
                categorycodelist.Label = ControlPropertyConstants.CategoryCodeId;
                categorycodelist.PlaceHolder = ControlPropertyConstants.CategoryCodeId;
                var categorycodelist_data = new SelectList(merchantcategorycodelist, "Value", "DisplayName");
                categorycodelist.Items = categorycodelist_data.OrderBy(l => l.Text).ToList();
                ViewBag.CategoryListModel = categorycodelist;
                
            }
         

            if (model.IsForExport)
            {
                // The export flag on the request is set only here, after the paging values have
                // already been widened.
                req.IsForExport = true ;
                // Export the result
                var result = SecureExecute(MerchantManagementHelper.Instance.DoMerchantSearch, req);

                // Success requires a non-null response, a Success status and a non-blank file URL;
                // anything else returns only Success = false.
                if (result != null && result.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(result.ExportFileUrl))
                {
                    return Json(new { Result = GetExportFileUrl(result.ExportFileUrl), Success = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            
            // AJAX requests for paging or filtering get just the grid partial, and normal requests
            // get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecords", model);
            }
            else
            { 

                return View(model);
            }
        }
        /// <summary>
        /// Validation is skipped and success returned when merchantId is zero or less, acquirerId
        /// is empty and merchantName is blank; for example merchantId 0, acquirerId null and name
        /// "" returns success without calling the service.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckMerchantData(long bankId, int merchantRefId, decimal merchantId, string acquirerId, string merchantName)
        {
            String ErrorMessage = String.Empty;
            if (!(merchantId <= 0 && String.IsNullOrEmpty(acquirerId)) || !string.IsNullOrWhiteSpace(merchantName))
            {
                bool success = false;

                if (CurrentUser.Profile.BankId != null)
                {
                    // The profile bank replaces the posted bankId, as in Index.
                    bankId = CurrentUser.Profile.BankId ?? 0;
                }



                var req = new ValidateMerchantIdReq()
                {
                    BankId = bankId,
                    MerchantId = merchantId,
                    MerchantRefId = merchantRefId,
                    MerchantName = merchantName,
                    AcquirerId = acquirerId
                };
                var Merchantres = MerchantManagementHelper.Instance.ValidateMerchantId(req);


                // Only a Success status passes. A Failed status returns its first error text, and
                // a null response or any other status fails with an empty message.
                if (Merchantres != null && Merchantres.Success == SuccessEnum.Success)
                {
                    success = true;
                }
                else if (Merchantres != null && Merchantres.Success == SuccessEnum.Failed)
                {

                    if (Merchantres.Errors != null && Merchantres.Errors.Count > 0)
                    {
                        ErrorMessage = Merchantres.Errors[0];
                    }
                }

                // Check if Validation failed
                if (!success)
                {
                    return Json(new { success = false, error = ErrorMessage });
                }
            }
            // If Validation Passed
            ErrorMessage = String.Empty;
            return Json(new { success = true, error = ErrorMessage });
        }
        /// <summary>
        /// Returns the bank's Tahweel id, taken as the DisplayName of the first lookup entry, for
        /// the selected or profile bank.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckBankTahweelData(long bankId)
        {
            String ErrorMessage = String.Empty;
            var success = true;
            if (CurrentUser.Profile.BankId != null)
            {
                bankId = CurrentUser.Profile.BankId ?? 0;
            }
            // A missing or non-positive bank after the profile override fails at once, without a
            // lookup call.
            if (bankId <= 0)
            {
                ErrorMessage = "please select bank";
                success = false;
                return Json(new { success = success, error = ErrorMessage });
            }
            var fetchlookupreq = new FetchLookupReq()
            {
                Entity = LookupEntities.BankTahweelId,
                BankId = bankId
            };
            var fetchlookupres = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchlookupreq);
            // An empty or null lookup list is reported as the bank not being enabled for Meeza
            // Digital.
            if (fetchlookupres.Lookup != null && fetchlookupres.Lookup.Any())
            {
                string TahweelId = fetchlookupres.Lookup.FirstOrDefault().DisplayName;
                return Json(new { success = success, error = ErrorMessage, TahweelId = TahweelId });
            }
            else
            {
                ErrorMessage = "bank isn't enabled for Meeza Digital";
                success = false;
                return Json(new { success = success, error = ErrorMessage });
            }
        }
        /// <summary>
        /// Merchant users are allowed here as well as the admin roles; the data-access check inside
        /// limits which merchant they can open.
        /// </summary>
        [Audit(AuditingLevel = AuditingLevel.Advanced, OperationType = AuditOperationType.Search)]
        [AuthorizeRoles(nameof(SystemUserType.Admin), nameof(SystemUserType.BankAdmin), nameof(SystemUserType.BankMerchantsAdministrator), nameof(SystemUserType.AccountingAdmin), nameof(SystemUserType.Merchant), nameof(SystemUserType.AggregatorMerchantAdmin), nameof(SystemUserType.AggregatorAccountAdmin))]

        public ActionResult FetchMerchantBatchs(MerchantBatchesViewModel model)
        {
            //*** Data AUTh

            var req1 = new FetchMerchantReq { MerchantRefId = Convert.ToInt32(model.MerchantRefId) };

            // The merchant is loaded first so CheckDataAuth can compare its bank with the user;
            // this runs on the posted MerchantRefId, before any TempData values replace the model.
            var res1 = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, req1);

            CheckDataAuth(res1.Merchant.BankId,
                Convert.ToInt32(model.MerchantRefId), null, null);

            // Saved batch search values replace the model after the access check, so the search
            // below uses the saved MerchantRefId.
            if (TempData["BatchSearchValues"] != null)
            {
                model = (MerchantBatchesViewModel)TempData["BatchSearchValues"];
            }
            //Transform form inserted data to Transform class
            var req = new SearchMerchantBatchsReq();
            if (CurrentUser.Profile.BankId != null)
                req.BankId = CurrentUser.Profile.BankId ?? 0;
            req.MerchantRefId = Convert.ToInt32(model.MerchantRefId);


            if (model.BatchId > 0)
                req.BatchId = Convert.ToDecimal(model.BatchId);
            if (model.NodeId > 0)
                req.NodeId = Convert.ToInt32(model.NodeId);

            // Export requests every batch from offset 0, while the grid uses the same page
            // arithmetic as Index.
            if (model.IsForExport)
            {
                req.DisplayStart = 0;
                req.DisplayLength = int.MaxValue;
            }
            else
            {
                req.DisplayLength = PortalConstants.GridDisplayLength;
                req.DisplayStart = ((req.DisplayLength) * model.grid_page) - req.DisplayLength;
            }
            // Sort order is fixed with the highest Id first, whatever the grid posts.
            req.SortCol = "Id";
            req.SortDir = "Desc";

            var result = SecureExecute(MerchantManagementHelper.Instance.DoMerchantBatchSearch, req);

            //Construct Result data
            model.MerchantBatches = result.MerchantBatchs;
            model.ItemsCount = result.TotalCount;
            model.CurrentPage = model.grid_page;
            var terminallist = new List<Lookup>();
            List<SelectListItem> terminalitems = new List<SelectListItem>();

            var fetchterminallistreq = new FetchLookupReq
            {
                Entity = LookupEntities.TerminalsSearchByMerchantId,
            };
            fetchterminallistreq.MerchantRefId = Convert.ToInt32(model.MerchantRefId);
            var fetchterminallistres = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchterminallistreq);
            // The terminal combo box is only built when the lookup response is not null; otherwise
            // TerminalComboBoxModel is left as it was.
            if (fetchterminallistres != null)
            {
                terminallist = fetchterminallistres.Lookup;

                // The terminal whose value matches the current NodeId is preselected, so a
                // filtered page keeps its choice.
                terminalitems = terminallist.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value, Selected = x.Value == Convert.ToString(model.NodeId) });

                var terminallistcodelist = new ComboBoxModel();
                terminallistcodelist.ControlId = ControlPropertyConstants.NodeId;
                terminallistcodelist.Label = ControlPropertyConstants.TerminalNodeLabel;
                terminallistcodelist.PlaceHolder = ControlPropertyConstants.TerminalNodelacehoder;
                terminallistcodelist.Items = terminalitems;
                model.TerminalComboBoxModel = terminallistcodelist;
            }
            if (Request.IsAjaxRequest())
            {
                // Export is only honoured on AJAX requests, which get a JSON array of seven
                // columns per batch. A non-AJAX export renders the full view with all rows.
                if (model.IsForExport)
                {
                    var exportlist = from h in model.MerchantBatches
                                     select new
                                     {
                                         h.Id,
                                         h.MerchantId,
                                         h.TerminalId,
                                         h.BatchId,
                                         h.Status,
                                         h.OpenDate,
                                         h.CloseDate
                                     };

                    return Json((exportlist), JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return PartialView("_BatchesViewAllRecords", model);
                }
            }
            else
            {
                // Non-AJAX requests render the BatchesIndex view rather than the view named after
                // the action.
                return View("BatchesIndex", model);
            }
        }




        #endregion Fetch Functions
    }
}
