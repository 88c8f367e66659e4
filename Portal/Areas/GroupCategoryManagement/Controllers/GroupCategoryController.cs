/*
 * Serves the admin pages for the signed-in user's bank groups: listing groups, adding or editing a
 * group, assigning merchant category codes and configuring a group's payment gateway accounts.
 * Each action builds a request, sends it through SecureExecute to a BankManagementHelper call and
 * maps the response onto a view model. Save actions turn service errors into model errors and show
 * the form again, or redirect to Index on success. CyberSourceAccount credentials are decrypted
 * with RC4DataEncryption when loaded and encrypted before saving, so the form holds plain values
 * and the service gets encrypted ones.
 */
using Portal.Base;

namespace Portal.Areas.GroupCategoryManagement.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using Common.DbPropertyLayer;
    using Common.Message.GroupCategoryCodeMessages;
    using CommunicationHelper;
    using Portal.Areas.GroupCategoryManagement.ViewModel;
    using Framework.Definitions;
    using Common.Constants;
    using SOLRANEX.Security;
    using Common.Message.LookupMessages;

    /// <summary>
    /// Every request below takes its bank from CurrentUser.Profile.BankId. A user with no bank id
    /// sends 0, because GetValueOrDefault is used throughout.
    /// </summary>
    [Authorize(Roles = "BankMerchantsAdministrator")]
    public class GroupCategoryController : BaseController
    {
        /// <summary>
        /// A null response leaves BankGroups null, so the Index view then gets a model with no
        /// group list.
        /// </summary>
        public ActionResult Index()
        {
            var viewModel = new BankGroupsViewModel();
            var req = new FetchBankGroupsReq
            {
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault()
            };
            var res = this.SecureExecute(BankManagementHelper.Instance.FetchBankGroups, req);
            if (res != null)
            {
                viewModel.BankGroups = res.BankGroups;
            }
            return View(viewModel);
        }

        /// <summary>
        /// The same form handles both add and edit. GroupId comes back from the form as the GET
        /// Create action set it, and Create shows 0 for a new group.
        /// </summary>
        [HttpPost]
        public ActionResult Create(AddBankGroupViewModel model)
        {
            var req = new SaveGroupReq
            {
                GroupId = model.GroupId,
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                GroupName = model.GroupName,
                AutoSettlementDays = model.AutoSettelmentDays
            };

            var res = this.SecureExecute(BankManagementHelper.Instance.SaveBankGroup, req);
            if (res.Success != OperationResult.Success)
            {
                // Each service error is added under the key "*", so it appears in the form's
                // summary and not against a field. The posted values are shown again unchanged.
                foreach (var error in res.Errors)
                {
                    ModelState.AddModelError("*", error);
                }
                return View("Create", model);
            }
            return RedirectToAction("Index");
        }

        [HttpGet]
        public ActionResult Create(int groupId)
        {
            if (groupId <= 0)
            {
                return View("Create", new AddBankGroupViewModel());
            }

            var req = new FetchGroupDataReq
            {
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                GroupId = groupId
            };

            var res = this.SecureExecute(BankManagementHelper.Instance.FetchGroupData, req);
            // GroupId comes from the route, not the response, so the POST that follows targets the
            // same group.
            return View("Create", new AddBankGroupViewModel
            {
                GroupId = groupId,
                GroupName = res.GroupName,
                AutoSettelmentDays = res.AutoSettlementDays
            });
        }

        #region Fetch
        /// <summary>
        /// Builds two lists for a picker. Codes already in the group start with IsSelected true,
        /// and codes that can be added start with IsSelected false. Both show "Id - CatName", so Id
        /// 12 with CatName "Food" shows as "12 - Food". groupName is echoed from the query string
        /// and is not fetched.
        /// </summary>
        [HttpGet]
        public ActionResult GroupCategoryCodes(int groupId, string groupName)
        {
            var fetchGroupCodesRequest = new FetchGroupCodesReq
            {
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                GroupId = groupId
            };

            var fetchCategoryCodesResponse = this.SecureExecute(BankManagementHelper.Instance.FetchGroupCodes,
                fetchGroupCodesRequest);
            var viewModel = new GroupCodesViewModel();

            viewModel.GroupId = groupId;
            viewModel.BankCategoryCodes = fetchCategoryCodesResponse.BankGroupCategoryCodes.ConvertAll(c =>
               new CategoryCodesOrder()
               {
                   Id = c.Id,
                   CatName = c.CatName,
                   DisplayedCatName = c.Id + " - " + c.CatName,
                   IsSelected = true
               }
           );

            viewModel.CategoryCodes = fetchCategoryCodesResponse.MerchantCategoryCodes.ConvertAll(c =>
               new CategoryCodesOrder()
               {
                   Id = c.Id,
                   DisplayedCatName = c.Id + " - " + c.CatName,
                   CatName = c.CatName,
                   IsSelected = false
               }
           );
            viewModel.GroupName = groupName;

            return View("GroupCategoryCodes", viewModel);
        }
        #endregion

        [HttpPost]
        public ActionResult SaveGroupCategoryCodes(List<int> selectedIds, long groupId)
        {
            var fetchGroupCodesRequest = new SaveGroupCodesReq
            {
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                GroupCodesIds = selectedIds,
                GroupId = groupId
            };

            var fetchCategoryCodesResponse = this.SecureExecute(BankManagementHelper.Instance.SaveGroupCodes,
                fetchGroupCodesRequest);

            if (fetchCategoryCodesResponse == null)
                return Json(new { success = false, error = "Unknown Error" });

            if (fetchCategoryCodesResponse.Success != OperationResult.Success)
            {
                var joinedErrors = string.Join(",", fetchCategoryCodesResponse.Errors.Select(c => c));
                return Json(new { success = false, error = joinedErrors });
            }
            return Json(new { result = true });

        }

        [HttpGet]
        public ActionResult CreateGroupAccounts(int groupId, string groupName)
        {
            GroupAccountsViewModel viewModel = new GroupAccountsViewModel();

            var req = new FetchGroupAccountsReq { GroupId = groupId, CurrentUserBankId = CurrentUser.Profile.BankId.GetValueOrDefault() };
            var res = this.SecureExecute(BankManagementHelper.Instance.FetchGroupAccounts, req);
            if (res.Success != OperationResult.Success)
            {
                foreach (var error in res.Errors)
                {
                    ModelState.AddModelError("*", error);
                }

                return View("CreateGroupAccounts", viewModel);

            }
            if (res != null)
            {
                // The stored CyberSource fields are trimmed and decrypted one by one. A blank or
                // whitespace-only field becomes null and is never passed to DecryptData. The
                // response object is changed in place before it is handed to the view model.
                if (res.CyberSourceAccount != null)
                {
                    viewModel.IsCyberSource = true;
                    res.CyberSourceAccount.KeyId = !string.IsNullOrWhiteSpace(res.CyberSourceAccount.KeyId) ? RC4DataEncryption.DecryptData(res.CyberSourceAccount.KeyId.Trim()) : null;
                    res.CyberSourceAccount.MerchantId = !string.IsNullOrWhiteSpace(res.CyberSourceAccount.MerchantId) ? RC4DataEncryption.DecryptData(res.CyberSourceAccount.MerchantId.Trim()) : null;
                    res.CyberSourceAccount.SecretKey = !string.IsNullOrWhiteSpace(res.CyberSourceAccount.SecretKey) ? RC4DataEncryption.DecryptData(res.CyberSourceAccount.SecretKey.Trim()) : null;
                    viewModel.CyberSourceAccount = res.CyberSourceAccount;
                }
                // A MiGS or MPGS account that is present only switches its flag on, so the view
                // shows that section. Its fields are passed through without decryption.
                if (res.MiGSAccount != null)
                {
                    viewModel.IsMIGS = true;
                    viewModel.MiGSAccount = res.MiGSAccount;
                }
                if (res.MPGSAccount != null)
                {
                    viewModel.IsMPGS = true;
                    viewModel.MPGSAccount = res.MPGSAccount;
                }
                // Currencies are sorted by DisplayName for the dropdown. If the lookup returns no
                // list, Currencies stays null.
                var reqCurrency = new FetchLookupReq
                {
                    Entity = LookupEntities.Currencies
                };

                var resCurrency = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, reqCurrency);
                if (resCurrency.Lookup != null)
                {
                    viewModel.Currencies = resCurrency.Lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem
                    {
                        Text = x.DisplayName,
                        Value = x.Value,
                    });
                }
                // Only the two card-holder options are offered here. NoneTokenization is set on
                // save from IsTokenized, not chosen from the list.
                viewModel.TokenizationTypeList = new List<SelectListItem>();
                viewModel.TokenizationTypeList.Add(new SelectListItem { Text = TokenizationType.WithCardHolderName.ToString(), Value = Convert.ToString((int)(TokenizationType.WithCardHolderName)) });
                viewModel.TokenizationTypeList.Add(new SelectListItem { Text = TokenizationType.WithoutCardHolderName.ToString(), Value = Convert.ToString((int)(TokenizationType.WithoutCardHolderName)) });

                viewModel.Id = res.Id;
                viewModel.EnForce3DS = res.EnForce3DS;
                // A group with no stored tokenization type shows WithCardHolderName as the
                // selected option.
                viewModel.TokenizationType = res.TokenizationType == null ? (int)TokenizationType.WithCardHolderName : res.TokenizationType;
                // Pay link is shown as enabled only if InvoiceCloudEnable is also true. For
                // example, InvoiceCloudEnable false with PayLinkEnabled true shows false. The POST
                // applies the same AND rule.
                viewModel.PayLinkEnabled = res.InvoiceCloudEnable && res.PayLinkEnabled;
                viewModel.IsTokenized = res.IsTokenized;
                viewModel.InvoiceCloudEnable = res.InvoiceCloudEnable;
                viewModel.SettlementCurrency = res.SettlementCurrency;
                viewModel.MomopayEnable = res.MomopayEnable;
                viewModel.Is3ds2 = res.Is3ds2;
                viewModel.NotifyURL = res.NotifyURL;
            }

            viewModel.GroupId = groupId;
            viewModel.GroupName = groupName;
            return PartialView("CreateGroupAccounts", viewModel);

        }
        [HttpPost]
        public ActionResult CreateGroupAccounts(GroupAccountsViewModel model)
        {
            var req = new SaveGroupAccountsReq
            {
                GroupId = model.GroupId,
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                Id = model.Id,
                TokenizationType = model.IsTokenized == true ? model.TokenizationType : (int)TokenizationType.NoneTokenization,
                PayLinkEnabled = (model.InvoiceCloudEnable && model.PayLinkEnabled),
                EnForce3DS = model.EnForce3DS,
                IsTokenized = model.IsTokenized,
                InvoiceCloudEnable = model.InvoiceCloudEnable,
                SettlementCurrency = model.SettlementCurrency,
                MomopayEnable = model.MomopayEnable,
                NotifyURL = model.NotifyURL
            };
            // Credentials are sent only when the CyberSource box is ticked and the account was
            // bound. Each non-blank field is trimmed and encrypted, and blank fields become null.
            // The model's own account object is changed in place.
            if (model.IsCyberSource && model.CyberSourceAccount != null)
            {
                model.CyberSourceAccount.KeyId = !string.IsNullOrWhiteSpace(model.CyberSourceAccount.KeyId) ? RC4DataEncryption.EncryptData(model.CyberSourceAccount.KeyId.Trim()) : null;
                model.CyberSourceAccount.MerchantId = !string.IsNullOrWhiteSpace(model.CyberSourceAccount.MerchantId) ? RC4DataEncryption.EncryptData(model.CyberSourceAccount.MerchantId.Trim()) : null;
                model.CyberSourceAccount.SecretKey = !string.IsNullOrWhiteSpace(model.CyberSourceAccount.SecretKey) ? RC4DataEncryption.EncryptData(model.CyberSourceAccount.SecretKey.Trim()) : null;
                // Ignoring DM forces the call-DM-with-transaction option off, so the request never
                // has both set.
                if(model.CyberSourceAccount.IsIgnoreDM)
                    model.CyberSourceAccount.IsCallDMwithTxn = false;
                req.CyberSourceAccount = model.CyberSourceAccount;
            }
            // A gateway whose box is unticked is not copied into the request, even if its fields
            // were posted.
            if (model.IsMIGS && model.MiGSAccount != null)
            {
                req.MiGSAccount = model.MiGSAccount;
            }
            if (model.IsMPGS && model.MPGSAccount != null)
            {
                req.MPGSAccount = model.MPGSAccount;
            }
            // On failure the errors go under "*" and the full view is shown again with the posted
            // model. On success the action redirects to Index.
            var res = this.SecureExecute(BankManagementHelper.Instance.SaveGroupAccounts, req);
            if (res.Success != OperationResult.Success)
            {
                foreach (var error in res.Errors)
                {
                    ModelState.AddModelError("*", error);
                }

                return View("CreateGroupAccounts", model);

            }
            return RedirectToAction("Index");
        }
    }
}
