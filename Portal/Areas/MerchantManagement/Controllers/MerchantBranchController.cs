/*
 * Serves the merchant branch management screens: a searchable, pageable and exportable list, a
 * details popup, a create/edit form, a soft delete, and JSON endpoints that feed the form's
 * duplicate check and its merchant and city dropdowns. Index builds a SearchMerchantBranchReq from
 * the grid model plus the signed-in user's bank and aggregator scope, then renders the full view,
 * the AJAX grid partial or an export link. Create (GET) and the failure paths of Create (POST)
 * rebuild the same dropdowns (banks, merchants, notification methods, login types, countries,
 * cities) before rendering the _Update partial. DeleteRecord and a successful Create (POST) store
 * the user's search criteria in TempData["SearchValues"], and the next Index request reads them
 * back together with the TempData Success and Info messages. DeleteRecord, Details and the edit
 * paths of both Create actions pass the fetched branch's stored bank and merchant ids to
 * CheckDataAuth before using it.
 */
namespace Portal.Areas.MerchantManagement.Controllers
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;
    using CommunicationHelper;
    using Resources;
    using Common.Constants;
    using Common.Message.MerchantMessages;
    using Common.DbPropertyLayer;
    using Common.Message;
    using CTMS.Helper.HtmlHelpers;
    using CTMS.Constants;
    using Portal.Areas.MerchantManagement.ViewModels;
    using Portal.Models;
    using Common.Message.LookupMessages;
    using System.Linq;
    using Framework.Definitions;
    using Newtonsoft.Json;
    using Common.Exceptions;

    #endregion Using Directives

    /// <summary>
    /// The class-level role list admits six roles, including Merchant; the action-level list on
    /// Index applies on top of it and leaves out Merchant, while the other actions carry only this
    /// class list.
    /// </summary>
    [AuthorizeRoles("Admin",
                    "BankAdmin",
                    "BankMerchantsAdministrator",
                    "Merchant",
                    "AggregatorMerchantAdmin",
                    "AggregatorAccountAdmin")]
    public class MerchantBranchController : Base.BaseController
    {
        #region Actions

        #region Index

        /// <summary>
        /// Show all merchant branches.
        /// </summary>
        /// <returns></returns>
        [AdvancedAuditing.Models.Audit(AuditingLevel = 2, OperationType = -1)]
        [AuthorizeRoles("Admin",
                        "BankAdmin",
                        "BankMerchantsAdministrator",
                       "AggregatorMerchantAdmin",
                    "AggregatorAccountAdmin")]
        public ActionResult Index(MerchantBranchesViewModel model)
        {
            #region Save search values in tempdata retrieved from Details, Delete

            // When DeleteRecord or a successful Create has just run, the criteria it saved replace
            // whatever was bound from the request, so the grid reopens on the same search; reading
            // TempData here consumes the entry.
            if (TempData["SearchValues"] != null)
            {
                model = (MerchantBranchesViewModel)TempData["SearchValues"];
            }

            #endregion

            #region Messages

            // Messages left in TempData by Create (POST) move to ViewBag for this render only.
            if (TempData["Success"] != null) ViewBag.Success = TempData["Success"];
            if (TempData["Info"] != null) ViewBag.Info = TempData["Info"];
            #endregion

            // A bound model carries the search fields and the grid's paging and sorting state; the
            // else branch only creates an empty model when nothing was bound.
            if (model != null)   // searching/ Sorting or pagination operation is performed.
            {
                long merchantRefId;
                // MerchantRefId goes through its string form, and when that text does not parse
                // (for example an empty value) TryParse leaves merchantRefId at 0.
                long.TryParse(model.MerchantRefId.ToString(), out merchantRefId);

                // Blank name or code are sent as null rather than as empty or whitespace strings.
                var request = new SearchMerchantBranchReq
                {
                    Name = !string.IsNullOrWhiteSpace(model.Name) ? model.Name : null,
                    Code = !string.IsNullOrWhiteSpace(model.Code) ? model.Code : null,
                    MerchantRefId = merchantRefId
                };

                #region PageInformation

                request.DisplayLength = PortalConstants.GridDisplayLength;
                // Converts the 1-based grid page into a zero-based row offset, start = length ×
                // page − length; with a length of 10, page 1 gives 0 and page 3 gives 20.
                request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
                request.SortCol = !string.IsNullOrWhiteSpace(model.grid_column) ? model.grid_column : "Id";
                // Sorting defaults to Id descending, and the posted direction is used only when a
                // sort column was posted as well.
                request.SortDir = !string.IsNullOrWhiteSpace(model.grid_column) ? model.grid_dir.ToString() : "desc";

                // An export ignores paging and asks for every matching row from row 0, with
                // int.MaxValue as the page size.
                if (model.IsForExport)
                {
                    request.DisplayLength = int.MaxValue;
                    request.DisplayStart = 0;
                }

                #endregion PageInformation

                #region Merchant Branch Status                

                // Status dropdown values map to the IsDeleted filter below: 0 (Select...) sends
                // null, 1 (Deleted) sends true, 2 (Available) sends false.
                var statusList = new List<SelectListItem>();
                statusList.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
                statusList.Insert(1, new SelectListItem { Text = "Deleted", Value = "1" });
                statusList.Insert(2, new SelectListItem { Text = "Available", Value = "2" });

                // The status list is rebuilt on every search, so each re-rendered view has its
                // options.
                model.MerchantBranchStatusList = statusList;

                if (model.MerchantBranchStatus == 1)
                {
                    request.IsDeleted = true;
                }
                else if (model.MerchantBranchStatus == 2)
                {
                    request.IsDeleted = false;
                }
                else
                {
                    // Any status other than 1 or 2, including the default 0, leaves IsDeleted
                    // null.
                    request.IsDeleted = null;
                }

                #endregion Merchant Branch Status

                // The bank filter comes only from the signed-in user's profile, never from the
                // posted model; users without a profile bank leave BankId unset.
                if (CurrentUser.Profile.BankId.HasValue)
                {
                    request.BankId = CurrentUser.Profile.BankId.HasValue ? CurrentUser.Profile.BankId.Value : 0;
                }
                // AggregatorMerchantAdmin, PgPartnerAdmin and PwcAdmin users who have a merchant
                // reference in their profile send that reference as AggregatorId.
                if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.PgPartnerAdmin || CurrentUser.UserType == SystemUserType.PwcAdmin) && CurrentUser.Profile.MerchantRefId.HasValue)
                {
                    request.AggregatorId = CurrentUser.Profile.MerchantRefId;
                }

                request.IsForExport = model.IsForExport;
                var res = SecureExecute(MerchantManagementHelper.Instance.DoMerchantBranchSearch, request);

                #region set response values into model

                // A null response leaves MerchantBranches and ItemsCount as they were bound.
                if (res != null)
                {
                    model.MerchantBranches = res.MerchantBranches;
                    model.ItemsCount = res.TotalCount;
                    // CurrentPage echoes the requested page for the grid's pager.
                    model.CurrentPage = model.grid_page;
                }

                #endregion

                if (model.IsForExport)
                {
                    // An export succeeds only with a non-null response flagged SuccessEnum.True
                    // and a non-blank ExportFileUrl, and the client then gets the link built by
                    // GetExportFileUrl; in every other case it gets isSuccess false.
                    if (res != null && res.Success == SuccessEnum.True && !string.IsNullOrWhiteSpace(res.ExportFileUrl))
                    {
                        return Json(new { url = GetExportFileUrl(res.ExportFileUrl), isSuccess = true }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { isSuccess = false }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // Paging, sorting and searching from the grid arrive as AJAX and get only the
                    // _ViewAllRecords partial; a normal request gets the whole page.
                    if (Request.IsAjaxRequest())
                    {
                        return PartialView("_ViewAllRecords", model);
                    }

                    // For listing one time
                    return View(model);
                }
            }
            else   // Initial request from Menu
            {
                if (model == null) model = new MerchantBranchesViewModel();

                return View(model);
            }
        }


        #region Help Methods

        /// <summary>
        /// Builds the merchant dropdown for the create/edit form. The signed-in user's profile
        /// bank, when present, replaces bankId, so the argument matters only for users without a
        /// bank.
        /// </summary>
        private List<SelectListItem> GetMerchantList(long bankId = 0, bool addFirstItem = false)
        {

            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }


            var merchants = new List<SelectListItem>();

            List<Lookup> lookup = new List<Lookup>();

            // Aggregator-type users with a merchant reference get the AggregatorBankMerchant
            // lookup scoped to their own reference; all other users get the Merchants lookup for
            // the bank. A null lookup leaves the list empty.
            if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.PgPartnerAdmin || CurrentUser.UserType == SystemUserType.PwcAdmin) && CurrentUser.Profile.MerchantRefId.HasValue)
            {
                lookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.AggregatorBankMerchant, bankId, true, false, "Select...", null, null, null, SupportChannel.All, CurrentUser.Profile.MerchantRefId);
            }
            else
            {
                lookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.Merchants, bankId, true, false, "Select...");
            }

            if (lookup != null)
            {
                merchants = lookup.ConvertSelectList(null);
            }

            if (addFirstItem)
            {
                merchants.Insert(0, new SelectListItem { Text = "Select...", Value = string.Empty });
            }

            return merchants;
        }


        #endregion

        #endregion Index

        #region Delete

        /// <summary>
        /// Delete record
        /// </summary>
        /// <param name="recordId"></param>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int recordId, string searchValues)
        {
            #region Save Search Values

            // Soft-deletes one branch. The grid's search state is saved first so the redirect to
            // Index reopens the same search; then the branch is fetched, passed through
            // CheckDataAuth and saved back as a copy with IsDeleted true.
            var model = new MerchantBranchesViewModel();
            if (!string.IsNullOrWhiteSpace(searchValues))
            {
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The literal Select... placeholder text is stripped from the JSON before
                // deserializing, so dropdowns left on the placeholder bind as empty strings
                // instead of that label.
                model = ser.Deserialize<MerchantBranchesViewModel>(searchValues.Replace("Select...", ""));
            }
            TempData["SearchValues"] = model;

            #endregion Save Search Values

            var fetchMerchantReq = new FetchMerchantBranchReq()
            {
                MerchantBranchId = recordId,
                FetchType = FetchMerchantBranchType.ById
            };
            var fetchResult = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, fetchMerchantReq);
            // The check uses the stored branch's bank and merchant ids, not any posted value.
            CheckDataAuth(fetchResult.MerchantBranch.BankId, fetchResult.MerchantBranch.MerchantRefId);

            // The save request is rebuilt from the fetched fields listed here; UpdateDate and
            // DeletionDate take the server's local time.
            var request = new SaveMerchantBranchReq
            {
                MerchantBranch = new MerchantBranch
                {
                    Id = fetchResult.MerchantBranch.Id,
                    Address = fetchResult.MerchantBranch.Address,
                    Name = fetchResult.MerchantBranch.Name,
                    Code = fetchResult.MerchantBranch.Code,
                    InsertionDate = fetchResult.MerchantBranch.InsertionDate,
                    UpdateDate = DateTime.Now,
                    MerchantRefId = fetchResult.MerchantBranch.MerchantRefId,
                    IsDeleted = true,
                    DeletionDate = DateTime.Now
                }
            };

            var res = SecureExecute(MerchantManagementHelper.Instance.DoSaveMerchantBranch, request);

            // ViewBag.Error is read after the save. When it holds text, it is copied to TempData
            // and the redirect carries the saved merchant filter; otherwise Index is reached with
            // no route values. Both paths restore the search from TempData.
            if (!string.IsNullOrWhiteSpace(ViewBag.Error))
            {
                TempData["Error"] = ViewBag.Error;
                return RedirectToAction("Index", new { merchantRefId = model.MerchantRefId });
            }
            else
            {
                return RedirectToAction("Index");
            }
        }

        #endregion Delete

        #region Details

        /// <summary>
        /// Returns the read-only _Details partial for one branch after CheckDataAuth on its stored
        /// bank and merchant. CanRefund on the view model becomes true only when the branch's
        /// nullable flag is set and true; null or false leaves the model default.
        /// </summary>
        public ActionResult Details(long editId)
        {
            var request = new FetchMerchantBranchReq()
            {
                MerchantBranchId = editId,
                FetchType = FetchMerchantBranchType.ById
            };
            var res = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, request);
            CheckDataAuth(res.MerchantBranch.BankId, res.MerchantBranch.MerchantRefId);

            var model = new MerchantBranchViewModel();
            if (editId > -1)
            {
                model.MerchantBranch = res.MerchantBranch;

                if (res.MerchantBranch.CanRefund.HasValue && res.MerchantBranch.CanRefund.Value)
                {
                    model.CanRefund = true;
                }
            }
            return PartialView("_Details", model);
        }

        #endregion

        /// <summary>
        /// Prepares the _Update partial for both new and existing branches. An editId of -1 or
        /// lower starts a new branch; any other value loads that branch, checks data rights and
        /// takes its bank and merchant as the form's selection. The merchant list is built for the
        /// user's profile bank, or for the branch's bank when it has one.
        /// </summary>
        public ActionResult Create(int editId)
        {
            var model = new MerchantBranchViewModel();
            long bankId = 0;
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }

            if (editId > -1)
            {
                var request = new FetchMerchantBranchReq()
                {
                    MerchantBranchId = editId,
                    FetchType = FetchMerchantBranchType.ById
                };
                var res = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, request);
                CheckDataAuth(res.MerchantBranch.BankId, res.MerchantBranch.MerchantRefId);
                model.MerchantBranch = res.MerchantBranch;

                // A branch with a positive BankId overrides bankId here, but GetMerchantList still
                // substitutes the user's profile bank when the profile has one.
                if (model.MerchantBranch != null && model.MerchantBranch.BankId > 0)
                {
                    model.BankId = model.MerchantBranch.BankId;
                    bankId = model.MerchantBranch.BankId;
                    model.MerchantId = model.MerchantBranch.MerchantRefId;
                }

                if (model.MerchantBranch.CanRefund.HasValue && model.MerchantBranch.CanRefund.Value)
                {
                    model.CanRefund = model.MerchantBranch.CanRefund.Value;
                }
            }
            else
            {
                // A new branch gets only InsertionDate, set to now; its other fields keep their
                // defaults.
                model.MerchantBranch = new SearchMerchantBranch
                {
                    InsertionDate = DateTime.Now
                };
            }
            // For a branch tied to a merchant, the merchant label is built as
            // MerchantId-MerchantName from the merchant record, or left empty when the fetch
            // returns null.
            if (model.MerchantBranch.MerchantRefId > 0)
            {
                var fetchMerchantReq = new FetchMerchantReq()
                {
                    MerchantRefId = model.MerchantBranch.MerchantRefId
                };
                var fetchResult = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, fetchMerchantReq);
                ViewBag.MerchantName = fetchResult != null ? $"{fetchResult.Merchant.MerchantId}-{fetchResult.Merchant.MerchantName}" : string.Empty;

            }

            #region Fetch Banks
            // Only Admin users get a bank dropdown.
            if (CurrentUser.UserType == SystemUserType.Admin)
            {
                model.BankList = GetBankList();
            }
            #endregion
            model.MerchantList = GetMerchantList(bankId);
            model.NotificationMethod = new List<SelectListItem>();
            // Notification method defaults to 1, and the options come from
            // NotificationMethod.MethodData with the key as value and the text as label.
            model.NotificationId = 1;
            foreach (var item in NotificationMethod.MethodData)
            {
                model.NotificationMethod.Add(new SelectListItem { Text = item.Value, Value = item.Key.ToString() });
            }

            #region Merchant Branch Portal Login Name Types
            // Login name type options: 0 is Mobile, 1 is UserName.
            var merchantPortalLoginNameTypes = new List<SelectListItem>();
            merchantPortalLoginNameTypes.Insert(0, new SelectListItem { Text = "Mobile", Value = "0" });
            merchantPortalLoginNameTypes.Insert(1, new SelectListItem { Text = "UserName", Value = "1" });

            model.PortalLoginType = merchantPortalLoginNameTypes;
            #endregion Merchant Branch Portal Login Name Types

            #region Merchant Branch Country

            var countriesList = new List<Lookup>();
            var lookupReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Countries
            };
            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, lookupReq);

            if (response.Lookup != null)
            {
                // Countries are sorted by display name before binding.
                countriesList = response.Lookup.OrderBy(l => l.DisplayName).ToList();
            }

            ComboBoxModel comboBoxModel = new ComboBoxModel();
            comboBoxModel.ControlId = ControlPropertyConstants.MerchantCountryId;
            comboBoxModel.Label = ControlPropertyConstants.MerchantCountryLabel;
            comboBoxModel.PlaceHolder = ControlPropertyConstants.MerchantCountry;
            comboBoxModel.ControlName = ControlPropertyConstants.MerchantCountry;
            comboBoxModel.IsRequired = true;

            SelectList countries;

            // A positive CountryId keeps its selection. Otherwise the default country is found by
            // display name: LibyaDefaultCountry when the IsLibya resource reads "true" in any
            // letter case, else DefaultCountry. Its value is written back to CountryId so the city
            // lookup below uses it. If that name is missing, nothing is selected and CountryId
            // keeps its old value.
            if (model.CountryId > 0 && model.CountryId.HasValue)
            {
                countries = new SelectList(countriesList, "Value", "DisplayName", model.CountryId);
            }
            else
            {
                var countryLookup = Resources.PortalResource.IsLibya.ToLower() == "true" ? countriesList.FirstOrDefault(w => w.DisplayName == PortalConstants.LibyaDefaultCountry) : countriesList.FirstOrDefault(w => w.DisplayName == PortalConstants.DefaultCountry);

                if (countryLookup != null)
                {

                    model.CountryId = Convert.ToInt32(countryLookup.Value);
                    countries = new SelectList(countriesList, "Value", "DisplayName", countryLookup.Value);

                }
                else
                {
                    countries = new SelectList(countriesList, "Value", "DisplayName");
                }
            }

            comboBoxModel.Items = countries.ToList<SelectListItem>();

            model.CountryList = comboBoxModel;

            #endregion Merchant Branch Country
            #region Merchant Branch City
            var cityList = new List<Lookup>();
            // Cities are fetched only when CountryId has a value; with no country the city list
            // stays empty.
            if (model.CountryId.HasValue)
            {
                var branchesReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.Cities,
                    CountryId = model.CountryId.Value
                };
                var branchesRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, branchesReq);

                if (branchesRes.Lookup != null)
                {
                    cityList = branchesRes.Lookup.OrderBy(l => l.DisplayName).ToList();
                }
            }

            ComboBoxModel merchantBranchCityComboBoxModel = new ComboBoxModel();
            merchantBranchCityComboBoxModel.ControlId = ControlPropertyConstants.MerchantCityId;
            merchantBranchCityComboBoxModel.Label = ControlPropertyConstants.MerchantCityLabel;
            merchantBranchCityComboBoxModel.PlaceHolder = ControlPropertyConstants.MerchantBranchCity;
            merchantBranchCityComboBoxModel.ControlName = ControlPropertyConstants.MerchantBranchCity;
            merchantBranchCityComboBoxModel.IsRequired = false;

            // The branch's StateCityId preselects its city, and a value not in the list selects
            // nothing.
            SelectList cities = new SelectList(cityList, "Value", "DisplayName", model.MerchantBranch.StateCityId);

            merchantBranchCityComboBoxModel.Items = cities.ToList<SelectListItem>();

            model.CityList = merchantBranchCityComboBoxModel;
            #endregion Merchant Branch City
            return PartialView("_Update", model);
        }

        /// <summary>
        /// Returns the Banks lookup as dropdown items. The lookup's first-element arguments ask for
        /// a Select... entry with an empty value.
        /// </summary>
        private List<SelectListItem> GetBankList()
        {
            #region Bank
            var banks = LookupManagementHelper.Instance.GetLookup(LookupEntities.Banks, isFirstElementSelectString: true, firstElementSelectString: "Select...", firstElementValue: "");
            var bankList = banks.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
            bankList = bankList.ToList();
            #endregion Bank
            return bankList;
        }

        /// <summary>
        /// Rebuilds the country and city dropdowns for a model re-rendered after a failed save,
        /// with the same default-country rule as the inline code in Create. Unlike that code, the
        /// country list is always built with CountryId as the selected value, even when no default
        /// country was found.
        /// </summary>
        private void SetCountryAndCityLists(MerchantBranchViewModel model)
        {
            var countriesList = new List<Lookup>();
            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, new FetchLookupReq() { Entity = LookupEntities.Countries });
            if (response.Lookup != null)
            {
                countriesList = response.Lookup.OrderBy(l => l.DisplayName).ToList();
            }
            // True when CountryId is null or at most 0, because a lifted comparison with null is
            // false.
            if (!(model.CountryId > 0))
            {
                var countryLookup = Resources.PortalResource.IsLibya.ToLower() == "true" ? countriesList.FirstOrDefault(w => w.DisplayName == PortalConstants.LibyaDefaultCountry) : countriesList.FirstOrDefault(w => w.DisplayName == PortalConstants.DefaultCountry);
                if (countryLookup != null)
                {
                    model.CountryId = Convert.ToInt32(countryLookup.Value);
                }
            }
            model.CountryList = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.MerchantCountryId,
                Label = ControlPropertyConstants.MerchantCountryLabel,
                PlaceHolder = ControlPropertyConstants.MerchantCountry,
                ControlName = ControlPropertyConstants.MerchantCountry,
                IsRequired = true,
                Items = new SelectList(countriesList, "Value", "DisplayName", model.CountryId).ToList<SelectListItem>()
            };

            var cityList = new List<Lookup>();
            if (model.CountryId.HasValue)
            {
                var citiesRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, new FetchLookupReq() { Entity = LookupEntities.Cities, CountryId = model.CountryId.Value });
                if (citiesRes.Lookup != null)
                {
                    cityList = citiesRes.Lookup.OrderBy(l => l.DisplayName).ToList();
                }
            }
            model.CityList = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.MerchantCityId,
                Label = ControlPropertyConstants.MerchantCityLabel,
                PlaceHolder = ControlPropertyConstants.MerchantBranchCity,
                ControlName = ControlPropertyConstants.MerchantBranchCity,
                IsRequired = false,
                Items = new SelectList(cityList, "Value", "DisplayName", model.MerchantBranch.StateCityId).ToList<SelectListItem>()
            };
        }

        #region Create

        /// <summary>
        /// Saves a new or edited branch posted from _Update. An invalid model re-renders the form
        /// with its dropdowns rebuilt. A valid model is checked against data rights and saved; on
        /// failure the form is re-rendered with the service errors, and on success the response is
        /// a script that reloads the page so Index shows the result and restores the saved search.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(MerchantBranchViewModel model, string searchValues)
        {
            // Notification options are rebuilt first because both re-render paths below return
            // _Update without setting them again.
            model.NotificationMethod = new List<SelectListItem>();
            foreach (var item in NotificationMethod.MethodData)
            {
                model.NotificationMethod.Add(new SelectListItem { Text = item.Value, Value = item.Key.ToString() });
            }
            if (!ModelState.IsValid)
            {
                long bankId = 0;
                if (model.BankId != null)
                {
                    bankId = model.BankId.Value;
                }
                // PwcAgent and BranchAgent users use their profile bank for the merchant list,
                // whatever BankId was posted.
                if (CurrentUser.UserType == SystemUserType.PwcAgent ||
                   CurrentUser.UserType == SystemUserType.BranchAgent)
                {
                    bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
                }

                var merchantPortalLoginNameTypes = new List<SelectListItem>();
                merchantPortalLoginNameTypes.Insert(0, new SelectListItem { Text = "Mobile", Value = "0" });
                merchantPortalLoginNameTypes.Insert(1, new SelectListItem { Text = "UserName", Value = "1" });

                model.PortalLoginType = merchantPortalLoginNameTypes;


                #region Fetch Banks
                if (CurrentUser.UserType == SystemUserType.Admin)
                {
                    model.BankList = GetBankList();
                }
                #endregion
                model.MerchantList = GetMerchantList(bankId);

                #region Merchant Branch Country

                var countriesList = new List<Lookup>();
                var lookupReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.Countries
                };
                var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, lookupReq);

                if (response.Lookup != null)
                {
                    countriesList = response.Lookup.OrderBy(l => l.DisplayName).ToList();
                }

                ComboBoxModel comboBoxModel = new ComboBoxModel();
                comboBoxModel.ControlId = ControlPropertyConstants.MerchantCountryId;
                comboBoxModel.Label = ControlPropertyConstants.MerchantCountryLabel;
                comboBoxModel.PlaceHolder = ControlPropertyConstants.MerchantCountry;
                comboBoxModel.ControlName = ControlPropertyConstants.MerchantCountry;
                comboBoxModel.IsRequired = true;

                SelectList countries;

                // Same default-country rule as Create (GET): a positive posted CountryId is kept;
                // otherwise the IsLibya resource flag picks the default by display name and writes
                // it back to CountryId.
                if (model.CountryId > 0 && model.CountryId.HasValue)
                {
                    countries = new SelectList(countriesList, "Value", "DisplayName", model.CountryId);
                }
                else
                {
                    var countryLookup = Resources.PortalResource.IsLibya.ToLower() == "true" ? countriesList.FirstOrDefault(w => w.DisplayName == PortalConstants.LibyaDefaultCountry) : countriesList.FirstOrDefault(w => w.DisplayName == PortalConstants.DefaultCountry);

                    if (countryLookup != null)
                    {

                        model.CountryId = Convert.ToInt32(countryLookup.Value);
                        countries = new SelectList(countriesList, "Value", "DisplayName", countryLookup.Value);

                    }
                    else
                    {
                        countries = new SelectList(countriesList, "Value", "DisplayName");
                    }
                }

                comboBoxModel.Items = countries.ToList<SelectListItem>();

                model.CountryList = comboBoxModel;

                #endregion Merchant Branch Country
                #region Merchant Branch City
                var cityList = new List<Lookup>();
                // Cities are looked up for the posted or defaulted country, and the posted
                // StateCityId stays selected.
                if (model.CountryId.HasValue)
                {
                    var branchesReq = new FetchLookupReq()
                    {
                        Entity = LookupEntities.Cities,
                        CountryId = model.CountryId.Value
                    };
                    var branchesRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, branchesReq);

                    if (branchesRes.Lookup != null)
                    {
                        cityList = branchesRes.Lookup.OrderBy(l => l.DisplayName).ToList();
                    }
                }

                ComboBoxModel merchantBranchCityComboBoxModel = new ComboBoxModel();
                merchantBranchCityComboBoxModel.ControlId = ControlPropertyConstants.MerchantCityId;
                merchantBranchCityComboBoxModel.Label = ControlPropertyConstants.MerchantCityLabel;
                merchantBranchCityComboBoxModel.PlaceHolder = ControlPropertyConstants.MerchantBranchCity;
                merchantBranchCityComboBoxModel.ControlName = ControlPropertyConstants.MerchantBranchCity;
                merchantBranchCityComboBoxModel.IsRequired = false;

                SelectList cities = new SelectList(cityList, "Value", "DisplayName", model.MerchantBranch.StateCityId);

                merchantBranchCityComboBoxModel.Items = cities.ToList<SelectListItem>();

                model.CityList = merchantBranchCityComboBoxModel;
                #endregion Merchant Branch City
                return PartialView("_Update", model);

            }
            else
            {
                var modelsearchValues = new MerchantBranchesViewModel();
                // Search criteria are parsed now but stored in TempData only after the save, just
                // before the reload.
                if (!string.IsNullOrWhiteSpace(searchValues))
                {
                    var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                    modelsearchValues = ser.Deserialize<MerchantBranchesViewModel>(searchValues.Replace("Select...", ""));
                }

                if (model != null)
                {
                    // A merchant picked in the dropdown (MerchantId) replaces the MerchantRefId
                    // carried inside MerchantBranch.
                    if (model.MerchantId > 0)
                    {
                        model.MerchantBranch.MerchantRefId = model.MerchantId.Value;
                    }
                    // The target merchant's own bank and merchant ids are passed to CheckDataAuth
                    // before the branch is attached to it.
                    if (model.MerchantBranch.MerchantRefId > 0)
                    {
                        var fetchMerchantReq = new FetchMerchantReq()
                        {
                            MerchantRefId = model.MerchantBranch.MerchantRefId
                        };
                        var fetchResult = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, fetchMerchantReq);
                        CheckDataAuth(fetchResult.Merchant.BankId, fetchResult.Merchant.MerchantRefId);
                    }
                    // For an edit, the branch as stored, not as posted, is fetched and its bank
                    // and merchant passed to CheckDataAuth. The check therefore covers the current
                    // owner here and, above, the newly chosen merchant.
                    if (model.MerchantBranch.Id > 0)
                    {
                        var request = new FetchMerchantBranchReq()
                        {
                            MerchantBranchId = model.MerchantBranch.Id,
                            FetchType = FetchMerchantBranchType.ById
                        };
                        var branchRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, request);
                        CheckDataAuth(branchRes.MerchantBranch.BankId, branchRes.MerchantBranch.MerchantRefId);
                    }
                    // The entity is rebuilt from the posted fields. UpdateDate is always the
                    // current time, while InsertionDate and IsDeleted come from the form.
                    var req = new SaveMerchantBranchReq
                    {
                        MerchantBranch = new MerchantBranch
                        {
                            Id = model.MerchantBranch.Id,
                            Code = model.MerchantBranch.Code,
                            Name = model.MerchantBranch.Name,
                            Address = model.MerchantBranch.Address,
                            InsertionDate = model.MerchantBranch.InsertionDate,
                            UpdateDate = DateTime.Now,
                            MerchantRefId = model.MerchantBranch.MerchantRefId,
                            IsDeleted = model.MerchantBranch.IsDeleted,
                            CanRefund = model.CanRefund,
                            StateCityId = model.MerchantBranch.StateCityId
                        }
                    };
                    // Only a new branch (Id 0) carries the branch user fields, and an empty or
                    // null user name falls back to the phone number.
                    if (req.MerchantBranch.Id == 0)
                    {
                        req.MerchantBranchFullName = model.MerchantBranchFullName;
                        req.MerchantBranchNotificationMethod = model.NotificationId;
                        req.MerchantBranchUserEmail = model.MerchantBranchUserEmail;
                        req.MerchantBranchUserPhone = model.MerchantBranchUserPhone;
                        req.MerchantBranchUserName = string.IsNullOrEmpty(model.MerchantBranchUserName) ? model.MerchantBranchUserPhone : model.MerchantBranchUserName;

                    }
                    if (req.MerchantBranch != null)
                        ConvertToSafeHtmlFragment(typeof(MerchantBranch), req.MerchantBranch);
                    if (req != null)
                        ConvertToSafeHtmlFragment(typeof(SaveMerchantBranchReq), req);

                    var res = SecureExecute(MerchantManagementHelper.Instance.DoSaveMerchantBranch, req);
                    // On SuccessEnum.False the form is re-rendered with every dropdown rebuilt.
                    // Each message in res.Errors is added as a model-level error under an empty
                    // key, so a validation summary shows them.
                    if (res.Success == SuccessEnum.False)
                    {
                        long bankId = 0;
                        if (model.BankId != null)
                        {
                            bankId = model.BankId.Value;
                        }
                        if (CurrentUser.UserType == SystemUserType.PwcAgent ||
                            CurrentUser.UserType == SystemUserType.BranchAgent)
                        {
                            bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
                        }

                        var merchantPortalLoginNameTypes = new List<SelectListItem>();
                        merchantPortalLoginNameTypes.Insert(0, new SelectListItem { Text = "Mobile", Value = "0" });
                        merchantPortalLoginNameTypes.Insert(1, new SelectListItem { Text = "UserName", Value = "1" });

                        model.PortalLoginType = merchantPortalLoginNameTypes;

                        #region Fetch Banks
                        if (CurrentUser.UserType == SystemUserType.Admin)
                        {
                            model.BankList = GetBankList();
                        }
                        #endregion
                        model.MerchantList = GetMerchantList(bankId);
                        // Country and city lists come from the helper here, whereas the
                        // invalid-model branch above builds them inline.
                        SetCountryAndCityLists(model);
                        if (res.Errors != null && res.Errors.Any())
                        {
                            foreach (string error in res.Errors)
                            {
                                ModelState.AddModelError("", error);
                            }
                        }
                        return PartialView("_Update", model);
                    }
                    else
                    {
                        // When IsRegisterUser has a value, it picks the message. False sets Info.
                        // True sets Success, worded as done for Admin users and, for other users,
                        // as a request submitted for approval with its PipelineId.
                        if (res.IsRegisterUser.HasValue)
                        {
                            if (res.IsRegisterUser.Value)
                            {
                                if (CurrentUser.UserType == SystemUserType.Admin)
                                {
                                    TempData["Success"] = "Successfully Register User.";
                                }
                                else
                                {
                                    TempData["Success"] = $"Your request have been submitted for approval, Pipeline ID {res.PipelineId.Value}";
                                }
                            }
                            else
                            {
                                TempData["Info"] = "Error in Register User";
                            }
                        }
                    }
                }
                // Reached after a successful save, or when no model was bound. The search criteria
                // go to TempData and the browser is told to reload, so the next Index request
                // restores the grid and shows the TempData message.
                TempData["SearchValues"] = modelsearchValues;
                var script = new JavaScriptResult { Script = "window.location.reload();" };
                return script;
            }
        }
        #endregion Create

        /// <summary>
        /// Checks if Branch. Code or Branch Name Exists with the Same Merchant 
        /// </summary>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="merchantRefId"></param>
        /// <param name="merchantBranchId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckMerchantBranchCodeOrName(string code, string name, int? merchantRefId, int merchantBranchId = 0)
        {
            // Checks that a branch's code and name are unique within one merchant, answering the
            // form's client-side check as JSON. A missing or non-positive merchant id fails at
            // once. Each non-blank value is looked up under that merchant, by code and then by
            // name.
            string errorMsg = string.Empty;
            if (merchantRefId == null || merchantRefId <= 0)
            {
                errorMsg = "Please select merchant of the branch!";
                return Json(new { isSuccess = false, errorMessage = errorMsg });
            }

            bool isFoundByCode = false;
            bool isFoundByName = false;

            if (!string.IsNullOrWhiteSpace(code))
            {
                var request = new FetchMerchantBranchReq
                {
                    MerchantBranchCode = code,
                    MerchantRefId = merchantRefId.Value,
                    FetchType = FetchMerchantBranchType.ByCode
                };

                var response = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, request);

                if (response.MerchantBranch != null)
                {
                    // merchantBranchId 0 means a new branch, so any match is a clash. When editing
                    // branch 7, a match on branch 7 itself is ignored, but a match on branch 9 is
                    // a clash.
                    if (merchantBranchId == 0 || (merchantBranchId != response.MerchantBranch.Id)) isFoundByCode = true;
                }
            }

            if (!string.IsNullOrWhiteSpace(name))
            {
                var request = new FetchMerchantBranchReq
                {
                    MerchantBranchName = name,
                    MerchantRefId = merchantRefId.Value,
                    FetchType = FetchMerchantBranchType.ByName
                };

                var response = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, request);


                if (response.MerchantBranch != null)
                {
                    if (merchantBranchId == 0 || (merchantBranchId != response.MerchantBranch.Id)) isFoundByName = true;
                }
            }

            // A code clash is reported ahead of a name clash, and only one message is returned.
            if (isFoundByCode == true)
            {
                errorMsg = "This merchant branch Code already exists with this merchant!";
                return Json(new { isSuccess = false, errorMessage = errorMsg });
            }
            else if (isFoundByName == true)
            {
                errorMsg = "This merchant branch name already exists with this merchant!";
                return Json(new { isSuccess = false, errorMessage = errorMsg });
            }
            else
            {
                return Json(new { isSuccess = true, errorMessage = string.Empty });
            }
        }

        /// <summary>
        /// Get Bank's Merchant
        /// </summary>
        /// <param name="bankId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(long? bankId, string searchTxt, int? merchantRefId)
        {
            // A profile bank overrides the posted bankId.
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            var merchants = new List<SelectListItem>();

            List<Lookup> lookup = new List<Lookup>();
            // With a merchantRefId, the lookup runs without a bank and is then narrowed to entries
            // whose value equals that id as text. Without one, the search text filters the
            // merchant lookup chosen below.
            if (merchantRefId.HasValue)
            {
                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants, null, true, false, "Select...", null, null, null, SupportChannel.All, merchantRefId);
                lookup = lookup.Where(s => s.Value == merchantRefId.ToString()).ToList();
            }
            else
            {
                // Aggregator-type users with a merchant reference search the
                // AggregatorBankMerchant lookup under their own reference; other users search
                // Merchants for the bank.
                if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.PgPartnerAdmin || CurrentUser.UserType == SystemUserType.PwcAdmin) && CurrentUser.Profile.MerchantRefId.HasValue)
                {
                    lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.AggregatorBankMerchant, bankId, true, false, "Select...", null, null, null, SupportChannel.All, CurrentUser.Profile.MerchantRefId, serachExpression: searchTxt);
                }
                else
                {
                    lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants, bankId, true, false, "Select...", serachExpression: searchTxt);
                }
            }
            merchants = lookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var jsonR = new { isSuccess = true, Merchants = merchants };
            // Data is already a JSON string from Newtonsoft, so JsonResult encodes it again as a
            // JSON string value and the client has to parse it a second time. MaxJsonLength
            // int.MaxValue lets large merchant lists through.
            return new JsonResult { Data = JsonConvert.SerializeObject((object)jsonR), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }
        /// <summary>
        /// Gets the cities of a country
        /// </summary>
        /// <param name="countryId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetCountryCities(long countryId)
        {
            // Returns a country's cities sorted by name, with a Select... item of empty value
            // always first. isSuccess is false only when the lookup comes back null, and then the
            // list holds just that placeholder.
            var cities = new List<SelectListItem>();
            var isSuccess = false;

            var request = new FetchLookupReq()
            {
                Entity = LookupEntities.Cities,
                CountryId = countryId
            };

            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, request);
            if (response.Lookup != null)
            {
                cities = response.Lookup.OrderBy(l => l.DisplayName)
                                         .ToList()
                                         .ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                isSuccess = true;
            }
            cities.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            return Json(new { isSuccess = isSuccess, cities = cities }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Gets Merchant
        /// </summary>
        /// <param name="bankId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAllMerchant(string searchTxt, int? bankId, int? merchantRefId)
        {
            // Follows the same flow as GetBankMerchants but takes an int bank id. A profile bank
            // is cast to int and overrides the posted value, and the nullable int is widened to
            // long? for the lookup calls.
            var merchants = new List<SelectListItem>();
            var lookup = new List<Lookup>();
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = (int)CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            // With a merchantRefId, the lookup ignores the bank and is narrowed to entries whose
            // value equals that id as text.
            if (merchantRefId.HasValue)
            {
                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants, null, true, false, "Select...", null, null, null, SupportChannel.All, merchantRefId);
                lookup = lookup.Where(s => s.Value == merchantRefId.ToString()).ToList();
            }
            else
            {
                // Aggregator-type users with a merchant reference search their own
                // AggregatorBankMerchant scope; everyone else searches Merchants, for the bank
                // when one is known.
                if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.PgPartnerAdmin || CurrentUser.UserType == SystemUserType.PwcAdmin) && CurrentUser.Profile.MerchantRefId.HasValue)
                {
                    lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.AggregatorBankMerchant, bankId == null ? default(long?) : bankId, true, false, "Select...", serachExpression: searchTxt, merchantRefId: CurrentUser.Profile.MerchantRefId);
                }
                else
                {
                    lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants, bankId == null ? default(long?) : bankId, true, false, "Select...", serachExpression: searchTxt);
                }

            }
            merchants = lookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var jsonR = new { isSuccess = true, Merchants = merchants };
            return new JsonResult { Data = JsonConvert.SerializeObject((object)jsonR), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }

        #endregion Actions
    }
}
