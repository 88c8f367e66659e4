/*
 * Serves the terminal management screens: a paged, filterable terminal search that can also
 * export, merchant lookup as JSON, soft deletion, a details popup and the deploy form. Index turns
 * the filter model into a SearchTerminalReq, narrows it to the user's bank and aggregator
 * merchant, calls the terminal service through SecureExecute and fills dropdown lookups unless
 * exporting. DeleteRecord hands the caller's filters and any save error to Index through TempData
 * across its redirect. DeleteRecord and DetailsRecord both fetch the terminal, reject a missing
 * terminal or merchant list, and call CheckDataAuth with the returned bank id before using it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Portal.Areas.TerminalManagement.ViewModels;
using Common.DbPropertyLayer;
using Portal.Models;
using CTMS.Constants;
using Portal.Base;
using Common.Message.TerminalMessages;
using CommunicationHelper;
using Common.Constants;
using AdvancedAuditing.Models;
using Common.Message.LookupMessages;
using Portal.Controllers;
using Common.Exceptions;
using Resources;
using Common.Message.MerchantMessages;
using Common.Message;
using System.Web.Script.Serialization;
using Framework.Definitions;

namespace Portal.Areas.TerminalManagement.Controllers
{
    [AuthorizeRoles(new[] { "Admin", "BankAdmin", "BankMerchantsAdministrator", "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Bank" })]
    public partial class TerminalsController : BaseController
    {
        #region Public
        // Renders the full page, the grid partial for Ajax refreshes, or a JSON export link when
        // IsForExport is set.
        [Audit(OperationType = Common.Constants.Enums.OperationType.ISS, AuditingLevel = 2), AuthorizeRoles(new[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "BankMerchantsAdministrator", "BankAdmin", "Bank", "Admin" })]
        public ActionResult Index(TerminalsFilteringViewModel model)
        {
            // A message stored under the controller's type name by DeleteRecord when a save fails
            // is shown here; TempData keeps it for exactly one following request.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[this.GetType().ToString()])))
                ViewBag.Error = TempData[this.GetType().ToString()];

            // Filters saved by DeleteRecord replace the whole bound model, so query values sent
            // with the redirect are ignored when they exist.
            if (TempData["SearchValues"] != null)
                model = (TerminalsFilteringViewModel)TempData["SearchValues"];

            SearchTerminalReq request = new SearchTerminalReq() { DisplayLength = model.DispalyLength };
            // grid_page is 1-based, so page 3 with 10 rows gives 30 - 10 = 20 rows skipped, and
            // page 1 gives 0.
            request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
            request.SortCol = model.grid_column;
            request.SortDir = model.grid_dir.ToString();

            // A bank user's own bank always wins over the posted BankId; only users without a
            // profile bank can filter by bank, and only with a positive id.
            if (CurrentUser.Profile.BankId != null)
                request.BankId = CurrentUser.Profile.BankId;
            else if (model.BankId != null && model.BankId > 0)
                request.BankId = model.BankId;

            // Values 1 and 2 match the UpdateList options below; 0 ("Select...") or any other
            // value leaves IsUpdated unset so both states are returned.
            switch (model.IsUpdated)
            {
                case 1:
                    request.IsUpdated = true;
                    break;
                case 2:
                    request.IsUpdated = false;
                    break;
            }

            if (model.merchantRefID > 0)
                request.MerchantRefId = model.merchantRefID;

            if (model.MerchantBranchId > 0)
                request.MerchantBranchId = model.MerchantBranchId;

            request.BulkTerminalMasterId = model.BulkTerminalMasterId;

            if (model.TerminalTypeId > 0)
                request.TerminalTypeId = model.TerminalTypeId;

            if (!string.IsNullOrEmpty(model.TerminalSerial))
                request.TerminalSerial = model.TerminalSerial;

            // The filter's TerminalRefId is sent as the service's NodeId.
            if(model.TerminalRefId > 0)
                request.NodeId = model.TerminalRefId;

            if (model.TerminalId > 0)
                request.TerminalId = model.TerminalId;

            if (model.LastUpdate != null)
                request.LastUpdate = model.LastUpdate;

            if (model.CreationDateFrom != null)
                request.CreationDateFrom = model.CreationDateFrom;

            if (model.CreationDateTo != null)
                request.CreationDateTo = model.CreationDateTo;

            if (!string.IsNullOrWhiteSpace(model.AcquirerMerchantID))
                request.AcquirerId = model.AcquirerMerchantID;

            if (!string.IsNullOrWhiteSpace(model.TerminalName))
                request.TerminalName = model.TerminalName;

            if (model.IsForExport)
            {
                // An export asks for every matching row in a single page starting at row 0.
                request.DisplayLength = Int32.MaxValue;
                request.DisplayStart = 0;
            }
            // Aggregator and bank-merchants admins are limited to their own merchant as
            // aggregator, but only when their profile has a MerchantRefId; otherwise no aggregator
            // filter is added.
            if (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin
                || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                if (CurrentUser.Profile.MerchantRefId.HasValue)
                {
                    request.AggregatorId = CurrentUser.Profile.MerchantRefId;
                }
            }

            request.IsForExport = model.IsForExport;
            var result = SecureExecute<SearchTerminalReq, SearchTerminalRes>(TerminalManagementHelper.Instance.SearchTerminal, request);

            // On a null result the grid, count and page stay unset and the view renders without
            // rows.
            if (result != null)
            {
                model.Terminals = result.TerminalsGrid;
                model.ItemsCount = result.TotalCount;
                model.CurrentPage = model.grid_page;
            }

            // Lookups are needed only to render the page, so an export skips these service calls.
            if (!model.IsForExport)
            {
                #region Lookups


                var terminalTypes = LookupManagementHelper.Instance.GetLookup(LookupEntities.TERMINAL_TYPES, null, true, false, "Select...", null);
                // Types are ordered by their Value before the "Select..." entry with value 0 is
                // placed at the top.
                terminalTypes = terminalTypes.OrderBy(l => l.Value).ToList();

                model.TerminalTypeList = new List<SelectListItem>();
                model.TerminalTypeList.AddRange(terminalTypes.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value
                }));
                model.TerminalTypeList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });


                model.UpdateList = new List<SelectListItem>
                {
                    new SelectListItem() { Text = "Select...", Value = "0" },
                    new SelectListItem() { Text = "Not Updated", Value = "2" },
                    new SelectListItem() { Text = "Updated", Value = "1" }
                };

                #region Bank Lookup
                // The bank dropdown is loaded for every user, including bank users whose search
                // was already fixed to their own bank above.
                List<Lookup> BankItems = LookupManagementHelper.Instance.GetLookup(LookupEntities.BANK, null, true, true, "Select...", "0");
                List<SelectListItem> list = BankItems.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value
                });
                model.BankList = list;

                #endregion Bank Lookup


                #endregion
                #region Lookups Initialization
                // The branch dropdown starts empty and is filled only when a merchant is chosen.
                model.MerchantBranchModel = new ComboBoxModel()
                {
                    ControlId = ControlPropertyConstants.MerchantBranchId,
                    Label = ControlPropertyConstants.MerchantBranchLabel,
                    Items = new List<SelectListItem>(),
                };

                if (model.merchantRefID > 0)
                {
                    var request2 = new FetchAllMerchantBranchReq();
                              request2.MerchantRefId =(int) model.merchantRefID;
                   
                    FetchAllMerchantBranchRes result2 = SecureExecute<FetchAllMerchantBranchReq, FetchAllMerchantBranchRes>(MerchantManagementHelper.Instance.GetAllMerchantBranches, request2);
                    // Branches are sorted by name and use their Id as the option value, matching
                    // the MerchantBranchId filter.
                    if (result2.MerchantBranches != null && result2.MerchantBranches.Any())
                    {
                        model.MerchantBranchModel.Items = result2.MerchantBranches.OrderBy(b => b.Name).ToList().ConvertAll(e => new SelectListItem()
                        {
                            Text = e.Name,
                            Value = e.Id.ToString()
                        });
                    }

                }
              #endregion
            }


            if (model.IsForExport)
            {
                // The export succeeds only if the service reported Success and returned a
                // non-blank file URL, which GetExportFileUrl turns into the link sent back.
                if (result != null && result.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(result.ExportFileUrl))
                {
                    return Json(new {Data = GetExportFileUrl(result.ExportFileUrl) ,Success = true }, JsonRequestBehavior.AllowGet);
                }
                return Json(new {Success = false }, JsonRequestBehavior.AllowGet);

            }

            // Grid paging and sorting come as Ajax calls and replace only the records partial.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecords", model);
            }
            else
            {
                return View(model);
            } 
        }

        // Returns Success false with an empty Merchant when none is found, so the client always
        // gets a Merchant object in the JSON.
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult GetMerchantDetails(int merchantRefId)
        {
            Merchant merchant = new Merchant();
            FetchMerchantReq request = new FetchMerchantReq()
            {
                MerchantRefId = merchantRefId,
                AggregatorServices = true
            };

            FetchMerchantRes response = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant, request);
            if (response.Merchant == null)
                return Json(new { Success = false, Merchant = merchant }, JsonRequestBehavior.AllowGet);

            merchant = response.Merchant;
            return Json(new { Success = true, Merchant = merchant }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region delete Terminal

        // Deletes softly: the fetched terminal is saved back with IsDeleted set, keeping its
        // primary merchant link.
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteID, string searchValues)
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            TerminalsFilteringViewModel model = new TerminalsFilteringViewModel();
            if (!String.IsNullOrWhiteSpace(searchValues))
            {
                // "Select..." placeholder texts are removed from the serialized filter before
                // deserializing, so those fields arrive empty.
                model = jsSerializer.Deserialize<TerminalsFilteringViewModel>(searchValues.Replace(@"Select...", string.Empty));
            }

            // Stored so the Index call after either redirect below shows the same search the user
            // had.
            TempData["SearchValues"] = model;

            FetchTerminalReq request = new FetchTerminalReq() { NodeId = deleteID, IncludeAllowedMerchants = true };
            FetchTerminalRes response = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, request);

            // A terminal the service marks as not deletable is left unchanged, and the user goes
            // back to Index with the merchant, branch and acquirer filters in the route.
            if (!response.CanBeDeleted)
            {
                TempData["Error"] = "Can't delete this web terminal, to delete it disable PayLink option on it's merchant";
                return RedirectToAction("Index", new { merchantRefID = model.merchantRefID.ToString(), MerchantBranchId = model.MerchantBranchId.ToString(), AcquirerMerchantID = model.AcquirerMerchantID });
            }

            Terminal terminal = response.Terminal;
            if (terminal == null || response.TerminalMerchants == null)
            {
                // A missing terminal or merchant list stops the delete before any authorization
                // check or change.
                throw new DataNotFoundException();
            }
            // The bank check runs before IsDeleted is set, so a terminal from another bank is
            // never saved.
            CheckDataAuth(response.BankId);

            terminal.IsDeleted = true;

            SaveTerminalReq terminalrequest = new SaveTerminalReq()
            {

                Terminal = terminal
            };
            // When one of the terminal's merchants is flagged primary, its id goes with the save
            // request; otherwise PrimaryMerchantRefId stays unset.
            TerminalMerchantDetails primaryMerchant = response.TerminalMerchants.FirstOrDefault(m => m.IsPrimary);
            if (primaryMerchant != null)
            {
                terminalrequest.PrimaryMerchantRefId = primaryMerchant.MerchantRefId;
            }
            var saveResponse = SecureExecute(TerminalManagementHelper.Instance.SaveTerminal, terminalrequest);
            // On failure the current ViewBag.Error is stored under the controller's type name, the
            // key Index reads into ViewBag.Error.
            if (saveResponse.Success == Framework.Definitions.SuccessEnum.Fail)
            {
                TempData[this.GetType().ToString()] = ViewBag.Error;
            }

            // No route values are passed; Index rebuilds the filters from
            // TempData["SearchValues"].
            return RedirectToAction("Index");
        }
        #endregion delete Terminal
        #region Terminal details
        /// <summary>
        /// Details the record.
        /// </summary>
        /// <param name="nodeId">The identifier.</param>
        /// <returns></returns>
        [AuthorizeRoles(new[] { "Bank", "Admin" }), Audit(OperationType = Common.Constants.Enums.OperationType.DTL, AuditingLevel = 2)]
        public ActionResult DetailsRecord(int nodeId)
        {
            // IsFromDetails is set only here, unlike the fetch in DeleteRecord.
            FetchTerminalReq request = new FetchTerminalReq() { NodeId = nodeId, IncludeAllowedMerchants = true, IsFromDetails = true };
            FetchTerminalRes response = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, request);



            Terminal terminal = response.Terminal;
            if (terminal == null || response.TerminalMerchants == null)
            {
                throw new DataNotFoundException();
            }
            // The bank check comes before any terminal data is placed in the model.
            CheckDataAuth(response.BankId);

            DetailsTerminalViewModel model = new DetailsTerminalViewModel()
            {
                Terminal = terminal,
                TerminalMerchants = response.TerminalMerchants,
                BankName = response.BankName,
                BankID = response.BankId,
                TerminalSerial = response.TerminalSerial,
                TerminalTemplateName = response.TerminalTemplateName,
                ApplicationVersionName = response.AppName,
                TerminalTypeName = ((TerminalTypes)terminal.TerminalTypeId.GetValueOrDefault()).ToString(),
                TerminalEmail = response.TerminalEmail,
                CanBeDeleted = response.CanBeDeleted,
                MeezaId = response.MeezaId,
                TerminalStatusName = response.TerminalStatusName,
                PrimaryMerchantName = response.PrimaryMerchantName,
                MerchantBranchsName = response.MerchantBranchsName,
                DigitalQrTerminals = response.DigiQRTerminalName
            };
            // The vPOS configuration is shown only when the resource environment string exactly
            // matches the production name.
            if (Resources.PortalResource.Environment.Equals(EnvironmentName.ProductionEnv.ToString()))
            {
                model.vposTerminalConfig = response.vposTerminalConfig;
            }

            // The mVisa account is attached only for MPOS smart terminals that have mVisa enabled.
            if (model.Terminal.TerminalTypeId == (int)TerminalTypes.MPOSSmart && model.Terminal.IsMVisa)
            {
                model.TerminalmVisaAccount = response.TerminalmVisaAccount;
            }
            return PartialView("_Details", model);


        }
        #endregion Terminal details
        #region Deploy Terminal
        // Builds a new terminal with a fresh id from GetNewTerminalId, mVisa and Tahweel enabled,
        // and the bank id of a bank user or null for others.
        [AuthorizeRoles(new[] { "BankMerchantsAdministrator", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "BankAdmin", "Admin" })]
        public ActionResult DeployTerminal()
        {
            long? bankID = null;
            if (CurrentUser.Profile.BankId != null) //Bank User
            {
                bankID = CurrentUser.Profile.BankId;
            }

            DeployTerminalViewModel model = new DeployTerminalViewModel()
            {
                Terminal = new Terminal()
                {
                    TerminalId = GetNewTerminalId(),
                    IsMVisa = true,
                    IsTahweel = true,
                    BankId = bankID
                }
            };

            // Lookups are filled for the user's bank, the two enabled flags and the profile's
            // merchant ref id, which may be null.
            FillLookups(model, bankID, model.Terminal.IsTahweel, model.Terminal.IsMVisa, false, CurrentUser.Profile.MerchantRefId);

            // Unlike DetailsRecord, this environment check ignores case.
            if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.ProductionEnv.ToString().ToUpper())
            {
                model.VposTerminalConfig = new VposTerminalConfig();
                // For a user without a bank, GetValueOrDefault passes 0 as the bank id.
                model.VposTerminalConfig.LinkedAppName = GetLinkedAppNameConfParameter(CurrentUser.Profile.BankId.GetValueOrDefault());
            }

            return View(model);
        }
        #endregion Deploy Terminal
    }
}
