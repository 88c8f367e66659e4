/*
 * Admin-only MVC controller that searches, checks and saves configuration parameters. It builds
 * request messages and sends them through SecureExecute to ConfParamaterManagementHelper, and it
 * fills bank drop-downs from LookupManagementHelper. Index either pages search results into a view
 * or, for export, returns the export file URL as JSON. Create (GET) loads the _Update partial.
 * Create (POST) runs CheckParamKeyAndParamValue, saves, puts the caller's search model in TempData
 * and reloads the page, so the next Index call brings the earlier filters back. ConfigrationUpdate
 * applies the same per-key checks and answers in JSON, BankConfigration lists every parameter of
 * one bank, and ValidateConfigurationParam reports whether a key has no stored match yet.
 */
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.ConfParamaterMessages;
using ConfParamaterMessages = Common.Message.ConfParamaterMessages;
using CommunicationHelper;
using Portal.Areas.ConfParamManagement.ViewModels;
using Portal.Base;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Common.Message.LookupMessages;
using System;

namespace Portal.Areas.ConfParamManagement.Controllers
{
    using System.IO;
    using System.Web.Script.Serialization;
    using AdvancedAuditing.Models;
    using Common.Constants;
    using Framework.Definitions;

    /// <summary>
    /// Controller class that holds action methods for entity ConfParamater
    /// </summary>
    [Authorize(Roles = "Admin")]
    public class ConfParamController : BaseController
    {
        /// <summary>
        /// Default
        /// </summary>
        /// <param name="model">Model for ConfParam</param>
        /// <returns>No. of elements and paginated list of all elements based on model parameters</returns>
        [Audit(AuditingLevel = 2, OperationType = -1)]
        public ActionResult Index(ConfParamListViewModel model)
        {
            // Create (POST) stores the list model here just before it reloads the page. When that
            // entry is present it replaces the bound model, so the reload shows the same filters
            // and page. TempData is consumed by this read.
            if (TempData["SearchValues"] != null)
                model = (ConfParamListViewModel)TempData["SearchValues"];

            // With no model there is nothing to search, and the view is rendered as it is.
            if (null != model)
            {
                ConfParamaterMessages.SearchConfParamRes res;
                var req = new ConfParamaterMessages.SearchConfParamReq
                {
                    BankId = model.BankId,
                    ParamKey = model.ParamKey,
                    ParamValue = model.ParamValue,
                    SystemConfig = model.SystemConfig
                };

                // An unticked box is sent as null instead of false, so only a ticked box reaches
                // the service as a value.
                if (model.SystemConfig)
                {
                    req.SystemConfig = model.SystemConfig;
                }
                else
                {
                    req.SystemConfig = null;
                }

                req.DisplayLength = model.DispalyLength;
                // This works out to (page - 1) * length. For example, a length of 10 on page 3
                // gives a start of 20, and page 1 gives 0.
                req.DisplayStart = req.DisplayLength * model.grid_page - req.DisplayLength;
                //For export
                if (model.IsForExport)
                {
                    // An export ignores paging and asks for every row, from the first row onward.
                    req.DisplayLength = Int32.MaxValue;
                    req.DisplayStart = 0;
                }

                req.IsForExport = model.IsForExport;
                res = SecureExecute<ConfParamaterMessages.SearchConfParamReq, ConfParamaterMessages.SearchConfParamRes>(CommunicationHelper.ConfParamaterManagementHelper.Instance.SearchConfParamater, req);

                // A null response leaves the list, count and page of the model as they were, and
                // the page still renders.
                if (null != res)
                {
                    model.ConfParameters = res.ConfParams;
                    model.ItemsCount = res.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
                var bankList = GetBankLookup();
                // This placeholder uses "0" as its value. The edit forms in Create use null for
                // the same entry.
                bankList.Insert(0, (new SelectListItem { Text = "Select...", Value = "0" }));
                model.BankSelectList = bankList;

                if (model.IsForExport)
                {
                    // An export counts as successful only when a response came back with Success
                    // equal to 0 and a non-blank file URL. GetExportFileUrl turns that URL into
                    // the address sent to the client. AllowGet is needed because this action
                    // answers GET requests.
                    if (null != res && res.Success == 0 && !string.IsNullOrWhiteSpace(res.ExportFileUrl))
                    {
                        return Json(new
                        {
                            FileUrl = GetExportFileUrl(res.ExportFileUrl),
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
                    // An AJAX call gets only the _ViewAllRecords grid partial, so the page can
                    // replace the grid in place. Other requests get the full view.
                    if (Request.IsAjaxRequest())
                        return PartialView("_ViewAllRecords", model);
                    else return View(model);
                }
            }
            else return View(model);
        }
        /// <summary>
        /// Loads a partial view required to create a new ConfParam
        /// </summary>
        /// <returns>Partial view with ConfParamViewModel or View for ConfParams</returns>
        public ActionResult Create(long editId, string bankName)
        {
            ConfParamViewModel viewModel = new ConfParamViewModel();
            // GetBankLookup builds a new list on every call, so inserting the placeholder changes
            // only this copy.
            List<SelectListItem> bankList = GetBankLookup();
            bankList.Insert(0, (new SelectListItem { Text = "Select...", Value = null }));
            viewModel.BankSelectList = bankList;

            // Any editId of 0 or more is fetched as an existing record. An editId of -1 or less
            // starts a blank ConfParameter.
            if (editId > -1)
            {
                // GetConfParam returns the entity from a FetchConfParamater call. When it comes
                // back null, the view model's ConfParam is left untouched.
                ConfParameter confParam = GetConfParam(editId);
                if (confParam != null)
                {
                    viewModel.ParamValue = confParam.ParamValue;
                    viewModel.ConfParam = confParam;
                }
            }
            else
            {
                viewModel.ConfParam = new ConfParameter();
            }

            // The bank name is passed back only so the partial can display it. It is not part of
            // the saved entity.
            viewModel.BankName = bankName;
            return PartialView("_Update", viewModel);
        }
        /// <summary>
        /// Creates a new ConfParam
        /// </summary>
        /// <param name="model">Model for ConfParam</param>
        /// <param name="searchValues">Serialized search values to restore after saving</param>
        /// <returns>Partial View or redirection as required</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(ConfParamViewModel model, string searchValues)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // searchValues carries the list page's filters as JSON. It is deserialized first so
            // that it can be handed to Index through TempData once the save succeeds.
            ConfParamListViewModel searchModel = serializer.Deserialize<ConfParamListViewModel>(searchValues);
            string errorMessage = "";

            if (model != null)
            {
                // The form posts the value on the view model rather than inside ConfParam. It is
                // copied across so the check and the save both see the same value.
                model.ConfParam.ParamValue = model.ParamValue;
                // On a failed check the bank list is rebuilt, because select lists are not posted
                // back. The _Update partial is then returned with the error, and nothing is saved.
                if (!CheckParamKeyAndParamValue(model.ConfParam.ParamKey, model.ConfParam.ParamValue, out errorMessage))
                {
                    ModelState.AddModelError("", errorMessage);
                    List<SelectListItem> bankList = GetBankLookup();
                    bankList.Insert(0, (new SelectListItem { Text = "Select...", Value = null }));
                    model.BankSelectList = bankList;
                    return PartialView("_Update", model);
                }
                ConfParamaterMessages.SaveConfParamReq req = new ConfParamaterMessages.SaveConfParamReq
                {
                    ConfParameter = model.ConfParam
                };

                ConfParamaterMessages.SaveConfParamRes res = SecureExecute<ConfParamaterMessages.SaveConfParamReq, ConfParamaterMessages.SaveConfParamRes>(CommunicationHelper.ConfParamaterManagementHelper.Instance.DoSaveConfParamater, req);

                // A Success value other than 0 means the save failed. Only the first error message
                // is shown, and the form is re-rendered as in the check above.
                if (res.Success != 0)
                {
                    ModelState.AddModelError("", res.Errors.FirstOrDefault());
                    List<SelectListItem> bankList = GetBankLookup();
                    bankList.Insert(0, (new SelectListItem { Text = "Select...", Value = null }));
                    model.BankSelectList = bankList;
                    return PartialView("_Update", model);
                }
            }

            // On success the stale form state is cleared and the search model is stored for Index.
            // The returned script reloads the page, which calls Index again.
            ModelState.Clear();
            TempData["SearchValues"] = searchModel;
            return JavaScript("window.location.reload(true);");
        }

        /// <summary>
        /// Returns false when a rule fails, with the error text in the out parameter (a single
        /// space when every rule passes). The mask rule runs first. A failing key rule overwrites
        /// its message, but no later step sets the result back to true. Keys with no case below get
        /// only the mask check.
        /// </summary>
        private bool CheckParamKeyAndParamValue(string paramKey, string paramValue, out string massage)
        {
            var returnValue = true;
            massage = " ";

            int value;
            decimal decimalValue;

            value = 0;
            decimalValue = 0;

            // A value that still contains MaskData.DefaultMask is the masked display text, not a
            // real value, so it is refused.
            if (paramValue != null && paramValue.Contains(MaskData.DefaultMask))
            {
                massage = "Param Value is masked";
                returnValue = false;
            }
            // Both sides are lower-cased, so keys match without regard to case. paramKey must not
            // be null, because ToLower is called on it.
            switch (paramKey.ToLower())
            {
                // The maintenance and settlement mode keys are refused whatever their value.
                case var maintenanceMode when maintenanceMode == ConfParameterConstants.MaintenanceMode.ToLower():
                case var isSettlementMode when isSettlementMode == ConfParameterConstants.IsSettlementMode.ToLower():
                    massage = string.Format(MwServerConstants.InvalidUpdateSystemMode, paramKey);
                    returnValue = false;
                    break;
                case var threadCountBulkMerchantSave when threadCountBulkMerchantSave == ConfParameterConstants.ThreadCountBulkMerchantSave.ToLower():
                case var threadCountBulkMerchantValidation when threadCountBulkMerchantValidation == ConfParameterConstants.ThreadCountBulkMerchantValidation.ToLower():
                case var threadCountBulkR2PSave when threadCountBulkR2PSave == ConfParameterConstants.ThreadCountBulkR2PSave.ToLower():
                case var threadCountBulkR2PValidation when threadCountBulkR2PValidation == ConfParameterConstants.ThreadCountBulkR2PValidation.ToLower():
                    // Only a parsed integer above 20 is refused. For example, 21 fails and 20
                    // passes. A value that does not parse as an integer is not refused here.
                    if (int.TryParse(paramValue, out value) && value > 20)
                    {
                        massage = "Can't Update " + paramKey + " with value greater than 20";
                        returnValue = false;
                    }

                    break;
                case var defaultAddedHourToTimezoneUTC when defaultAddedHourToTimezoneUTC == ConfParameterConstants.DefaultAddedHourToTimezoneUTC.ToLower():
                    // A parsed value passes only from -22 to 23 inclusive. For example, -23 fails
                    // and 23 passes. Values that do not parse as integers pass.
                    if (int.TryParse(paramValue, out value) && (value <= -23 || value > 23))
                    {
                        massage = paramKey + " value is must between -23 and 23";
                        returnValue = false;
                    }

                    break;
                case var defaultCurrency when defaultCurrency == ConfParameterConstants.DefaultCurrencyCode.ToLower():
                    // Any text that parses as an Int32 passes. No range is applied.
                    if (!int.TryParse(paramValue, out value))
                    {
                        massage = paramKey + " value is must be numeric";
                        returnValue = false;
                    }

                    break;
                case var childMerchantCountLimit when childMerchantCountLimit == ConfParameterConstants.ChildMerchantCountLimit.ToLower():
                    // The value must parse as an integer from 0 to 10000 inclusive. For example,
                    // -1 and 10001 fail.
                    if (!int.TryParse(paramValue, out value))
                    {
                        massage = paramKey + " value is must be numeric";
                        returnValue = false;
                    }
                    else if (value < 0 || value > 10000)
                    {
                        massage = paramKey + " value is must between 0 and 10000";
                        returnValue = false;
                    }

                    break;
                case var dailyLimitEditMerchant when dailyLimitEditMerchant == ConfParameterConstants.DailyLimitEditMerchant.ToLower():
                    // int.TryParse fails on fractions and on numbers outside the Int32 range,
                    // which is why the message mentions both. A parsed value must be at least 1.
                    if (!int.TryParse(paramValue, out value))
                    {
                        massage = paramKey + " value is must be numeric, can't be fractional and can't be too long";
                        returnValue = false;
                    }
                    else if (value < 1)
                    {
                        massage = paramKey + " value is must be greater than 0";
                        returnValue = false;
                    }

                    break;
                case var M2MDailyMaximumLimit when M2MDailyMaximumLimit == ConfParameterConstants.M2MDailyMaximumLimit.ToLower():
                case var M2MMonthlyMaximumLimit when M2MMonthlyMaximumLimit == ConfParameterConstants.M2MMonthlyMaximumLimit.ToLower():
                    // These limits are parsed as decimal, so fractions are allowed. For example, 0
                    // and 12.5 pass, and -0.01 fails.
                    var resultM2M = decimal.TryParse(paramValue, out decimalValue);
                    if (!resultM2M)
                    {
                        massage = paramKey + " value is must be numeric";
                        returnValue = false;
                    }
                    else if (decimalValue < 0)
                    {
                        massage = paramKey + " value must be greater than or equal 0.";
                        returnValue = false;
                    }

                    break;
                case var bulkHourStart when bulkHourStart == ConfParameterConstants.BulkHourStart.ToLower():
                case var bulkHourEnd when bulkHourEnd == ConfParameterConstants.BulkHourEnd.ToLower():
                case var startHoursWindowsService when startHoursWindowsService == ConfParameterConstants.StartHoursWindowsService.ToLower():
                case var endHoursWindowsService when endHoursWindowsService == ConfParameterConstants.EndHoursWindowsService.ToLower():
                    // Each hour key must be an integer from 0 to 23 inclusive. For example, 24
                    // fails on the upper bound.
                    var resultComp = int.TryParse(paramValue, out value);
                    if (!resultComp)
                    {
                        massage = paramKey + " value is must be numeric";
                        returnValue = false;
                    }
                    else if (value < 0)
                    {
                        massage = paramKey + " value must be greater than or equal 0.";
                        returnValue = false;
                    }
                    else if (value > 23)
                    {
                        massage = paramKey + " value must be less than or equal 23.";
                        returnValue = false;
                    }

                    break;
                case var DTFSubscriptionGenerationDay when DTFSubscriptionGenerationDay == ConfParameterConstants.DTFSubscriptionGenerationDay.ToLower():
                    // Only a parsed integer outside 1 to 28 is refused. For example, 0 and 29
                    // fail. A non-numeric value passes.
                    if (int.TryParse(paramValue, out value) && (value <= 0 || value > 28))
                    {
                        massage = "DTFSubscriptionGenerationDay range is (1-28)!";
                        returnValue = false;
                    }

                    break;
                case var pathToSaveLogs when pathToSaveLogs == ConfParameterConstants.PathToSaveLogs.ToLower():
                    // IsValidPath judges only the root of the path, as described there.
                    if (!IsValidPath(paramValue))
                    {
                        massage = "Path is not valid!";
                        returnValue = false;
                    }

                    break;
                case var maxNumberOfExportRecords when maxNumberOfExportRecords == ConfParameterConstants.MaxNumberOfExportRecords.ToLower():
                    var isNumber = int.TryParse(paramValue, out var intValue);
                    if (!isNumber)
                    {
                        massage = "Invalid value!";
                        returnValue = false;
                    }
                    else
                    {
                        // A valid count from 1 to 250000 leaves the switch here. For example, 0 or
                        // 250001 fall through to the error.
                        if (intValue > 0 && intValue <= 250000) break;
                        massage = "Invalid input, value must between 1: 250000!";
                        returnValue = false;
                    }

                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns false when a Path call throws, for example on null or on illegal characters.
        /// Otherwise the result depends only on whether Directory.Exists finds the path root once
        /// its separators are trimmed. For "C:\\logs\\app" the root "C:\\" becomes "C:", and the
        /// folder itself is never checked. A relative path such as "logs" has an empty root, so the
        /// result is false.
        /// </summary>
        private bool IsValidPath(string path)
        {
            var isValidPath = true;
            try
            {
                var fullPath = System.IO.Path.GetFullPath(path);
                var pathRoot = System.IO.Path.GetPathRoot(path);
                isValidPath = !string.IsNullOrEmpty(pathRoot.Trim(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
                var message = pathRoot.Trim(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                isValidPath = Directory.Exists(message);
            }
            catch (Exception)
            {
                isValidPath = false;
            }

            return isValidPath;
        }

        /// <summary>
        /// Accepting an ajax request to validate bankId , paramKey
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ValidateConfigurationParam(string paramKey, long? bankId)
        {
            bool valid = false;
            // true means the search found no stored parameter for the key (and bank, when one is
            // given).
            valid = IsParamValid(paramKey, bankId);
            return Json(new { Result = valid });
        }

        /// <summary>
        /// Validate parameteres
        /// </summary>
        /// <returns></returns>
        private bool IsParamValid(string paramKey, long? bankId)
        {
            ConfParamaterMessages.SearchConfParamReq req;

            // A blank key is reported as not valid without calling the service. Without a bank id,
            // the search runs on the key alone.
            if (!string.IsNullOrWhiteSpace(paramKey))
            {
                if (bankId.HasValue)
                {
                    req = new ConfParamaterMessages.SearchConfParamReq
                    {
                        BankId = bankId.Value,
                        ParamKey = paramKey
                    };
                }
                else
                {
                    req = new ConfParamaterMessages.SearchConfParamReq
                    {
                        ParamKey = paramKey
                    };
                }
            }
            else return false;

            ConfParamaterMessages.SearchConfParamRes res = SecureExecute<ConfParamaterMessages.SearchConfParamReq, ConfParamaterMessages.SearchConfParamRes>(CommunicationHelper.ConfParamaterManagementHelper.Instance.SearchConfParamater, req);

            // Only a total count of zero is treated as valid. One or more matches means the key is
            // already taken.
            if (res.TotalCount == 0) return true;
            else return false;
        }

        /// <summary>
        /// Uitility to prepare lookup
        /// </summary>
        /// <returns>Select List with banks</returns>
        private static List<SelectListItem> GetBankLookup()
        {
            var req = new FetchLookupReq
            {
                Entity = Framework.Definitions.LookupEntities.Banks
            };

            // Each lookup item supplies its Value property as the option value and its DisplayName
            // property as the option text. A fresh list is returned on every call, so callers can
            // add items to it freely.
            List<SelectListItem> bankSelect = new SelectList(CommunicationHelper.LookupManagementHelper.Instance.GetLookup(req).Lookup, "Value", "DisplayName").ToList();

            return bankSelect;
        }

        /// <summary>
        /// Shows a list of confparam of the selected bank
        /// </summary>
        public ActionResult BankConfigration(int editId = 0, string bankName = "")
        {
            var model = new Portal.Areas.ConfParamManagement.ViewModels.ConfParamListViewModel();
            ConfParamaterMessages.SearchConfParamRes res = null;
            // editId is used as the bank id here. With the default of 0, GetConfParamList returns
            // null and the exception below is thrown.
            res = GetConfParamList(editId);

            if (null != res)
            {
                // The parameters are sorted by key for display. The count is taken from the
                // returned list rather than from TotalCount, which matches because every row is
                // requested.
                model.ConfParameters = res.ConfParams.OrderBy(o => o.ParamKey).ToList();
                model.ItemsCount = res.ConfParams.Count;
                ViewBag.BankName = bankName;
            }
            else
            {
                throw new Exception("No configuration founded for BankId : " + editId.ToString());
            }

            return View("BankConfigration", model);
        }

        private ConfParamaterMessages.SearchConfParamRes GetConfParamList(int currentConf = 0)
        {
            ConfParamaterMessages.SearchConfParamRes res = null;

            // A bank id of 0 skips the service call and returns null.
            if (currentConf != 0)
            {
                // The request asks for every row of the bank, starting at the first, with
                // SystemConfig set to false and no export.
                ConfParamaterMessages.SearchConfParamReq req = new ConfParamaterMessages.SearchConfParamReq
                {
                    BankId = currentConf,
                    ParamKey = string.Empty,
                    ParamValue = null,
                    SystemConfig = false,
                    IsForExport = false,
                    DisplayLength = Int32.MaxValue,
                    DisplayStart = 0
                };

                res = SecureExecute<ConfParamaterMessages.SearchConfParamReq, ConfParamaterMessages.SearchConfParamRes>(CommunicationHelper.ConfParamaterManagementHelper.Instance.SearchConfParamater, req);
            }

            return res;
        }

        /// <summary>
        /// Validates and saves a single ConfParam
        /// </summary>
        /// <returns>Json result with success flag and message</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConfigrationUpdate(long id, long? bankId, string paramKey, string paramValue, bool isEncrypted, string description)
        {
            var errorMessage = "";
            // This runs the same per-key checks as Create (POST). On failure the message is
            // returned as JSON and nothing is saved.
            if (!CheckParamKeyAndParamValue(paramKey, paramValue, out errorMessage))
            {
                return Json(new { success = false, message = errorMessage });
            }

            // The entity is built from the posted fields. Id picks out the record to save.
            ConfParameter confparam = new ConfParameter
            {
                Id = id,
                BankId = bankId,
                ParamKey = paramKey,
                ParamValue = paramValue,
                IsEncrypted = isEncrypted,
                Description = description
            };
            var req = new ConfParamaterMessages.SaveConfParamReq
            {
                ConfParameter = confparam
            };

            var res = SecureExecute<ConfParamaterMessages.SaveConfParamReq, ConfParamaterMessages.SaveConfParamRes>(CommunicationHelper.ConfParamaterManagementHelper.Instance.DoSaveConfParamater, req);

            // A response with Success equal to 0 is a successful save. Otherwise the first error
            // message from the response is sent back.
            if (null != res && res.Success == 0)
            {
                return Json(new { success = true, message = "Saved Successfully" });
            }
            else
            {
                return Json(new { success = false, message = res.Errors.FirstOrDefault() });
            }
        }

        /// <summary>
        /// Fetches a ConfParam for a given id
        /// </summary>
        /// <param name="editId"> id of config param to be edited</param>
        /// <returns>ConfParameter</returns>
        private ConfParameter GetConfParam(long editId)
        {
            // The fetch is by record id only. The caller gets the ConfParam property of the
            // response.
            var req = new ConfParamaterMessages.FetchConfParamReq();
            req.Id = editId;

            var res = SecureExecute<ConfParamaterMessages.FetchConfParamReq, ConfParamaterMessages.FetchConfParamRes>(CommunicationHelper.ConfParamaterManagementHelper.Instance.FetchConfParamater, req);

            return res.ConfParam;
        }
    }
}
