/*
 * Serves the portal's user-management screens: searching and exporting users, a user status
 * report, and registering, editing, displaying, activating, marking deleted and resetting
 * passwords for users. It also has JSON lookup endpoints that fill merchant, terminal and branch
 * drop-downs. Each action maps view-model input onto a request object, sends it through
 * SecureExecute to a management helper, and turns the reply into a view, partial view, JSON or
 * redirect. Access is narrowed in layers: role attributes on the class and actions, CheckDataAuth
 * on the target's bank and merchant, IsAuth or CheckUserRolesAuth on the target's role, and
 * GetPermissionForCurrentUser for which roles the caller may see or create. Search filters survive
 * redirects through TempData["SearchValues"], which the state-changing actions fill and ViewUsers
 * or ViewUsersStatus read on the next request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Portal.Base;
using SOLRANEX.Security;
using Common.Message.UserMessages;
using Gma.QrCodeNet.Encoding;
using AdvancedAuditing.Models;
using Common.Constants;
using System.Drawing.Imaging;
using System.IO;
using Framework.Definitions;
using CommunicationHelper;
using Portal.Models;
using Newtonsoft.Json;
using DataAnnotationsExtensions;
using Common.DbPropertyLayer;
using CTMS.Helper;
using Portal.Resources;
using Common.Message.LookupMessages;
using Framework.Definitions.Transform;
using CTMS.Constants;
using Common.Message.TerminalMessages;
using Common.Message.MerchantMessages;
using Portal.Areas.UserManagement.ViewModels;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using Common.Exceptions;

namespace Portal.Areas.UserManagement.Controllers
{
    /// <summary>
    /// This class-level role list applies to every action; most actions add their own narrower
    /// AuthorizeRoles list on top. A few lookup actions add only a plain Authorize.
    /// </summary>
    [AuthorizeRoles(new string[] {"Approver","Admin", "BankAdmin", "BankUsersAdministrator", "MerchantSupervisor",
        "BankMerchantsAdministrator", "Bank", "BankAuditor", "Merchant"
        , "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "AggregatorAccountAdmin", "BankAggregatorApprover","BankHelpDesk","AggregatorCallCenter"})]
    public class UserController : BaseController
    {
        // One cryptographic generator shared by every instance of the controller. NextSecureInt is
        // its only reader, and GeneratePin and GeneratePassword reach it through that method.
        private static readonly RandomNumberGenerator secureRandom = RandomNumberGenerator.Create();

        // The role list below differs from the class list: it adds RALTERIXUsersAdmin and leaves
        // out Approver, Bank, BankAuditor, Merchant and BankAggregatorApprover.
        [OverrideAuthorization] // the users' administrators HomeController lands here too (ViewUsers only)
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator","MerchantSupervisor",
            "BankMerchantsAdministrator","BankHelpDesk", "AggregatorMerchantAdmin", "AggregatorAccountAdmin"
            , "AggregatorCallCenter", "RALTERIXUsersAdmin" })]
        [Audit(AuditingLevel = AuditingLevel.ViewLevel,
            OperationType = AuditingOperationTypes.View)]
        public ActionResult ViewUsers(SearchUserViewModel model)
        {
            // DeleteRecord and ResetPassword can store an error message in TempData under this
            // controller's full type name before redirecting; it is shown once here.
            // Convert.ToString turns a missing entry into an empty string, so that case is
            // skipped.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[this.GetType().ToString()])))
            {
                ViewBag.Error = TempData[this.GetType().ToString()];
            }

            // When an earlier POST stored search criteria before redirecting, they replace
            // whatever the query string bound, so the user lands back on the same filtered list.
            if (TempData["SearchValues"] != null)
            {
                model = (SearchUserViewModel)TempData["SearchValues"];
            }

            SystemUserModel systemUserModel = new SystemUserModel(User);

            // DisplayStart is the zero-based offset of the requested page. With 10 rows per page
            // and grid_page 3 it is 10*3-10 = 20, and page 1 gives 0.
            SearchUserReq transform = new SearchUserReq()
            {
                DisplayLength = model.DispalyLength
            ,
                DisplayStart = ((model.DispalyLength) * (model.grid_page)) - model.DispalyLength
            ,
                SortCol = model.grid_column
            ,
                SortDir = model.grid_dir.ToString()
            };
            // A profile without a bank maps to 0. That 0 is only sent for the bank-scoped caller
            // types in the next test.
            long bankId = systemUserModel.Profile.BankId == null ? 0 : systemUserModel.Profile.BankId.Value;
            transform.RequestFromUserType = systemUserModel.UserType.ToString();
            // Bank and aggregator staff are pinned to their own bank whatever BankId they submit.
            // Other types, for example Admin, may filter by a chosen bank, and 0 or no value means
            // no bank filter.
            if ((systemUserModel.UserType == SystemUserType.BankAdmin ||
                systemUserModel.UserType == SystemUserType.BankUsersAdministrator ||
                systemUserModel.UserType == SystemUserType.BankMerchantsAdministrator ||
                systemUserModel.UserType == SystemUserType.Merchant ||
                systemUserModel.UserType == SystemUserType.AggregatorMerchantAdmin ||
                systemUserModel.UserType == SystemUserType.BankHelpDesk ||
                systemUserModel.UserType == SystemUserType.BankAggregatorAdmin ||
                systemUserModel.UserType == SystemUserType.BankAggregatorAccountAdmin) ||
                systemUserModel.UserType == SystemUserType.AggregatorCallCenter)
            {
                transform.BankId = bankId;
            }
            else
            {
                if (model.BankId.HasValue && model.BankId.Value > 0)
                {
                    transform.BankId = model.BankId.Value;
                }
            }

            // Blank text filters are left unset, so the search does not try to match empty
            // strings.
            if (!string.IsNullOrWhiteSpace(model.UserName))
            {
                transform.UserName = model.UserName;
            }

            if (!string.IsNullOrWhiteSpace(model.FullName))
            {
                transform.FullName = model.FullName;
            }

            if (!string.IsNullOrWhiteSpace(model.Email))
            {
                transform.Email = model.Email;
            }

            if (!string.IsNullOrWhiteSpace(model.Phone))
            {
                transform.Phone = model.Phone;
            }

            // Only a true flag is forwarded. Unticking the box leaves IsOnline untouched rather
            // than asking for offline users.
            if (model.isOnlineOnly)
            {
                transform.IsOnline = model.isOnlineOnly;
            }

            if (model.TerminalNodeId.HasValue)
            {
                transform.TerminalNodeId = model.TerminalNodeId.HasValue ? model.TerminalNodeId.Value : 0;
            }

            // Export requests only return JSON, so the two lookup calls that fill the drop-downs
            // are skipped.
            if (!model.IsForExport)
            {
                FillViewUsersLookups(model);
            }

            // The role filter is the lookup value of the chosen role. The placeholder option posts
            // an empty value and is skipped.
            if (!string.IsNullOrWhiteSpace(model.UserRole))
            {
                transform.UserType = model.UserRole;
            }

            // Export ignores paging: offset 0 and int.MaxValue rows ask the search for every
            // matching user.
            if (model.IsForExport)
            {
                transform.DisplayStart = 0;
                transform.DisplayLength = int.MaxValue;
            }

            // A merchant filter is forwarded only when positive; 0 or less means all merchants.
            if (model.MerchantRefId > 0)
                transform.MerchantRefId = model.MerchantRefId;

            // A merchant caller's own merchant reference goes in a separate field.
            // GetValueOrDefault sends 0 when the profile has none.
            if (CurrentUser.UserType == SystemUserType.Merchant)
            {
                transform.MerchantRefIdToGetTerminals = CurrentUser.MerchantRefID.GetValueOrDefault();
            }

            transform.IsDeleted = true;
            // Aggregator-side admins are limited to their own aggregator only when they have not
            // picked a specific merchant. An explicit MerchantRefId filter takes the place of the
            // aggregator scope.
            if ((systemUserModel.UserType == SystemUserType.AggregatorMerchantAdmin || systemUserModel.UserType == SystemUserType.BankAggregatorAdmin || systemUserModel.UserType == SystemUserType.BankAggregatorAccountAdmin) && systemUserModel.MerchantRefID.HasValue
                && !transform.MerchantRefId.HasValue)
            {
                transform.AggregatorId = systemUserModel.MerchantRefID;
            }
            // Call-centre callers are always scoped to the merchant reference on their profile,
            // even when a merchant filter was also chosen.
            if (CurrentUser.UserType == SystemUserType.AggregatorCallCenter)
            {
                transform.AggregatorId = systemUserModel.Profile.MerchantRefId;
            }
            transform.IsForExport = model.IsForExport;

            // DoUserSearch returns one page of rows plus TotalCount, or an ExportFileUrl for
            // exports.
            SearchUserRes response = SecureExecute<SearchUserReq, SearchUserRes>(UserManagementHelper.Instance.DoUserSearch,
                                                transform);

            List<SearchUser> users = new List<SearchUser>();
            // A null response leaves an empty list and ItemsCount unchanged, so the view renders
            // no rows.
            if (response != null && response.Users != null)
            {
                var userPermission = GetPermissionForCurrentUser(false);
                // Rows are filtered again after paging, keeping only role names that
                // GetPermissionForCurrentUser(false) allows. ItemsCount still takes the service's
                // TotalCount, so the pager counts rows from before this filter.
                users = response.Users.Where(s => userPermission.Any(d => d == s.UserType)).ToList();

                model.ItemsCount = response.TotalCount;
            }

            model.Users = users;
            model.CurrentUserId = CurrentUser.Profile.UserId;

            if (model.IsForExport)
            {
                // Success needs a Success status and a non-blank file path. The path goes through
                // GetExportFileUrl before it is returned to the browser.
                if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return Json(new
                    {
                        FileUrl = GetExportFileUrl(response.ExportFileUrl)
                    ,
                        Success = true
                    }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new
                    {
                        Success = false
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            else if (Request.IsAjaxRequest())
            {
                // Grid paging and sorting arrive as AJAX requests and only need the rows partial,
                // not the whole page.
                return PartialView("_ViewAllUserRecords", model);
            }
            else
            {
                // The flag is read once. A value that parses as true sets model.IsRegister and is
                // reset to false. bool.Parse throws if the stored text is neither true nor false,
                // ignoring case.
                object value = TempData["isRegister"];
                if (value != null && bool.Parse(value.ToString()))
                {
                    TempData["isRegister"] = false;
                    model.IsRegister = true;
                }
            }

            return View(model);
        }

        [AuthorizeRoles(new string[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Admin", "BankAdmin", "BankUsersAdministrator", "MerchantSupervisor", "BankMerchantsAdministrator","BankHelpDesk"
        , "AggregatorCallCenter" })]
        public ActionResult ActivateUser(int id, int pageType)
        {

            // Loads the target user so the data check can use the user's stored bank and merchant
            // before the status dialog is built.
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = id
            };

            FetchUserRes resp = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);
            UserProfile userprofile = resp.User;


            // The GET checks only the target's bank and merchant. The role-pair check in IsAuth
            // runs in the POST.
            CheckDataAuth(userprofile.BankId, userprofile.MerchantRefId);
            UserViewModel model = new Portal.Areas.UserManagement.ViewModels.UserViewModel()
            {
                Profile = userprofile
            };

            // The options only offer a change. An Active user sees Select... and InActive, an
            // InActive user sees Select... and Active, and a user in any other status (Locked,
            // say) sees both.
            List<SelectListItem> items = new List<SelectListItem>();
            items.Add(new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });
            if (resp.User.Status != (int)UserStatus.Active)
            {
                items.Add(new SelectListItem()
                {
                    Text = UserStatus.Active.ToString(),
                    Value = ((int)UserStatus.Active).ToString()
                });
            }

            if (!(resp.User.Status == (int)UserStatus.InActive))
            {
                items.Add(new SelectListItem()
                {
                    Text = UserStatus.InActive.ToString(),
                    Value = ((int)UserStatus.InActive).ToString()
                });
            }

            model.UserStatus = items;
            // Records which grid opened the dialog. TempData keeps the value for the following
            // request, so the POST can read it and pick its redirect target.
            TempData["PageType"] = pageType;
            return PartialView("_ActivateUser", model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Admin", "BankAdmin", "BankUsersAdministrator", "MerchantSupervisor", "BankMerchantsAdministrator"
        ,"BankHelpDesk", "AggregatorCallCenter" })]
        public ActionResult ActivateUser(int id, string searchValues, int userStatus)
        {

            // The user is read again from the service rather than taken from the form, so the
            // bank, merchant and role checks use stored values.
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = id
            };

            FetchUserRes resp = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);
            UserProfile user = resp.User;
            CheckDataAuth(user.BankId, user.MerchantRefId);
            // IsAuth adds a role-pair check on top of the bank and merchant check. A false result
            // ends the request with a DataAuthException before any status change is sent.
            var isAuth = IsAuth(user);
            if (!isAuth)
            {
                var msg = String.Format("Data Auth Error - CurrentUser: {0}",
                    CurrentUser.Profile.UserId);
                throw new DataAuthException(msg);
            }

            ActivateUserReq req = new ActivateUserReq()
            {
                Status = userStatus
                ,
                UserId = id
            };

            SecureExecute<ActivateUserReq, ActivateUserRes>(UserManagementHelper.Instance.ActivateUser, req);

            // Reading TempData here uses up the PageType stored by the GET. When it is missing or
            // not "0" or "1", the action falls back to the plain user list.
            if (!string.IsNullOrEmpty(Convert.ToString(TempData["PageType"])))
            {
                string pageType = Convert.ToString(TempData["PageType"]);
                if (pageType == "0")
                {
                    SearchUserViewModel searchUserViewModel = new SearchUserViewModel();
                    if (!string.IsNullOrWhiteSpace(searchValues))
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();

                        // searchValues is the grid's filter state as JSON. The drop-down
                        // placeholder text Select... is stripped so that unselected filters
                        // deserialize as empty strings instead of the placeholder label. The
                        // result is stored for ViewUsers to pick up after the redirect.
                        searchUserViewModel = serializer.Deserialize<SearchUserViewModel>(searchValues.Replace(
                            "Select...", ""));
                    }
                    TempData["SearchValues"] = searchUserViewModel;
                    return RedirectToAction("ViewUsers");
                }
                else if (pageType == "1")
                {
                    // Page type "1" is the status report, whose filters use their own view model
                    // and redirect target.
                    SearchUserStatusViewModel searchUserViewModel = new SearchUserStatusViewModel();
                    if (!string.IsNullOrWhiteSpace(searchValues))
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();

                        searchUserViewModel = serializer.Deserialize<SearchUserStatusViewModel>(searchValues.Replace(
                            "Select...", ""));
                    }
                    TempData["SearchValues"] = searchUserViewModel;
                    return RedirectToAction("ViewUsersStatus");
                }
            }

            return RedirectToAction("ViewUsers");
        }

        // Pairs the caller's type with the target user's stored type. Admin may act on anyone.
        // Each other listed caller type has a set of allowed target types, compared as enum names.
        // Any caller type not listed here, or a target type outside its set, gives false. For
        // example, a BankHelpDesk caller may act on a Merchant but not on a Terminal.
        private bool IsAuth(UserProfile user)
        {
            var isAuth = false;

            if (CurrentUser.UserType == SystemUserType.Admin)
                isAuth = true;

            else if (CurrentUser.UserType == SystemUserType.BankAggregatorAdmin)
            {
                // A BankAggregatorAdmin may act on the account admins, merchant admins, merchants
                // and terminals below it, but not on another BankAggregatorAdmin.
                if (user.UserType == SystemUserType.BankAggregatorAccountAdmin.ToString()

                    || user.UserType == SystemUserType.AggregatorMerchantAdmin.ToString()

                    || user.UserType == SystemUserType.Merchant.ToString()

                    || user.UserType == SystemUserType.Terminal.ToString())
                    isAuth = true;
            }
            else if (CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin)
            {
                if (user.UserType == SystemUserType.AggregatorMerchantAdmin.ToString()

                        || user.UserType == SystemUserType.Merchant.ToString()

                        || user.UserType == SystemUserType.Terminal.ToString())
                    isAuth = true;
            }
            else if (CurrentUser.UserType == SystemUserType.AggregatorCallCenter)
            {
                // Call-centre callers may act only on aggregator merchant admins.
                if (user.UserType == SystemUserType.AggregatorMerchantAdmin.ToString())
                    isAuth = true;
            }
            else if (CurrentUser.UserType == SystemUserType.BankUsersAdministrator)
            {
                // Bank users administrators cover bank-side staff types only, never merchant,
                // aggregator or terminal users.
                if (user.UserType == SystemUserType.Approver.ToString() ||
                    user.UserType == SystemUserType.BankAuditor.ToString() ||
                    user.UserType == SystemUserType.BankAggregatorApprover.ToString() ||
                    user.UserType == SystemUserType.BankAdmin.ToString() ||
                    user.UserType == SystemUserType.BankAgent.ToString() ||
                    user.UserType == SystemUserType.BankHelpDesk.ToString() ||
                    user.UserType == SystemUserType.MerchantSupervisor.ToString() ||
                    user.UserType == SystemUserType.BankMerchantsAdministrator.ToString() ||
                    user.UserType == SystemUserType.BankUsersAdministrator.ToString() ||
                        user.UserType == SystemUserType.Bank.ToString()
                    )
                    isAuth = true;
            }
            else if (CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                if (user.UserType == SystemUserType.BankAggregatorAccountAdmin.ToString() ||
                    user.UserType == SystemUserType.BankAggregatorAdmin.ToString() ||
                    user.UserType == SystemUserType.AggregatorCallCenter.ToString() ||
                    user.UserType == SystemUserType.AggregatorMerchantAdmin.ToString() ||
                    user.UserType == SystemUserType.Merchant.ToString()
                    )
                    isAuth = true;
            }
            else if (CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                // Bank merchants administrators cover merchant, aggregator and terminal users.
                // This includes AggregatorAccountAdmin, which the aggregator branches above leave
                // out.
                if (user.UserType == SystemUserType.BankAggregatorAccountAdmin.ToString() ||
                    user.UserType == SystemUserType.BankAggregatorAdmin.ToString() ||
                    user.UserType == SystemUserType.AggregatorMerchantAdmin.ToString()

                    || user.UserType == SystemUserType.AggregatorAccountAdmin.ToString()

                    || user.UserType == SystemUserType.Merchant.ToString()

                    || user.UserType == SystemUserType.Terminal.ToString()
                    )
                    isAuth = true;
            }

            return isAuth;
        }

        // Fills every list the registration form needs: roles the caller may create, banks,
        // terminals in the caller's reach, notification methods and approval privileges. Register
        // calls it on both GET and POST. The POST relies on RolesList being filled, both to
        // validate the chosen role and to redraw the form after an error.
        private void FillRegisteraionLookups(RegisterViewModel model)
        {
            SystemUserModel systemUserModel = new SystemUserModel(User);
            FetchLookupReq rolesReq = new FetchLookupReq()
            {
                Entity = LookupEntities.UserRoles
            };
            FetchLookupRes rolesResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                            rolesReq);
            List<Lookup> rolesLkps = new List<Lookup>();
            // A null response leaves an empty role list, so the form offers only the placeholder.
            if (rolesResponse != null)
            {
                rolesLkps = rolesResponse.Lookup;
            }

            List<SelectListItem> visibleRoles = new List<SelectListItem>();

            if (rolesLkps != null && rolesLkps.Count > 0)
            {
                // With isRegister true the allowed roles are those the caller may create. For some
                // caller types this is smaller than the set they may view.
                var userPermission = GetPermissionForCurrentUser(true);

                visibleRoles.AddRange(rolesLkps.Where(s => userPermission.Any(d => d == s.Value)).Select(s => new SelectListItem()
                {
                    Text = s.DisplayName
                    ,
                    Value = s.Value
                }).ToList());
            }

            model.RolesList = visibleRoles.OrderBy(r => r.Text).ToList();
            // The placeholder is inserted after sorting so it stays first.
            model.RolesList.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });

            FetchLookupReq banksReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Bank
            };

            FetchLookupRes banksResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                banksReq);
            // SelectList maps each lookup's Value and DisplayName properties onto item values and
            // texts.
            List<SelectListItem> banks = new SelectList(banksResponse.Lookup, "Value", "DisplayName").ToList();

            model.BankList = banks.OrderBy(b => b.Text).ToList();
            model.BankList.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });

            // Aggregator admins get their own bank preselected.
            if (systemUserModel.UserType == SystemUserType.BankAggregatorAdmin ||
                systemUserModel.UserType == SystemUserType.BankAggregatorAccountAdmin)
            {
                model.BankId = CurrentUser.Profile.BankId;
            }

            // The branch list starts empty here. GetMerchantBranches returns a chosen merchant's
            // branches as JSON.
            model.MerchantBranchesListModel = new ComboBoxModel()
            {
                ControlId = "MerchantBranchId"
                ,
                Items = new List<SelectListItem>()
                ,
                PlaceHolder = "Select Branch",
                Label = "Merchant Branch"
            };

            List<Lookup> terminals = new List<Lookup>();
            // Bank admins and bank merchants administrators see terminals of their own bank, with
            // 0 when the profile has no bank. Everyone else queries without a bank id. Aggregator
            // types that have a merchant reference are narrowed by it.
            if (systemUserModel.UserType == SystemUserType.BankAdmin || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                long bankIdValue = systemUserModel.Profile.BankId.HasValue ? systemUserModel.Profile.BankId.Value : 0;
                FetchLookupReq terminalsReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.TerminalsByBank
                    ,
                    BankId = bankIdValue
                };

                FetchLookupRes terminalsResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                    terminalsReq);
                if (terminalsResponse != null)
                {
                    terminals = terminalsResponse.Lookup;
                }
            }
            else
            {
                FetchLookupReq terminalsReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.TerminalsByBank
                };
                if ((systemUserModel.UserType == SystemUserType.AggregatorMerchantAdmin
                    || systemUserModel.UserType == SystemUserType.BankAggregatorAdmin
                        || systemUserModel.UserType == SystemUserType.BankAggregatorAccountAdmin)
                    && systemUserModel.MerchantRefID.HasValue)
                {
                    terminalsReq.MerchantRefId = systemUserModel.MerchantRefID;
                }
                FetchLookupRes terminalsResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                    terminalsReq);
                if (terminalsResponse != null)
                {
                    terminals = terminalsResponse.Lookup;
                }
            }

            // Terminals use the same Value and DisplayName mapping as banks.
            List<SelectListItem> terminalsItems = new SelectList(terminals
                                , "Value", "DisplayName").ToList();

            // The list is sorted by display text, then the placeholder with an empty value goes on
            // top.
            model.TerminalList = terminalsItems.OrderBy(t => t.Text).ToList();
            model.TerminalList.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = string.Empty
            });

            model.NotificationMethod = new List<SelectListItem>();

            // Every entry of NotificationMethod.MethodData becomes an option, with the key as
            // value and the text as label.
            foreach (KeyValuePair<int, string> methodItem in NotificationMethod.MethodData)
            {
                model.NotificationMethod.Add(new SelectListItem()
                {
                    Text = methodItem.Value,
                    Value = methodItem.Key.ToString()
                });
            }

            // Privilege choices come from the PipelineOperations enum. Admin callers get every
            // operation except Delete and Update; other callers also lose Value. One filter
            // compares names and the other mostly compares numeric strings, but both remove the
            // members named.
            List<SelectListItem> opItems = new List<SelectListItem>();
            if (CurrentUser.UserType == SystemUserType.Admin)
            {
                opItems = ((PipelineOperations[])Enum.GetValues(typeof(PipelineOperations))).Select(c => new SelectListItem() { Value = ((int)c).ToString(), Text = c.ToString() }).Where(s => s.Text != PipelineOperations.Delete.ToString() && s.Text != PipelineOperations.Update.ToString()).ToList();
            }
            else
            {
                opItems = ((PipelineOperations[])Enum.GetValues(typeof(PipelineOperations))).Select(c => new SelectListItem() { Value = ((int)c).ToString(), Text = c.ToString() }).Where(s => s.Value != ((int)PipelineOperations.Value).ToString()).Where(s => s.Value != ((int)PipelineOperations.Delete).ToString()).Where(s => s.Text != PipelineOperations.Update.ToString()).ToList();
            }

            // The multi-select posts back as ApprovalModuleAccessList, a list of numeric strings
            // that Register parses for Approver users.
            model.ApprovalModuleAccessListModel = new MultiSelectListModel()
            {
                ControlId = "ApprovalModuleAccessList"
                ,
                Items = opItems
                ,
                PlaceHolder = "Select Privilege Access...",
                Label = "ModuleAccess"
                ,
                IsMultiSelect = true
            };

        }

        // Returns a searchable merchant list for a bank as JSON. The client's bankId is replaced
        // by the caller's own bank for bank-side types, Approver and Merchant. Aggregator-side
        // types with a merchant reference get only merchants under their aggregator.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(long? bankId, string searchTxt)
        {
            List<Lookup> items = new List<Lookup>();
            if ((CurrentUser.UserType == SystemUserType.BankAdmin ||
                CurrentUser.UserType == SystemUserType.BankUsersAdministrator ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator
                || CurrentUser.UserType == SystemUserType.Approver
                || CurrentUser.UserType == SystemUserType.Merchant
                )
                ||
                CurrentUser.UserType == SystemUserType.BankHelpDesk
                )
            {
                // GetValueOrDefault sends 0 when such a caller has no bank on the profile.
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }

            if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin ||
                CurrentUser.UserType == SystemUserType.BankAggregatorAdmin ||
                CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin)
                && CurrentUser.MerchantRefID.HasValue)
            {
                // Of the positional arguments, this call varies the tenth (the caller's merchant
                // reference) and the thirteenth (searchTxt); the rest keep the same fixed values
                // used by the other lookup actions.
                items = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.AggregatorMerchantsWithParent, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , CurrentUser.MerchantRefID.GetValueOrDefault()
                , null
                , null
                , searchTxt
                , null);
            }
            else
            {
                // Every other caller gets bank merchants for the given or pinned bankId; a null
                // bankId is passed through unchanged.
                items = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.BankMerchants, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            }

            List<SelectListItem> banks = items.Select(x => new SelectListItem()
            {
                Text = x.DisplayName,
                Value = x.Value.ToString()
            }).ToList();

            var resp = new
            {
                Success = true
                ,
                model = banks
            };
            // Data is a string already produced by Json.NET, so the response body is that JSON
            // text wrapped as a JSON string literal, and the client has to parse it a second time.
            // MaxJsonLength is raised to int.MaxValue so long lists are not refused by the
            // serializer's default size cap.
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };


        }

        // Built like GetBankMerchants but for terminals. Bank-side callers are pinned to their
        // bank, aggregator-side callers with a merchant reference get terminals by merchant, and
        // all others get terminals by bank. Approver is not among the pinned types here.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetTerminals(long? bankId, string searchTxt)
        {
            List<Lookup> items = new List<Lookup>();
            if ((CurrentUser.UserType == SystemUserType.BankAdmin ||
                CurrentUser.UserType == SystemUserType.BankUsersAdministrator ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator
                || CurrentUser.UserType == SystemUserType.Merchant)
                ||
                CurrentUser.UserType == SystemUserType.BankHelpDesk
                )
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }

            if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin ||
                CurrentUser.UserType == SystemUserType.BankAggregatorAdmin ||
                CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin)
                && CurrentUser.MerchantRefID.HasValue)
            {
                items = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.TerminalsByMerchant, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , CurrentUser.MerchantRefID.GetValueOrDefault()
                , null
                , null
                , searchTxt
                , null);
            }
            else
            {
                items = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.TerminalsByBank, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            }
            List<SelectListItem> terminals = items.Select(x => new SelectListItem()
            {
                Text = x.DisplayName,
                Value = x.Value.ToString()
            }).ToList();

            var resp = new
            {
                Success = true
                ,
                model = terminals
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        // Lists, as JSON, merchants that have neither an aggregator merchant nor a supervisor.
        // Bank-side and bank-aggregator callers are pinned to their own bank.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator", "AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
        public ActionResult GetAllMerchantWithoutAggregatorMerchantAndWithoutSupervisor(long bankId, string searchTxt)
        {
            if ((CurrentUser.UserType == SystemUserType.BankAdmin ||
                CurrentUser.UserType == SystemUserType.BankUsersAdministrator ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator
                || CurrentUser.UserType == SystemUserType.Merchant
                || CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin
                || CurrentUser.UserType == SystemUserType.BankAggregatorAdmin)
                ||
                CurrentUser.UserType == SystemUserType.BankHelpDesk
                )
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;
            List<Lookup> merchants = new List<Lookup>();

            // Bank-aggregator admins use the request-object overload so their merchant reference
            // can narrow the list. Profile.MerchantRefId.Value throws InvalidOperationException if
            // such a profile has none.
            if (CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin ||
               CurrentUser.UserType == SystemUserType.BankAggregatorAdmin)
            {

                var fetchLookupReq = new FetchLookupReq
                {
                    BankId = bankId,
                    MerchantRefId = CurrentUser.Profile.MerchantRefId.Value,
                    Entity = LookupEntities.BankAggregatorMerchantWithoutSupervisorWithoutAgregatorMerchant,
                    SearchTxt = searchTxt
                };
                merchants = LookupManagementHelper.Instance
                .GetLookupWithSerach(fetchLookupReq).Lookup;
            }
            else
            {
                merchants = LookupManagementHelper.Instance
                .GetLookupWithSerach(LookupEntitiesWithSearch.MerchantsWithoutAggregatorMerchantsWithoutSupervisor, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            }
            // Success is false only when the helper returned null; an empty list still reports
            // success.
            if (merchants != null)
            {
                banks = merchants.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            var resp = new
            {
                Success = status
                ,
                model = banks
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }

        // Lists aggregator merchants for a bank. Only the three bank admin types are pinned to
        // their own bank here.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator","AggregatorMerchantAdmin" })]
        public ActionResult GetAllAggregatorMerchant(long bankId, string searchTxt)
        {
            if (CurrentUser.UserType == SystemUserType.BankAdmin ||
                CurrentUser.UserType == SystemUserType.BankUsersAdministrator ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;

            var merchants = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.AggregatorMerchants, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            if (merchants != null)
            {
                // A BankAggregatorAdmin is narrowed to the entry whose value equals its own
                // merchant reference written as text.
                if (CurrentUser.UserType == SystemUserType.BankAggregatorAdmin)
                {
                    merchants = merchants.Where(x => x.Value == CurrentUser.Profile.MerchantRefId.ToString()).ToList();
                }
                banks = merchants.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            var resp = new
            {
                Success = status
                ,
                model = banks
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }

        // Lists merchants with no aggregator merchant for a bank. Bank-side types are pinned to
        // the caller's bank, and the result has the same JSON shape as the other lookup actions.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator"})]
        public ActionResult GetAllMerchantWithoutAggregatorMerchant(long bankId, string searchTxt)
        {
            if ((CurrentUser.UserType == SystemUserType.BankAdmin ||
                CurrentUser.UserType == SystemUserType.BankUsersAdministrator ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator
                || CurrentUser.UserType == SystemUserType.Merchant)
                ||
                CurrentUser.UserType == SystemUserType.BankHelpDesk
                )
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;
            var merchants = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.MerchantsWithoutAggregatorMerchants, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            if (merchants != null)
            {
                banks = merchants.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            var resp = new
            {
                Success = status
                ,
                model = banks
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }

        // Lists merchants that are not yet registered as users. Any caller whose profile carries a
        // bank is pinned to it, whatever the caller's type. Callers without a bank may choose one,
        // and a null bankId is passed on unchanged.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize]
        public ActionResult GetBankUnRegisteredMerchants(long? bankId, string searchTxt)
        {

            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;
            var merchants = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.BankUnRegisteredMerchants, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            if (merchants != null)
            {
                banks = merchants.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            var resp = new
            {
                Success = status
                ,
                model = banks
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }

        // Works the same way as GetBankUnRegisteredMerchants, but for the unregistered
        // merchant-admin lookup entity.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize]
        public ActionResult GetBankUnRegisteredAggregatorMerchantAdmin(long? bankId, string searchTxt)
        {

            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;
            var merchants = LookupManagementHelper.Instance
            .GetLookupWithSerach(LookupEntitiesWithSearch.BankUnRegisteredMerchantsAdmin, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , null
                , null
                , null
                , searchTxt
                , null);
            if (merchants != null)
            {
                banks = merchants.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            var resp = new
            {
                Success = status
                ,
                model = banks
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }

        // Lists terminals of a bank through the non-search GetLookup overload. Bank-aggregator
        // admins also pass their merchant reference, 0 when the profile has none; all others pass
        // null.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize]
        public ActionResult GetBankUnRegisteredTerminals(long bankId)
        {
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            int? merchantRefId = null;
            if (CurrentUser.UserType == SystemUserType.BankAggregatorAdmin || CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin)
            {
                merchantRefId = CurrentUser.Profile.MerchantRefId.GetValueOrDefault();
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;
            var merchants = LookupManagementHelper.Instance
            .GetLookup(LookupEntities.TerminalsByBank, bankId, true, false
                , "Select..."
                , null
                , null
                , null
                , SupportChannel.NONE
                , merchantRefId
                , null
                , null);
            if (merchants != null)
            {
                banks = merchants.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            var resp = new
            {
                Success = status
                ,
                model = banks
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }

        // Returns a merchant's branches as JSON. The merchant is fetched first so CheckDataAuth
        // can run on its bank and merchant. If the merchant is not found that check is skipped and
        // the branch lookup still runs.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator" })]
        public ActionResult GetMerchantBranches(long merchantRefId)
        {
            FetchMerchantRes merchantAuthRes = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant,
                               new FetchMerchantReq() { MerchantRefId = (int)merchantRefId });
            if (merchantAuthRes != null && merchantAuthRes.Merchant != null)
            {
                CheckDataAuth(merchantAuthRes.Merchant.BankId, merchantAuthRes.Merchant.MerchantRefId);
            }
            List<SelectListItem> banks = new List<SelectListItem>();
            bool status = false;
            FetchLookupReq banksReq = new FetchLookupReq()
            {
                Entity = LookupEntities.MerchantBranch
                ,
                MerchantRefId = (int?)merchantRefId
            };

            FetchLookupRes banksResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                banksReq);
            if (banksResponse.Lookup != null)
            {
                banks = banksResponse.Lookup.ConvertAll(x => new SelectListItem()
                {
                    Text = x.DisplayName,
                    Value = x.Value.ToString()
                });
                status = true;
            }

            // Branches sit under model.Branches; IsPayWithAmexOrUnionPay is always sent as true.
            var resp = new
            {
                Success = status
                ,
                model = new
                {
                    Branches = banks,
                    IsPayWithAmexOrUnionPay = true
                }
            };

            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp)
                ,
                MaxJsonLength = int.MaxValue
                ,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        // Fills the edit and display forms: banks and the selected bank's name, terminals, the
        // merchant's name and branches, and notification methods. Bank users administrators and
        // help desk also get the roles they may switch to. UpdateUser, EditRecord and DisplayUser
        // call it before rendering.
        private void FillEditLookups(UpdateUserViewModel model)
        {
            SystemUserModel systemUserModel = new SystemUserModel(User);

            FetchLookupReq banksReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Bank
            };

            FetchLookupRes banksResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                banksReq);
            List<Lookup> banksLkps = new List<Lookup>();
            if (banksResponse != null)
            {
                banksLkps = banksResponse.Lookup;
            }

            // Unlike the registration form, this bank list gets an empty-valued placeholder but is
            // searched for the selected name right after.
            List<SelectListItem> banks = new SelectList(banksLkps, "Value", "DisplayName").ToList();
            banks = banks.OrderBy(b => b.Text).ToList();
            banks.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });

            model.BankList = banks;
            // BankName is found in the list just built by comparing each option value with BankId
            // as text. An id not in the list leaves BankName unset.
            if (model.BankId.HasValue && model.BankId.Value > 0)
            {
                SelectListItem nn = banks.FirstOrDefault(p => p.Value == model.BankId.ToString());
                if (nn != null)
                {
                    string text = nn.Text;
                    model.BankName = text;
                }
            }

            List<Lookup> terminals = new List<Lookup>();
            // Bank-side editors see their own bank's terminals, with 0 when the profile lacks a
            // bank. Others see the terminal lookup with no bank filter.
            if (systemUserModel.UserType == SystemUserType.BankAdmin ||
                systemUserModel.UserType == SystemUserType.BankUsersAdministrator ||
                systemUserModel.UserType == SystemUserType.BankMerchantsAdministrator
                || systemUserModel.UserType == SystemUserType.BankHelpDesk)
            {
                long tempBankId = systemUserModel.Profile.BankId.HasValue ? systemUserModel.Profile.BankId.Value : 0;
                FetchLookupReq terminalsReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.Terminals
                    ,
                    BankId = tempBankId
                };

                FetchLookupRes terminalsResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                    terminalsReq);
                if (terminalsResponse != null)
                {
                    terminals = terminalsResponse.Lookup;
                }
            }
            else
            {
                FetchLookupReq terminalsReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.Terminals
                };

                FetchLookupRes terminalsResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                    terminalsReq);
                if (terminalsResponse != null)
                {
                    terminals = terminalsResponse.Lookup;
                }
            }

            // With a merchant chosen, two more calls fetch its name and its branches, and the
            // branch matching MerchantBranchId is marked selected. Without a merchant the branch
            // combo is empty.
            if (model.MerchantRefId.HasValue && model.MerchantRefId.Value > 0)
            {
                FetchMerchantReq merchantreq = new FetchMerchantReq()
                {
                    MerchantRefId = (int)model.MerchantRefId.GetValueOrDefault()
                };
                FetchMerchantRes merchantRes = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant,
                                   merchantreq);
                if (merchantRes.Merchant != null)
                {
                    model.MerchantName = merchantRes.Merchant.MerchantName;
                }


                FetchAllMerchantBranchReq merchantBranchreq = new FetchAllMerchantBranchReq()
                {
                    MerchantRefId = (int)model.MerchantRefId.Value
                };
                FetchAllMerchantBranchRes merchantBranchRes = SecureExecute<FetchAllMerchantBranchReq, FetchAllMerchantBranchRes>(MerchantManagementHelper.Instance.GetAllMerchantBranches,
                                   merchantBranchreq);

                // Branches are listed by Id and Name, with no placeholder entry.
                List<SelectListItem> items = new SelectList(merchantBranchRes.MerchantBranches
                                , "Id", "Name").ToList();

                model.MerchantBranchesListModel = new ComboBoxModel()
                {
                    ControlId = "MerchantBranchId"
                    ,
                    Items = items
                    ,
                    PlaceHolder = "Select Branch",
                    Label = "Merchant Branch"
                };
                var merchBranch = model.MerchantBranchesListModel.Items.FirstOrDefault(p => p.Value == model.MerchantBranchId.ToString());
                if (merchBranch != null) merchBranch.Selected = true;
            }
            else
            {
                model.MerchantBranchesListModel = new ComboBoxModel()
                {
                    ControlId = "MerchantBranchId"
                    ,
                    Items = new List<SelectListItem>()
                    ,
                    PlaceHolder = "Select Branch",
                    Label = "Merchant Branch"
                };
            }

            List<SelectListItem> terminalsItems = new SelectList(terminals
                                , "Value", "DisplayName").ToList();

            // Unlike the registration form, this terminal list has no placeholder.
            model.TerminalList = terminalsItems.OrderBy(t => t.Text).ToList();

            model.NotificationMethod = new List<SelectListItem>();

            // For the two role descriptions compared here, the notification method whose key is 1
            // is left out. Every other role gets all methods.
            if (model.UserRoleDescription == CTMS.Constants.PortalConstants.AccountingAdministrator || model.UserRoleDescription == CTMS.Constants.PortalConstants.SystemAdministrator)
            {
                foreach (KeyValuePair<int, string> methodItem in NotificationMethod.MethodData)
                {
                    if (methodItem.Key != 1)
                        model.NotificationMethod.Add(new SelectListItem()
                        {
                            Text = methodItem.Value,
                            Value = methodItem.Key.ToString()
                        });
                }
            }
            else
            {
                foreach (KeyValuePair<int, string> methodItem in NotificationMethod.MethodData)
                {
                    model.NotificationMethod.Add(new SelectListItem()
                    {
                        Text = methodItem.Value,
                        Value = methodItem.Key.ToString()
                    });
                }
            }


            // Only callers who may change a user's role in UpdateUser get a roles list. It uses
            // GetPermissionForCurrentUser(true), the create set, and has no placeholder entry.
            if (CurrentUser.UserType == SystemUserType.BankUsersAdministrator || CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                FetchLookupReq rolesReq = new FetchLookupReq()
                {
                    Entity = LookupEntities.UserRoles
                };
                FetchLookupRes rolesResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                rolesReq);
                List<Lookup> rolesLkps = new List<Lookup>();
                if (rolesResponse != null)
                {
                    rolesLkps = rolesResponse.Lookup;
                }

                List<SelectListItem> visibleRoles = new List<SelectListItem>();

                if (rolesLkps != null && rolesLkps.Count > 0)
                {
                    var userPermission = GetPermissionForCurrentUser(true);

                    visibleRoles.AddRange(rolesLkps.Where(s => userPermission.Any(d => d == s.Value)).Select(s => new SelectListItem()
                    {
                        Text = s.DisplayName
                        ,
                        Value = s.Value
                    }).ToList());
                }

                model.RolesList = visibleRoles.OrderBy(r => r.Text).ToList();
            }
        }

        // If another flow stored a model in TempData under RequestFromPipeline, it is shown as is.
        // Otherwise a fresh model starts with GetNotificationId(), which returns 0 because no
        // method is passed.
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator", "BankMerchantsAdministrator",
        "AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
        public ActionResult Register()
        {

            RegisterViewModel model = null;

            if (TempData[CTMS.Constants.PortalConstants.RequestFromPipeline] != null)
            {
                model = (RegisterViewModel)TempData[CTMS.Constants.PortalConstants.RequestFromPipeline];
            }
            else
            {
                model = new RegisterViewModel();
                model.NotificationId = GetNotificationId();
            }

            FillRegisteraionLookups(model);
            return View(model);
        }

        // Fills the search form's role and bank lists for ViewUsers. Roles are those the caller
        // may view, not just create.
        private void FillViewUsersLookups(SearchUserViewModel model)
        {
            SystemUserModel systemUserModel = new SystemUserModel(User);
            FetchLookupReq rolesReq = new FetchLookupReq()
            {
                Entity = LookupEntities.UserRoles
            };
            FetchLookupRes rolesResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                            rolesReq);
            List<Lookup> rolesLkps = rolesResponse.Lookup;

            List<SelectListItem> roles = new List<SelectListItem>();
            if (rolesLkps != null && rolesLkps.Count > 0)
            {
                var userPermission = GetPermissionForCurrentUser(false);
                roles.AddRange(rolesLkps.Where(s => userPermission.Any(d => d == s.Value)).Select(s => new SelectListItem()
                {
                    Text = s.DisplayName
                    ,
                    Value = s.Value
                }).ToList());
            }

            model.RolesList = roles.OrderBy(r => r.Text).ToList();
            model.RolesList.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });

            FetchLookupReq banksReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Bank
            };

            FetchLookupRes banksResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                banksReq);
            List<SelectListItem> banks = new SelectList(banksResponse.Lookup.ToList(), "Value", "DisplayName").ToList();

            banks = banks.OrderBy(b => b.Text).ToList();
            // Here the placeholder carries "0" rather than an empty value, which ViewUsers treats
            // as no bank filter.
            banks.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = "0"
            });

            model.BankList = banks;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator"
        , "AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
        public ActionResult Register(RegisterViewModel model)
        {
            // Lookups are filled first so RolesList exists for the role check below and for every
            // early return of the form.
            FillRegisteraionLookups(model);

            // The mobile branch below may replace UserName with the phone number, so the typed
            // name is kept for redrawing the form.
            string orginalUserName = model.UserName;

            SystemUserModel systemUserModel = new SystemUserModel(User);
            string pwd = string.Empty;
            int? merchantRefId = null;

            if (ModelState.IsValid)
            {
                model.IsDeleted = false;
                // Rejects an empty role or one containing the legacy placeholder text.
                if (string.IsNullOrEmpty(model.UserRole) || model.UserRole.Contains("Please Select one"))
                {
                    ModelState.AddModelError("", "User role should be selected!");
                    return View(model);
                }
                if (!string.IsNullOrWhiteSpace(model.UserRole))
                {
                    // The posted role must match, ignoring case, one of the roles offered to this
                    // caller, so a role outside GetPermissionForCurrentUser(true) cannot be
                    // registered by editing the request.
                    if (!model.RolesList.Any(s => s.Value.ToLower() == model.UserRole.ToLower()))
                    {
                        ModelState.AddModelError("", "No creation for this user role!");
                        return View(model);
                    }
                }
                // Bank-side creators and bank-aggregator admins always register users in their own
                // bank, overriding the posted BankId.
                if ((systemUserModel.UserType == SystemUserType.BankAdmin ||
                systemUserModel.UserType == SystemUserType.BankUsersAdministrator ||
                systemUserModel.UserType == SystemUserType.BankMerchantsAdministrator ||
                systemUserModel.UserType == SystemUserType.BankHelpDesk)
                ||
                systemUserModel.UserType == SystemUserType.BankAggregatorAdmin
                )
                {
                    model.BankId = systemUserModel.Profile.BankId;
                }

                // For these roles the posted MerchantId supplies the merchant reference, 0 when
                // absent, and that merchant must exist.
                if (model.UserRole == SystemUserType.Merchant.ToString()
                        || model.UserRole == SystemUserType.AggregatorCallCenter.ToString()
                        || model.UserRole == SystemUserType.BankAggregatorAccountAdmin.ToString()
                        || model.UserRole == SystemUserType.AggregatorAccountAdmin.ToString()
                        )
                {
                    merchantRefId = (int)model.MerchantId.GetValueOrDefault();

                    FetchMerchantReq req = new FetchMerchantReq()
                    {
                        MerchantRefId = merchantRefId.Value,
                    };
                    FetchMerchantRes fetchMerchantRes = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant,
                                       req);

                    if (fetchMerchantRes.Merchant == null)
                    {
                        ModelState.AddModelError("", "Invaild Merchant");
                        return View(model);
                    }

                }
                else if (model.UserRole == SystemUserType.AggregatorMerchantAdmin.ToString())
                {
                    // An aggregator merchant admin's user name is the numeric merchant ID. It must
                    // parse as a decimal and match a merchant. A BankAdmin creator must share that
                    // merchant's bank. The new user's bank and merchant reference are taken from
                    // that merchant.
                    decimal merchantId;
                    if (decimal.TryParse(model.UserName, out merchantId))
                    {
                        FetchMerchantReq req = new FetchMerchantReq()
                        {
                            MerchantId = merchantId
                        };

                        FetchMerchantRes fetchMerchantRes = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant,
                                           req);
                        Merchant merchants = fetchMerchantRes.Merchant;
                        if (merchants == null)
                        {
                            ModelState.AddModelError("", "Invaild Merchant ID as User Name");
                            return View(model);
                        }

                        merchantRefId = merchants.MerchantRefId;

                        if (systemUserModel.UserType == SystemUserType.BankAdmin)
                        {
                            if (systemUserModel.Profile.BankId != merchants.BankId)
                            {
                                ModelState.AddModelError("", "Invaild Merchant ID as User Name");
                                return View(model);
                            }
                        }
                        model.BankId = merchants.BankId;
                    }
                    else
                    {
                        ModelState.AddModelError("", "Invaild Merchant ID as User Name");
                        return View(model);
                    }

                }

                // && binds tighter than ||, so the test reads: AggregatorAccountAdmin always; the
                // three aggregator admin roles only with RegisterByMobile; Terminal only with
                // RegisterByMobile. Those users get their phone number as user name.
                if (model.UserRole.ToLower() == SystemUserType.AggregatorAccountAdmin.ToString().ToLower() ||
                    (model.UserRole.ToLower() == SystemUserType.AggregatorMerchantAdmin.ToString().ToLower() ||
                     model.UserRole.ToLower() == SystemUserType.BankAggregatorAdmin.ToString().ToLower() ||
                     model.UserRole.ToLower() == SystemUserType.BankAggregatorAccountAdmin.ToString().ToLower()) &&
                    model.RegisterByMobile ||
                    model.UserRole.ToLower() == SystemUserType.Terminal.ToString().ToLower() && model.RegisterByMobile
                    )
                {
                    // In the test environment only "+" is dropped, so "+201000000000" becomes
                    // "201000000000". In any other environment "+2" is dropped, giving
                    // "01000000000". A phone without those characters is used unchanged.
                    if (Resources.PortalResource.Environment == EnvironmentName.TestEnvironment.ToString())
                    {
                        model.UserName = model.Phone.Replace("+", string.Empty);
                    }
                    else
                    {
                        model.UserName = model.Phone.Replace("+2", string.Empty);
                    }
                }
                // Terminal and aggregator-admin roles get a six-digit PIN; every other role gets
                // an eight-character password.
                if (model.UserRole == SystemUserType.Terminal.ToString()
                    || model.UserRole == SystemUserType.AggregatorMerchantAdmin.ToString()
                    || model.UserRole == SystemUserType.BankAggregatorAdmin.ToString()
                    || model.UserRole == SystemUserType.BankAggregatorAccountAdmin.ToString()
                    )
                {

                    pwd = GeneratePin();
                }
                else
                {
                    pwd = GeneratePassword();
                }

                // A terminal user must point at an existing terminal, with node id 0 when none was
                // posted, and the user's bank is taken from that terminal. Other roles have any
                // posted terminal cleared.
                if (model.UserRole.Equals(SystemUserType.Terminal.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    FetchTerminalReq terminalReq = new FetchTerminalReq() { NodeId = model.TerminalNodeId ?? 0, IncludeAllowedMerchants = true };
                    FetchTerminalRes terminalResponse = SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal,
                                       terminalReq);
                    if (terminalResponse.Terminal != null)
                    {
                        model.BankId = terminalResponse.BankId;
                    }
                    else
                    {
                        ModelState.AddModelError("", "Terminal doesn't exist at the system");
                        return View(model);
                    }
                }
                else
                {
                    model.TerminalNodeId = null;
                }

                // A missing or unknown notification id becomes 0.
                int notifyMethod = GetnotifyMethod(model.NotificationId);

                // CurrentUserId records who made the request; Password carries the generated PIN
                // or password.
                RegisterUserReq request = new RegisterUserReq()
                {
                    UserRole = model.UserRole
                    ,
                    BankId = model.BankId
                    ,
                    IsDeleted = model.IsDeleted
                    ,
                    TerminalNodeId = model.TerminalNodeId
                    ,
                    Email = model.Email
                    ,
                    FullName = model.FullName
                    ,
                    Password = pwd
                    ,
                    Phone = model.Phone
                    ,
                    UserName = model.UserName
                    ,
                    MerchantBranchId = model.MerchantBranchId
                    ,
                    MerchantRefId = merchantRefId
                    ,
                    NotificationMethod = notifyMethod
                    ,
                    PipelineParentId = model.PipelineParentId
                    ,
                    ExpirationDate = model.ExpirationDate
                    ,
                    CurrentUserId = CurrentUser.Profile.UserId
                };
                // Approvers carry the privileges chosen on the form as integers; int.Parse throws
                // on a non-numeric entry. Bank auditors always get Create alone, whatever was
                // posted.
                if (request.UserRole == SystemUserType.Approver.ToString())
                {
                    if (model.ApprovalModuleAccessList != null && model.ApprovalModuleAccessList.Any())
                    {
                        request.ApprovalModuleAccessList = model.ApprovalModuleAccessList.Select(s => int.Parse(s)).ToList();
                    }
                }
                else if (request.UserRole == SystemUserType.BankAuditor.ToString())
                {
                    request.ApprovalModuleAccessList = new List<int>();
                    request.ApprovalModuleAccessList.Add((int)PipelineOperations.Create);
                }
                if (request != null) ConvertToSafeHtmlFragment(typeof(RegisterUserReq), request);
                RegisterUserRes userResponse = SecureExecute<RegisterUserReq, RegisterUserRes>(UserManagementHelper.Instance.RegisterUser,
                                    request);

                // On success the isRegister flag is set to false and the browser goes to the user
                // list.
                if (userResponse.Success == SuccessEnum.Success)
                {

                    TempData["isRegister"] = false;
                    return RedirectToAction("ViewUsers", "User");



                }
                else if (userResponse.Success == SuccessEnum.Failed)
                {

                    // On a failed call the error text is whatever ViewBag.Error holds once
                    // SecureExecute has returned.
                    ModelState.AddModelError("", ViewBag.Error);
                }


            }
            else
                ModelState.AddModelError("", "Registration Failed Please Review Fields");

            model.UserName = orginalUserName;
            return View(model);
        }

        // Returns the same NotificationMethods value only when the id equals SMS, EMAIL, BOTH or
        // NONE; null or any other number returns 0.
        private int GetnotifyMethod(int? notificationId)
        {
            int notifyMethod = 0;
            if (notificationId == (int)NotificationMethods.SMS)
            {
                notifyMethod = (int)NotificationMethods.SMS;
            }
            else if (notificationId == (int)NotificationMethods.EMAIL)
            {
                notifyMethod = (int)NotificationMethods.EMAIL;
            }
            else if (notificationId == (int)NotificationMethods.BOTH)
            {
                notifyMethod = (int)NotificationMethods.BOTH;
            }
            else if (notificationId == (int)NotificationMethods.NONE)
            {
                notifyMethod = (int)NotificationMethods.NONE;
            }

            return notifyMethod;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator", "BankMerchantsAdministrator"
        ,"AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
        public ActionResult UpdateUser(UpdateUserViewModel model)
        {
            // The stored user, not the form, supplies the terminal node, the role used for
            // authorisation and the fallback approval list.
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = model.Id
            };

            FetchUserRes userResponse = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);
            UserProfile user = userResponse.User;
            // The terminal binding cannot change through this form: the stored value overwrites
            // the posted one.
            model.TerminalNodeId = user.TerminalNodeId;
            CheckDataAuth(user.BankId, user.MerchantRefId);
            var isAuth = IsAuth(user);
            if (!isAuth)
            {
                var msg = String.Format("Data Auth Error - CurrentUser: {0}",
                    CurrentUser.Profile.UserId);
                throw new DataAuthException(msg);
            }

            // A user locked for pipeline approval is not updated; the edit partial comes back with
            // the lock message.
            if (userResponse.IsLockForPipelineApproval)
            {
                ModelState.AddModelError("", CTMS.Constants.PortalConstants.LockForPipelineApprovalMessage);
                FillEditLookups(model);
                return PartialView("_userEdit", model);
            }

            var origUserRole = user.UserType;


            // Only bank users administrators and help desk may change the role, and only to a role
            // that GetPermissionForCurrentUser(false) allows. For every other caller the stored
            // role is sent and the posted role is ignored.
            if (CurrentUser.UserType == SystemUserType.BankUsersAdministrator || CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                if (origUserRole != model.UserRole)
                {
                    var userPermission = GetPermissionForCurrentUser(false);
                    if (!userPermission.Any(s => s == model.UserRole))
                    {
                        FillEditLookups(model);
                        ModelState.AddModelError(string.Empty, "Invalid User Role");
                        return PartialView("_userEdit", model);
                    }
                    origUserRole = model.UserRole;
                }
            }


            // The posted BankId also goes through CheckDataAuth, on top of the stored bank checked
            // above.
            CheckDataAuth(model.BankId);
            int notifyMethod = GetnotifyMethod(model.NotificationId);

            // In the live environment local numbers get the country prefix. A 10-digit
            // "1000000000" becomes "+201000000000", an 11-digit "01000000000" becomes
            // "+201000000000", and anything else is left as typed.
            if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.LiveEnvironment.ToString().ToUpper())
                model.Phone = model.Phone.Length == 10 ? string.Format("+20{0}", model.Phone) :
                    model.Phone.Length == 11 && model.Phone.StartsWith("0") ? string.Format("+2{0}", model.Phone) : model.Phone;

            UpdateUserReq request = new UpdateUserReq()
            {
                BankId = model.BankId
                ,
                CurrentUserId = CurrentUser.Profile.UserId
                ,
                Email = model.Email
                ,
                FullName = model.FullName
                ,
                Phone = model.Phone
                ,
                TerminalNodeId = model.TerminalNodeId
                ,
                UserId = model.Id
                ,
                UserName = model.UserName
                ,
                UserRole = origUserRole
                ,
                MerchantBranchId = model.MerchantBranchId
                ,
                NotificationMethod = notifyMethod
                ,
                PipelineParentId = model.PipelineParentId
                ,
                ExpirationDate = model.ExpirationDate
            };

            // An Approver's privileges are replaced by the posted selection when one is given. An
            // empty selection leaves the list null at this point.
            if (user.UserType == SystemUserType.Approver.ToString())
            {
                if (model.ApprovalModuleAccessList != null && model.ApprovalModuleAccessList.Any())
                {
                    request.ApprovalModuleAccessList = model.ApprovalModuleAccessList.Select(int.Parse).ToList();
                }
            }
            // The stored privileges are kept instead when the editor is neither Admin nor a bank
            // users administrator, and always for bank auditors.
            if ((user.UserType == SystemUserType.Approver.ToString()
                && !(CurrentUser.UserType == SystemUserType.Admin || CurrentUser.UserType == SystemUserType.BankUsersAdministrator))
                || user.UserType == SystemUserType.BankAuditor.ToString()
                )
            {
                request.ApprovalModuleAccessList = userResponse.ApprovalModuleAccessList;
            }

            if (request != null) ConvertToSafeHtmlFragment(typeof(UpdateUserReq), request);
            UpdateUserRes response = SecureExecute<UpdateUserReq, UpdateUserRes>(UserManagementHelper.Instance.DoUpdateUser,
                                                request);

            // On failure the privilege picker is rebuilt from the posted selection so the form
            // shows what was submitted. Update is never offered.
            if (response.Success == SuccessEnum.Failed)
            {
                if (user.UserType == SystemUserType.Approver.ToString())
                {
                    if (model.ApprovalModuleAccessList != null && model.ApprovalModuleAccessList.Any())
                    {
                        userResponse.ApprovalModuleAccessList = model.ApprovalModuleAccessList.Select(int.Parse).ToList();
                    }
                    else
                    {
                        userResponse.ApprovalModuleAccessList = new List<int>();
                    }

                    model.ApprovalModuleAccessListModel = new MultiSelectListModel()
                    {
                        ControlId = "ApprovalModuleAccessList"
                        ,
                        Items = ((PipelineOperations[])Enum.GetValues(typeof(PipelineOperations))).Select(c => new SelectListItem() { Value = ((int)c).ToString(), Text = c.ToString(), Selected = userResponse.ApprovalModuleAccessList.Any(s => s == (int)c) }).Where(s => s.Text != PipelineOperations.Update.ToString()).ToList()
                        ,
                        PlaceHolder = "Select Privilege Access...",
                        Label = "ModuleAccess"
                        ,
                        IsMultiSelect = true
                    };
                }

                FillEditLookups(model);
                return PartialView("_userEdit", model);
            }

            return RedirectToAction("ViewUsers");
        }

        // Maps stored values back for display. Null gives 0, NONE or 0 gives NONE, SMS and EMAIL
        // map to themselves, and any other number is shown as BOTH.
        private int GetNotificationId(int? notifyMethod = null)
        {
            int notificationId = 0;
            if (notifyMethod.HasValue)
            {
                if ((int)NotificationMethods.NONE == notifyMethod || notifyMethod == 0)
                {
                    notificationId = (int)NotificationMethods.NONE;
                }
                else if ((int)NotificationMethods.SMS == notifyMethod)
                {
                    notificationId = (int)NotificationMethods.SMS;
                }
                else if (notifyMethod == (int)NotificationMethods.EMAIL)
                {
                    notificationId = (int)NotificationMethods.EMAIL;
                }
                else
                {
                    notificationId = (int)NotificationMethods.BOTH;
                }
            }

            return notificationId;
        }

        [AuthorizeRoles(new string[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Admin", "BankAdmin", "BankUsersAdministrator", "BankMerchantsAdministrator" })]
        [Audit(AuditingLevel = AuditingLevel.ViewLevel,
            OperationType = AuditingOperationTypes.View)]
        public ActionResult EditRecord(int editID)
        {
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = editID
            };

            FetchUserRes userResponse = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);
            UserProfile user = userResponse.User;
            var bankId = user.BankId;
            var merchantRefId = user.MerchantRefId;
            CheckDataAuth(bankId, merchantRefId);
            // CheckUserRolesAuth limits which target roles each admin type may open. editID is
            // passed only for its exception message.
            CheckUserRolesAuth(user, editID);

            UpdateUserViewModel model = null;

            // A model handed over under RequestFromPipeline is used as is. Otherwise the form is
            // filled from the stored user.
            if (TempData[CTMS.Constants.PortalConstants.RequestFromPipeline] != null)
            {
                model = (UpdateUserViewModel)TempData[CTMS.Constants.PortalConstants.RequestFromPipeline];
            }
            else
            {
                model = new UpdateUserViewModel();
                model.NotificationId = GetNotificationId(user.NotificationMethod);
                model.Email = user.Email;
                model.FullName = user.FullName;
                model.Phone = user.Phone;
                model.UserName = user.UserName;
                model.UserRole = user.UserType;
                model.UserRoleDescription = user.UserTypeDescription;
                model.Id = user.UserId;
                model.BankId = user.BankId;
                model.TerminalNodeId = user.TerminalNodeId;
                model.MerchantRefId = (long?)(user.MerchantRefId.HasValue ? user.MerchantRefId.GetValueOrDefault() : (long?)null);
                model.ExpirationDate = user.ExpirationDate;
            }

            // When the user belongs to a branch, the branch's merchant overrides MerchantRefId and
            // supplies MerchantName.
            if (user.MerchantBranchId.HasValue && user.MerchantBranchId.Value > 0)
            {
                model.MerchantBranchId = user.MerchantBranchId;

                FetchMerchantBranchReq merchantBranchReq = new FetchMerchantBranchReq()
                {
                    MerchantBranchId = model.MerchantBranchId.Value,
                    FetchType = FetchMerchantBranchType.Basic
                };
                FetchMerchantBranchRes merchantBranchRes = SecureExecute<FetchMerchantBranchReq, FetchMerchantBranchRes>(MerchantManagementHelper.Instance.GetMerchantBranch,
                                   merchantBranchReq);
                model.MerchantRefId = (long)merchantBranchRes.MerchantBranch.MerchantRefId;
                model.MerchantName = merchantBranchRes.MerchantBranch.MerchantName;
            }

            // For an Approver, a selection already on the model (from the pipeline hand-over)
            // takes priority over the stored list. A missing list becomes empty so the picker
            // marks nothing.
            if (user.UserType == SystemUserType.Approver.ToString())
            {
                if (model.ApprovalModuleAccessList != null)
                {
                    userResponse.ApprovalModuleAccessList = model.ApprovalModuleAccessList.Select(int.Parse).ToList();
                }
                if (userResponse.ApprovalModuleAccessList == null)
                {
                    userResponse.ApprovalModuleAccessList = new List<int>();
                }
            }

            // The picker is built for Approver targets, and for any target when the editor is a
            // bank users administrator. Delete and Update are never offered here.
            if (user.UserType == SystemUserType.Approver.ToString()
                || CurrentUser.Profile.UserType == SystemUserType.BankUsersAdministrator.ToString())
            {
                model.ApprovalModuleAccessListModel = new MultiSelectListModel()
                {
                    ControlId = "ApprovalModuleAccessList"
                    ,
                    Items = ((PipelineOperations[])Enum.GetValues(typeof(PipelineOperations))).Select(c => new SelectListItem() { Value = ((int)c).ToString(), Text = c.ToString(), Selected = userResponse.ApprovalModuleAccessList == null ? false : userResponse.ApprovalModuleAccessList.Any(s => s == (int)c) }).Where(s => s.Value != ((int)PipelineOperations.Delete).ToString()).Where(s => s.Text != PipelineOperations.Update.ToString()).ToList()
                    ,
                    PlaceHolder = "Select Privilege Access...",
                    Label = "ModuleAccess"
                    ,
                    IsMultiSelect = true
                };
            }

            FillEditLookups(model);
            return View("_userEdit", model);
        }

        // Throws DataAuthException when the caller's type restricts targets and the target's type
        // is outside its allowed set. Caller types with no branch here pass every target. The
        // message carries the caller's id, the target's bank and whatever was passed as
        // merchantRefId.
        private void CheckUserRolesAuth(UserProfile user, int? merchantRefId = null)
        {
            if (CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                // Bank merchants administrators may open only merchant, aggregator and terminal
                // users.
                if (user.UserType != SystemUserType.AggregatorMerchantAdmin.ToString()
                    && user.UserType != SystemUserType.Merchant.ToString()
                    && user.UserType != SystemUserType.Terminal.ToString()
                    && user.UserType != SystemUserType.AggregatorAccountAdmin.ToString()
                    && user.UserType != SystemUserType.BankAggregatorAdmin.ToString()
                    && user.UserType != SystemUserType.BankAggregatorAccountAdmin.ToString())
                {
                    var msg = String.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}",
                    CurrentUser.Profile.UserId, Convert.ToString(user.BankId), Convert.ToString(merchantRefId));
                    throw new DataAuthException(msg);
                }
            }
            else if (CurrentUser.UserType == SystemUserType.BankUsersAdministrator)
            {
                // Bank users administrators may open only bank-side staff.
                if (user.UserType != SystemUserType.BankAdmin.ToString()
                    && user.UserType != SystemUserType.Bank.ToString()
                    && user.UserType != SystemUserType.BankUsersAdministrator.ToString()
                    && user.UserType != SystemUserType.Approver.ToString()
                    && user.UserType != SystemUserType.BankAggregatorApprover.ToString()
                    && user.UserType != SystemUserType.BankAgent.ToString()
                    && user.UserType != SystemUserType.BankHelpDesk.ToString()
                    && user.UserType != SystemUserType.BankAuditor.ToString()
                    && user.UserType != SystemUserType.MerchantSupervisor.ToString()
                    && user.UserType != SystemUserType.BankMerchantsAdministrator.ToString()
                    )
                {
                    var msg = String.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}",
                       CurrentUser.Profile.UserId, Convert.ToString(user.BankId), Convert.ToString(merchantRefId));
                    throw new DataAuthException(msg);
                }
            }
            else if (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin)
            {
                // Aggregator merchant admins may open merchant admins, account admins, merchants
                // and terminals.
                if (user.UserType != SystemUserType.AggregatorMerchantAdmin.ToString()
                    && user.UserType != SystemUserType.AggregatorAccountAdmin.ToString()
                    && user.UserType != SystemUserType.Merchant.ToString()
                    && user.UserType != SystemUserType.Terminal.ToString())
                {
                    var msg = String.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}",
                       CurrentUser.Profile.UserId, Convert.ToString(user.BankId), Convert.ToString(merchantRefId));
                    throw new DataAuthException(msg);
                }
            }
            else if (CurrentUser.UserType == SystemUserType.BankAggregatorAdmin)
            {
                // Bank-aggregator admins may open account admins, merchant admins, terminals and
                // merchants.
                if (user.UserType != SystemUserType.BankAggregatorAccountAdmin.ToString()
                    && user.UserType != SystemUserType.AggregatorMerchantAdmin.ToString()
                    && user.UserType != SystemUserType.Terminal.ToString()
                    && user.UserType != SystemUserType.Merchant.ToString())
                {
                    var msg = String.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}",
                       CurrentUser.Profile.UserId, Convert.ToString(user.BankId), Convert.ToString(merchantRefId));
                    throw new DataAuthException(msg);
                }
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Admin", "BankAdmin", "BankUsersAdministrator", "BankMerchantsAdministrator" })]
        public ActionResult DeleteRecord(int deleteID, string searchValues)
        {
            // Filters are stored first, so every exit path returns to the same filtered list.
            SearchUserViewModel searchUserViewModel = new SearchUserViewModel();
            if (!string.IsNullOrWhiteSpace(searchValues))
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();

                searchUserViewModel = serializer.Deserialize<SearchUserViewModel>(searchValues.Replace(
                    "Select...", ""));
            }
            TempData["SearchValues"] = searchUserViewModel;

            FetchUserReq transform = new FetchUserReq()
            {
                UserId = deleteID
            };

            FetchUserRes response = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                    transform);
            if (response != null)
            {
                // A missing user is checked as bank 0 with no merchant. The two trailing nulls
                // fill CheckDataAuth's extra parameters.
                CheckDataAuth(response.User != null ? response.User.BankId ?? 0 : 0
                    , response.User != null ? response.User.MerchantRefId : null, null, null);

                if (response.User != null)
                {
                    var isAuth = IsAuth(response.User);
                    if (!isAuth)
                    {
                        var msg = String.Format("Data Auth Error - CurrentUser: {0}",
                            CurrentUser.Profile.UserId);
                        throw new DataAuthException(msg);
                    }
                }

                // A locked user is not changed. The lock message reaches ViewUsers through
                // TempData under the controller type name, and the terminal and merchant filters
                // travel as route values.
                if (response.IsLockForPipelineApproval)
                {
                    TempData[this.GetType().ToString()] = CTMS.Constants.PortalConstants.LockForPipelineApprovalMessage;
                    return RedirectToAction("ViewUsers", new { terminalNodeId = searchUserViewModel.TerminalNodeId, merchantRefId = searchUserViewModel.MerchantRefId });
                }
                UserProfile user = response.User;
                if (user != null)
                {
                    // Deletion saves the fetched profile back with IsDeleted set and Status
                    // Deleted, rather than calling a delete operation.
                    user.IsDeleted = true;
                    user.Status = (int)UserStatus.Deleted;
                    SaveUserReq request = new SaveUserReq()
                    {
                        User = user
                    };
                    SecureExecute<SaveUserReq, SaveUserRes>(UserManagementHelper.Instance.DoSaveUser, request);
                }
                else
                {
                    ModelState.AddModelError("", "An error occured while deleting user profile");
                }
            }

            return RedirectToAction("ViewUsers");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Admin", "BankAdmin", "BankUsersAdministrator", "BankMerchantsAdministrator", "BankHelpDesk","AggregatorCallCenter" })]
        public ActionResult ResetPassword(LocalPasswordViewModel model, string searchValues)
        {

            // The target is read again and checked with CheckDataAuth and IsAuth before any
            // password is generated.
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = model.UserId
            };

            FetchUserRes resp = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);
            UserProfile user = resp.User;
            CheckDataAuth(user.BankId, user.MerchantRefId);
            var isAuth = IsAuth(user);
            if (!isAuth)
            {
                var msg = String.Format("Data Auth Error - CurrentUser: {0}",
                    CurrentUser.Profile.UserId);
                throw new DataAuthException(msg);
            }


            searchValues = searchValues != null
    ? searchValues.Replace("Select...", "")
    : searchValues;

            var pwd = string.Empty;

            // The choice between PIN and password follows the role posted in the form, which
            // ResetPasswordView filled from the stored user.
            if (model.UserRole == SystemUserType.Terminal.ToString()
                || model.UserRole == SystemUserType.AggregatorMerchantAdmin.ToString()
                || model.UserRole == SystemUserType.BankAggregatorAdmin.ToString()
                || model.UserRole == SystemUserType.BankAggregatorAccountAdmin.ToString())
            {

                pwd = GeneratePin();
            }
            else
            {
                pwd = GeneratePassword();
            }

            // The same generated value fills both NewPassword and ConfirmPassword.
            ResetPasswordReq request = new ResetPasswordReq()
            {
                UserId = model.UserId
                ,
                NewPassword = pwd
                ,
                ConfirmPassword = pwd
            };

            var response = SecureExecute<ResetPasswordReq, ResetPasswordRes>(UserManagementHelper.Instance.ResetUserPassword,
                                                   request);

            // A failure message from ViewBag.Error is stored in TempData so the list page shows it
            // after the redirect.
            if (response.Success == SuccessEnum.Failed)
            {
                TempData[this.GetType().ToString()] = ViewBag.Error;
            }

            // The return page comes from the referring URL. Uri.Segments keeps each segment's
            // trailing slash except on the last one, so the status report is chosen only when the
            // fifth segment is exactly ViewUsersStatus with nothing after it. A missing request or
            // referrer, or fewer than five segments, gives the user list.
            var bactFromStatusAction = !(this.Request == null || this.Request.UrlReferrer == null || this.Request.UrlReferrer.Segments.Length <= 4
    || this.Request.UrlReferrer.Segments[4] != "ViewUsersStatus");
            var pageType = bactFromStatusAction ? "1" : "0";

            // Each branch deserializes the filters into the view model of the page it returns to
            // and stores them for that page's next request.
            if (pageType == "0")
            {
                SearchUserViewModel searchUserViewModel = new SearchUserViewModel();
                if (!string.IsNullOrWhiteSpace(searchValues))
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();

                    searchUserViewModel = serializer.Deserialize<SearchUserViewModel>(searchValues.Replace(
                        "Select...", ""));
                }
                TempData["SearchValues"] = searchUserViewModel;
                return RedirectToAction("ViewUsers");
            }
            else if (pageType == "1")
            {
                SearchUserStatusViewModel searchUserViewModel = new SearchUserStatusViewModel();
                if (!string.IsNullOrWhiteSpace(searchValues))
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();

                    searchUserViewModel = serializer.Deserialize<SearchUserStatusViewModel>(searchValues.Replace(
                        "Select...", ""));
                }
                TempData["SearchValues"] = searchUserViewModel;
                return RedirectToAction("ViewUsersStatus");
            }
            return RedirectToAction("ViewUsers");
        }

        // Builds the reset dialog for one user after the data check. The stored role goes into the
        // model so ResetPassword can choose between PIN and password.
        [AuthorizeRoles(new string[] { "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Admin", "BankAdmin", "BankUsersAdministrator", "BankMerchantsAdministrator", "BankHelpDesk","AggregatorCallCenter" })]
        public ActionResult ResetPasswordView(int userid)
        {
            LocalPasswordViewModel model = new LocalPasswordViewModel();
            model.UserId = userid;
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = userid
            };
            FetchUserRes resp = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);

            CheckDataAuth(resp.User.BankId, resp.User.MerchantRefId);

            if (resp != null)
            {
                model.UserRole = resp.User.UserType;
            }
            return PartialView("_ResetPasswordPartial", model);
        }

        // Returns a fresh six-digit PIN as JSON for the form to fill in; nothing is stored here.
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator", "BankHelpDesk" })]
        public ActionResult GetPin()
        {
            string pin = GeneratePin();

            return Json(new { Success = true, Pin = pin }, JsonRequestBehavior.AllowGet);
        }

        // Asks the user-management service for a generated user id for a terminal node. An empty
        // string comes back when the service returns nothing.
        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator"
        , "BankMerchantsAdministrator", "BankHelpDesk" })]
        public ActionResult GetUserId(int terminalNodeId)
        {
            string pin = GenerateUserId(terminalNodeId);

            return Json(new { Success = true, UserId = pin }, JsonRequestBehavior.AllowGet);
        }

        // Returns an integer from minValue up to but not including maxValue, without bias. limit
        // is the largest multiple of range not above uint.MaxValue. For range 9 the remainder is
        // 3, so limit is 4294967292; draws from there up are redrawn and the rest split evenly
        // across 9 results. maxValue must exceed minValue: equal bounds make range 0, and the
        // modulo throws DivideByZeroException.
        private static int NextSecureInt(int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            uint value;
            do
            {
                // Four random bytes form one unsigned 32-bit draw.
                secureRandom.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(minValue + (value % range));
        }

        // Builds a six-digit PIN with no repeated digit and a non-zero first digit. Slots start at
        // -1 so unfilled positions never equal a drawn digit during the uniqueness test.
        private string GeneratePin()
        {
            int length = 6;
            var numbers = new int[length];

            //fill array with -1 values
            for (int i = 0; i < length; i++)
            {
                numbers[i] = -1;
            }

            for (int i = 0; i < length; i++)
            {
                // The lower bound 1 keeps the first digit from being zero.
                if (i == 0)
                    numbers[i] = NextSecureInt(1, 9);
                else
                {
                    var isNotUnique = true;
                    while (isNotUnique)
                    {
                        // Because the upper bound is exclusive, later digits come from nine
                        // candidates. A repeat is redrawn, and since only five slots follow the
                        // first, an unused digit always remains, so the loop ends.
                        var temp = NextSecureInt(0, 9);
                        if (!numbers.Any(s => s.ToString() == temp.ToString()))
                        {
                            numbers[i] = temp;
                            isNotUnique = false;
                        }
                    }
                }
            }

            // Digits are joined in draw order, so {4, 0, 7, 1, 8, 3} gives "407183".
            return string.Join("", numbers.Select(p => p.ToString()).ToArray());
        }

        // Eight characters, each drawn independently and uniformly from a 66-character alphabet of
        // digits, lower- and upper-case letters and four symbols; repeats are allowed.
        // NextSecureInt(0, s.Length) yields an index from 0 to 65.
        private string GeneratePassword()
        {
            int passwordLength = 8;
            return new string(Enumerable.Repeat("0123456789qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM!#%&", passwordLength)
              .Select(s => s[NextSecureInt(0, s.Length)]).ToArray());
        }

        private string GenerateUserId(int terminalNodeId)
        {
            GenerateTerminalUserIdReq request = new GenerateTerminalUserIdReq() { TerminalNodeId = terminalNodeId };
            GenerateTerminalUserIdRes response = SecureExecute<GenerateTerminalUserIdReq, GenerateTerminalUserIdRes>(UserManagementHelper.Instance.GenerateUserId,
                                request);
            string genratedId = string.Empty;
            if (response != null)
            {
                genratedId = response.GenratedId;
            }
            return genratedId;
        }

        // Returns the role names the caller may see (isRegister false) or create (isRegister
        // true). Callers compare these strings with lookup values or with SearchUser.UserType. A
        // caller type with no branch here gets an empty list, which hides every row and every role
        // option.
        private List<string> GetPermissionForCurrentUser(bool isRegister)
        {
            List<string> visibleRoles = new List<string>();
            // Bank and BankAggregatorApprover callers see bank-side roles. When viewing they also
            // see merchant, aggregator and terminal roles.
            if (CurrentUser.UserType == SystemUserType.BankAggregatorApprover ||
                CurrentUser.UserType == SystemUserType.Bank)
            {
                visibleRoles.Add(SystemUserType.Bank.ToString());
                visibleRoles.Add(SystemUserType.BankUsersAdministrator.ToString());
                visibleRoles.Add(SystemUserType.BankMerchantsAdministrator.ToString());
                visibleRoles.Add(SystemUserType.Approver.ToString());
                visibleRoles.Add(SystemUserType.BankAuditor.ToString());
                visibleRoles.Add(SystemUserType.BankHelpDesk.ToString());
                visibleRoles.Add(SystemUserType.BankAgent.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorApprover.ToString());
                if (!isRegister)
                {
                    visibleRoles.Add(SystemUserType.Merchant.ToString());
                    visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                    visibleRoles.Add(SystemUserType.BankAggregatorAdmin.ToString());
                    visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                    visibleRoles.Add(SystemUserType.AggregatorAccountAdmin.ToString());
                    visibleRoles.Add(SystemUserType.Terminal.ToString());
                }
            }
            else if (CurrentUser.UserType == SystemUserType.BankUsersAdministrator)
            {
                // Bank users administrators get the same list for viewing and creating: bank-side
                // roles plus MerchantSupervisor.
                visibleRoles.Add(SystemUserType.Bank.ToString());
                visibleRoles.Add(SystemUserType.BankUsersAdministrator.ToString());
                visibleRoles.Add(SystemUserType.BankMerchantsAdministrator.ToString());
                visibleRoles.Add(SystemUserType.Approver.ToString());
                visibleRoles.Add(SystemUserType.BankAuditor.ToString());
                visibleRoles.Add(SystemUserType.BankHelpDesk.ToString());
                visibleRoles.Add(SystemUserType.BankAgent.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorApprover.ToString());
                visibleRoles.Add(SystemUserType.MerchantSupervisor.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                // Bank merchants administrators get merchant, aggregator and terminal roles for
                // both purposes.
                visibleRoles.Add(SystemUserType.Merchant.ToString());
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAdmin.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.AggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.Terminal.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.BankAdmin)
            {
                // A BankAdmin gets every SystemUserType name except Admin, Consumer, BankAdmin and
                // BankMerchant, for viewing and creating alike.
                visibleRoles.AddRange(Enum.GetValues(typeof(SystemUserType))
                                                                .OfType<SystemUserType>()
                                                                .Where(s => s.ToString() != SystemUserType.Admin.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.Consumer.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.BankAdmin.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.BankMerchant.ToString())
                                                                .Select(s => s.ToString()).ToArray());
            }
            else if (CurrentUser.UserType == SystemUserType.Admin || CurrentUser.UserType == SystemUserType.RALTERIXUsersAdmin) // the latter on the users' list only
            {
                // Admin and RALTERIXUsersAdmin get every name except Admin, Consumer and
                // BankAdmin, and in the live environment Apps_Consumer is dropped as well. Admin
                // is added back only for viewing, so these callers can list Admin users but not
                // create one.
                if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.LiveEnvironment.ToString().ToUpper())
                {
                    visibleRoles.AddRange(Enum.GetValues(typeof(SystemUserType))
                                                                .OfType<SystemUserType>()
                                                                .Where(s => s.ToString() != SystemUserType.Admin.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.Consumer.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.BankAdmin.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.Apps_Consumer.ToString())
                                                                .Select(s => s.ToString()).ToArray());
                }
                else
                {
                    visibleRoles.AddRange(Enum.GetValues(typeof(SystemUserType))
                                                                .OfType<SystemUserType>()
                                                                .Where(s => s.ToString() != SystemUserType.Admin.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.Consumer.ToString())
                                                                .Where(s => s.ToString() != SystemUserType.BankAdmin.ToString())

                                                                .Select(s => s.ToString()).ToArray());
                }
                if (!isRegister)
                {
                    visibleRoles.Add(SystemUserType.Admin.ToString());
                }
            }
            else if (CurrentUser.UserType == SystemUserType.Merchant)
            {
                // Merchants may only view terminal users and may create none.
                if (!isRegister)
                    visibleRoles.Add(SystemUserType.Terminal.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.Approver)
            {
                // An Approver's reach depends on its own stored privileges, which costs one extra
                // GetUser call. Create and Value together give bank-side and merchant-side roles,
                // Create alone gives merchant-side roles, Value alone gives bank-side roles, and
                // neither gives an empty list.
                FetchUserReq transform = new FetchUserReq()
                {
                    UserId = CurrentUser.Profile.UserId
                };

                FetchUserRes userResponse = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                       transform);
                if (userResponse != null && userResponse.ApprovalModuleAccessList != null
                   && userResponse.ApprovalModuleAccessList.Any())
                {
                    if (userResponse.ApprovalModuleAccessList.Any(s => s == (int)PipelineOperations.Create)
                        && userResponse.ApprovalModuleAccessList.Any(s => s == (int)PipelineOperations.Value))
                    {
                        visibleRoles.Add(SystemUserType.Bank.ToString());
                        visibleRoles.Add(SystemUserType.BankUsersAdministrator.ToString());
                        visibleRoles.Add(SystemUserType.BankMerchantsAdministrator.ToString());
                        visibleRoles.Add(SystemUserType.Approver.ToString());
                        visibleRoles.Add(SystemUserType.BankAuditor.ToString());
                        visibleRoles.Add(SystemUserType.BankHelpDesk.ToString());
                        visibleRoles.Add(SystemUserType.BankAgent.ToString());
                        visibleRoles.Add(SystemUserType.BankAggregatorApprover.ToString());
                        visibleRoles.Add(SystemUserType.MerchantSupervisor.ToString());
                        visibleRoles.Add(SystemUserType.Merchant.ToString());
                        visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                        visibleRoles.Add(SystemUserType.BankAggregatorAdmin.ToString());
                        visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                        visibleRoles.Add(SystemUserType.AggregatorAccountAdmin.ToString());
                        visibleRoles.Add(SystemUserType.Terminal.ToString());
                    }
                    else if (userResponse.ApprovalModuleAccessList.Any(s => s == (int)PipelineOperations.Create))
                    {
                        visibleRoles.Add(SystemUserType.Merchant.ToString());
                        visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                        visibleRoles.Add(SystemUserType.BankAggregatorAdmin.ToString());
                        visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                        visibleRoles.Add(SystemUserType.AggregatorAccountAdmin.ToString());
                        visibleRoles.Add(SystemUserType.Terminal.ToString());
                    }
                    else if (userResponse.ApprovalModuleAccessList.Any(s => s == (int)PipelineOperations.Value))
                    {
                        visibleRoles.Add(SystemUserType.Bank.ToString());
                        visibleRoles.Add(SystemUserType.BankUsersAdministrator.ToString());
                        visibleRoles.Add(SystemUserType.BankMerchantsAdministrator.ToString());
                        visibleRoles.Add(SystemUserType.Approver.ToString());
                        visibleRoles.Add(SystemUserType.BankAuditor.ToString());
                        visibleRoles.Add(SystemUserType.BankHelpDesk.ToString());
                        visibleRoles.Add(SystemUserType.BankAgent.ToString());
                        visibleRoles.Add(SystemUserType.BankAggregatorApprover.ToString());
                        visibleRoles.Add(SystemUserType.MerchantSupervisor.ToString());
                    }
                }

            }
            else if (CurrentUser.UserType == SystemUserType.BankAuditor)
            {
                // Bank auditors see merchant, aggregator and terminal roles only.
                visibleRoles.Add(SystemUserType.Merchant.ToString());
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAdmin.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.AggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.Terminal.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin)
            {
                // Aggregator merchant admins see merchants, their own kind, account admins and
                // terminals.
                visibleRoles.Add(SystemUserType.Merchant.ToString());
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                visibleRoles.Add(SystemUserType.AggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.Terminal.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.BankAggregatorAdmin)
            {
                // Bank-aggregator admins see merchants, account admins, merchant admins and
                // terminals.
                visibleRoles.Add(SystemUserType.Merchant.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                visibleRoles.Add(SystemUserType.Terminal.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.BankAggregatorAccountAdmin)
            {
                visibleRoles.Add(SystemUserType.Merchant.ToString());
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                visibleRoles.Add(SystemUserType.Terminal.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                // Help desk sees aggregator-side users and merchants but not terminals.
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAdmin.ToString());
                visibleRoles.Add(SystemUserType.BankAggregatorAccountAdmin.ToString());
                visibleRoles.Add(SystemUserType.AggregatorCallCenter.ToString());
                visibleRoles.Add(SystemUserType.Merchant.ToString());
            }
            else if (CurrentUser.UserType == SystemUserType.AggregatorCallCenter)
            {
                visibleRoles.Add(SystemUserType.AggregatorMerchantAdmin.ToString());
            }


            return visibleRoles;
        }

        [AuthorizeRoles(new string[] { "Approver", "BankAggregatorApprover", "Admin", "BankUsersAdministrator", "BankMerchantsAdministrator","BankAuditor"
        ,"BankAggregatorApprover"
        ,"BankHelpDesk","AggregatorCallCenter" })]
        [Audit(AuditingLevel = AuditingLevel.ViewLevel,
            OperationType = AuditingOperationTypes.View)]
        public ActionResult ViewUsersStatus(SearchUserStatusViewModel model)
        {

            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[this.GetType().ToString()])))
            {
                ViewBag.Error = TempData[this.GetType().ToString()];
            }

            if (TempData["SearchValues"] != null)
            {
                model = (SearchUserStatusViewModel)TempData["SearchValues"];
            }

            SystemUserModel systemUserModel = new SystemUserModel(User);

            // Uses the same paging arithmetic as ViewUsers, and also sends the caller's id to the
            // search.
            SearchUserReq transform = new SearchUserReq()
            {
                DisplayLength = model.DispalyLength
            ,
                DisplayStart = ((model.DispalyLength) * (model.grid_page)) - model.DispalyLength
            ,
                SortCol = model.grid_column
            ,
                SortDir = model.grid_dir.ToString()
            ,
                CurrentUserId = systemUserModel.Profile.UserId
            ,
                IsDeleted = Resources.PortalResource.Environment.ToUpper() == EnvironmentName.LiveEnvironment.ToString().ToUpper()
            };
            long bankId = systemUserModel.Profile.BankId == null ? 0 : systemUserModel.Profile.BankId.Value;
            transform.RequestFromUserType = systemUserModel.UserType.ToString();
            // Unlike ViewUsers, bank scoping follows the profile: any caller with a bank on the
            // profile is pinned to it, whatever the type. Only callers without one may choose a
            // bank.
            if (systemUserModel.Profile.BankId != null)
            {
                transform.BankId = bankId;
            }
            else
            {
                if (model.BankId.HasValue && model.BankId.Value > 0)
                {
                    transform.BankId = model.BankId.Value;
                }
            }

            if (!string.IsNullOrWhiteSpace(model.UserName))
            {
                transform.UserName = model.UserName;
            }

            if (!string.IsNullOrWhiteSpace(model.FullName))
            {
                transform.FullName = model.FullName;
            }

            if (!string.IsNullOrWhiteSpace(model.Email))
            {
                transform.Email = model.Email;
            }

            if (!string.IsNullOrWhiteSpace(model.Phone))
            {
                transform.Phone = model.Phone;
            }

            // Lookups are filled here even for exports.
            FillViewUserStatusLookups(model);

            if (!string.IsNullOrWhiteSpace(model.UserRole))
            {
                transform.UserType = model.UserRole;
            }

            // The status filter is forwarded only when chosen. The Select... option has an empty
            // value, which binds as null.
            if (model.Status.HasValue)
            {
                transform.Status = model.Status;
            }

            if (model.IsForExport)
            {
                transform.DisplayStart = 0;
                transform.DisplayLength = int.MaxValue;
            }

            if (model.MerchantRefId > 0)
                transform.MerchantRefId = model.MerchantRefId;

            // Call-centre callers are scoped to their profile's merchant reference as aggregator,
            // as in ViewUsers.
            if (CurrentUser.UserType == SystemUserType.AggregatorCallCenter)
            {
                transform.AggregatorId = systemUserModel.Profile.MerchantRefId;
            }
            transform.IsDeleted = true;
            transform.IsForExport = model.IsForExport;

            transform.UserStatusReport = true;
            SearchUserRes response = SecureExecute<SearchUserReq, SearchUserRes>(UserManagementHelper.Instance.DoUserSearch,
                                                transform);

            List<SearchUser> users = new List<SearchUser>();
            // Rows and ItemsCount are filled only for on-screen requests. An export leaves the
            // grid empty because the file link is returned instead.
            if (response != null && !model.IsForExport)
            {
                var userPermission = GetPermissionForCurrentUser(false);
                users = response.Users.Where(s => userPermission.Any(d => d == s.UserType)).ToList();
                model.ItemsCount = response.TotalCount;
            }

            model.Users = users;

            model.CurrentUserId = CurrentUser.Profile.UserId;

            if (model.IsForExport)
            {
                if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return Json(new
                    {
                        FileUrl = GetExportFileUrl(response.ExportFileUrl)
                    ,
                        Success = true
                    }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new
                    {
                        Success = false
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                // AJAX paging returns only the status rows partial.
                if (Request.IsAjaxRequest())
                {
                    return PartialView("_ViewAllUserStatusRecords", model);
                }
            }

            return View(model);
        }

        // Fills banks (with the selected bank's name), the roles the caller may view, and a fixed
        // status list for the status report form.
        private void FillViewUserStatusLookups(SearchUserStatusViewModel model)
        {
            SystemUserModel systemUserModel = new SystemUserModel(User);

            FetchLookupReq banksReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Bank
            };

            FetchLookupRes banksResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                                banksReq);
            List<Lookup> banksLkps = new List<Lookup>();
            if (banksResponse != null)
            {
                banksLkps = banksResponse.Lookup;
            }

            List<SelectListItem> banks = new SelectList(banksLkps, "Value", "DisplayName").ToList();

            banks = banks.OrderBy(b => b.Text).ToList();
            banks.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });

            model.BankList = banks;
            // BankName is matched by comparing option values with BankId as text, as in
            // FillEditLookups.
            if (model.BankId.HasValue && model.BankId.Value > 0)
            {
                SelectListItem nn = banks.FirstOrDefault(p => p.Value == model.BankId.ToString());
                if (nn != null)
                {
                    string text = nn.Text;
                    model.BankName = text;
                }
            }

            FetchLookupReq rolesReq = new FetchLookupReq()
            {
                Entity = LookupEntities.UserRoles
            };
            FetchLookupRes rolesResponse = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup,
                            rolesReq);
            List<Lookup> rolesLkps = rolesResponse.Lookup;

            List<SelectListItem> roles = new List<SelectListItem>();
            if (rolesLkps != null && rolesLkps.Count > 0)
            {
                var userPermission = GetPermissionForCurrentUser(false);
                roles.AddRange(rolesLkps.Where(s => userPermission.Any(d => d == s.Value)).Select(s => new SelectListItem()
                {
                    Text = s.DisplayName
                    ,
                    Value = s.Value
                }).ToList());
            }

            model.RolesList = roles.OrderBy(r => r.Text).ToList();
            model.RolesList.Insert(0, new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });

            // Status options are fixed to six UserStatus members after the placeholder. Each value
            // is the enum's integer as text, which model.Status binds back.
            List<SelectListItem> status = new List<SelectListItem>();
            status.Add(new SelectListItem()
            {
                Text = "Select...",
                Value = ""
            });
            status.Add(new SelectListItem()
            {
                Text = UserStatus.Active.ToString(),
                Value = ((int)UserStatus.Active).ToString()
            });
            status.Add(new SelectListItem()
            {
                Text = UserStatus.InActive.ToString(),
                Value = ((int)UserStatus.InActive).ToString()
            });
            status.Add(new SelectListItem()
            {
                Text = UserStatus.PendingApproval.ToString(),
                Value = ((int)UserStatus.PendingApproval).ToString()
            });
            status.Add(new SelectListItem()
            {
                Text = UserStatus.RejectedApproval.ToString(),
                Value = ((int)UserStatus.RejectedApproval).ToString()
            });
            status.Add(new SelectListItem()
            {
                Text = UserStatus.Locked.ToString(),
                Value = ((int)UserStatus.Locked).ToString()
            });
            status.Add(new SelectListItem()
            {
                Text = UserStatus.Deleted.ToString(),
                Value = ((int)UserStatus.Deleted).ToString()
            });
            model.UserStatus = status;
        }

        [AuthorizeRoles(new string[] { "Admin", "BankAdmin", "BankUsersAdministrator" , "BankMerchantsAdministrator","BankHelpDesk"
        , "AggregatorCallCenter" })]
        [Audit(AuditingLevel = AuditingLevel.ViewLevel,
            OperationType = AuditingOperationTypes.View)]
        public ActionResult DisplayUser(int editID)
        {
            FetchUserReq transform = new FetchUserReq()
            {
                UserId = editID
            };

            FetchUserRes userResponse = SecureExecute<FetchUserReq, FetchUserRes>(UserManagementHelper.Instance.GetUser,
                                                   transform);
            UserProfile user = userResponse.User;
            var bankId = user.BankId;
            var merchantRefId = user.MerchantRefId;
            // This read-only view checks the bank and merchant but does not run
            // CheckUserRolesAuth.
            CheckDataAuth(bankId, merchantRefId);

            UpdateUserViewModel model = null;

            // A pipeline hand-over model takes priority here too; otherwise the fields are copied
            // from the stored user.
            if (TempData[CTMS.Constants.PortalConstants.RequestFromPipeline] != null)
            {
                model = (UpdateUserViewModel)TempData[CTMS.Constants.PortalConstants.RequestFromPipeline];
            }
            else
            {
                model = new UpdateUserViewModel();
                model.NotificationId = GetNotificationId(user.NotificationMethod);
                model.Email = user.Email;
                model.FullName = user.FullName;
                model.Phone = user.Phone;
                model.UserName = user.UserName;
                model.UserRole = user.UserType;
                model.UserRoleDescription = user.UserTypeDescription;
                model.Id = user.UserId;
                model.BankId = user.BankId;
                model.TerminalNodeId = user.TerminalNodeId;
                model.MerchantRefId = (long?)(user.MerchantRefId.HasValue ? user.MerchantRefId.GetValueOrDefault() : (long?)null);
                model.ExpirationDate = user.ExpirationDate;
            }
            // Merchant-type users get their merchant's address, registration and contact details.
            // These roles need a MerchantRefId, since .Value on an empty one throws
            // InvalidOperationException.
            if (model.UserRole == "Merchant" || model.UserRole == "AggregatorMerchantAdmin"

                || model.UserRole == "AggregatorAccountAdmin")
            {
                FetchMerchantReq merchantreq = new FetchMerchantReq()
                {
                    MerchantRefId = (int)model.MerchantRefId.Value
                };
                FetchMerchantRes merchantRes = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant,
                                   merchantreq);
                if (merchantRes != null)
                {

                    model.Address = merchantRes.Merchant.Address1;
                    model.CommercialRegNo = merchantRes.Merchant.CommercialRegNo;
                    model.ContactPersonNationalId = merchantRes.Merchant.ContactPersonNationalId;
                    model.AcquirerId = merchantRes.Merchant.AcquirerId;
                    model.ContactPersonPhone = merchantRes.Merchant.ContactPersonPhone;
                }
            }

            // A branch user's merchant reference and name come from the branch, replacing any
            // value set above.
            if (user.MerchantBranchId.HasValue && user.MerchantBranchId.Value > 0)
            {
                model.MerchantBranchId = user.MerchantBranchId;

                FetchMerchantBranchReq merchantBranchReq = new FetchMerchantBranchReq()
                {
                    MerchantBranchId = model.MerchantBranchId.Value
                    ,
                    FetchType = FetchMerchantBranchType.Basic
                };
                FetchMerchantBranchRes merchantBranchRes = SecureExecute<FetchMerchantBranchReq, FetchMerchantBranchRes>(MerchantManagementHelper.Instance.GetMerchantBranch,
                                   merchantBranchReq);
                model.MerchantRefId = (long)merchantBranchRes.MerchantBranch.MerchantRefId;
                model.MerchantName = merchantBranchRes.MerchantBranch.MerchantName;
            }

            // Approvers get their privilege picker for display. Unlike EditRecord, Delete is
            // listed here and only Update is left out.
            if (user.UserType == SystemUserType.Approver.ToString())
            {
                if (model.ApprovalModuleAccessList != null)
                {
                    userResponse.ApprovalModuleAccessList = model.ApprovalModuleAccessList.Select(int.Parse).ToList();
                }
                if (userResponse.ApprovalModuleAccessList == null)
                {
                    userResponse.ApprovalModuleAccessList = new List<int>();
                }

                model.ApprovalModuleAccessListModel = new MultiSelectListModel()
                {
                    ControlId = "ApprovalModuleAccessList"
                    ,
                    Items = ((PipelineOperations[])Enum.GetValues(typeof(PipelineOperations))).Select(c => new SelectListItem() { Value = ((int)c).ToString(), Text = c.ToString(), Selected = userResponse.ApprovalModuleAccessList.Any(s => s == (int)c) }).Where(s => s.Text != PipelineOperations.Update.ToString()).ToList()
                    ,
                    PlaceHolder = "Select Privilege Access...",
                    Label = "ModuleAccess"
                    ,
                    IsMultiSelect = true
                };
            }

            // FillEditLookups supplies the bank name, merchant name and branch list shown on the
            // page.
            FillEditLookups(model);
            return View("_DisplayUser", model);
        }
    }
}
