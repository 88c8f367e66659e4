/*
 * Fills the terminal edit form and answers the small Ajax checks that form makes. FillEditLookups
 * loads drop-down, multi-select and JSON data onto an EditTerminalViewModel from lookup services,
 * the bank id, the environment name and a configuration parameter. It mutates the model and
 * ViewBag in place. The public actions take posted ids, parse them leniently, call one management
 * service each, and return JSON flags. These cover acquirer terminal id validity, a generated
 * account value, QR node pairing, how many web terminals a merchant has, and which terminal types
 * the bank allows. Most service calls go through SecureExecute, but three methods call a helper
 * directly.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.BankMessages;
using Common.Message.CountMessages;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using Common.Message.TerminalMessages;
using CommunicationHelper;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.Controllers
{
    public partial class TerminalsController: BaseController
    {
        /// <summary>
        /// Must run before the edit view renders because it sets every list the form binds to. It
        /// also reads model.Terminal throughout, so callers need to supply a Terminal.
        /// </summary>
        private void FillEditLookups(EditTerminalViewModel model, long? bankId)
        {
            List<Lookup> lkTerminalTypes = new List<Lookup>();
            // Application versions load only when bankId is not null, while hosts load only when
            // bankId is greater than 0. A null bankId fails that comparison, so both lists stay
            // empty for a null bank.
            if (bankId != null)
            {
             lkTerminalTypes = LookupManagementHelper.Instance.GetLookup(LookupEntities.ApplicationVersions, bankId);
           }
            if (model.TerminalmVisaAccount == null)
            {
                model.TerminalmVisaAccount = new mVisaAccount();
            }
            model.Applist = new ComboBoxModel
            {
                ControlId = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.ApplicationVersionId,
                ControlName = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.ApplicationVersionName,
                Label = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.ApplicationVersion,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(lkTerminalTypes, Convert.ToString(model.Terminal.ApplicationVersionId))
            };
            List<Lookup> lkHosts = new List<Lookup>();
            if (bankId > 0)
            {
                lkHosts = LookupManagementHelper.Instance.GetLookup(LookupEntities.Host, bankId);
                var supportChannel = GetSupportChannel(model.Terminal.IsTahweel, model.Terminal.IsMVisa);
            }
            model.HostList = new ComboBoxModel
            {
                ControlId = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.WT_HostRefId,
                ControlName = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.WT_HostRefName,
                Label = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.Host,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(lkHosts, Convert.ToString(model.Terminal.WT_HostRefId))
            };

            // Collects branch data for each merchant through getSelectedMerchantBranches and is
            // serialized into MerchantsBranchesJson further down.
            List<Object> merchantBranches = new List<object>();
            if (model.TerminalMerchants != null && model.TerminalMerchants.Any())
            {
                foreach (var merchant in model.TerminalMerchants)
                {
                    // The full merchant lookup for the bank is fetched again for each linked
                    // merchant. The match is on the string form of MerchantRefId.
                    var merchantLk = LookupManagementHelper.Instance.GetLookup(LookupEntities.Merchant, bankId)
                                                           .Where(s => s.Value == merchant.MerchantRefId.ToString()).FirstOrDefault();
                    if (merchantLk != null)
                    {
                        getSelectedMerchantBranches(model.TerminalMerchants, merchantBranches, merchantLk.DisplayName, Convert.ToInt32(merchantLk.Value));

                        // The primary merchant sets PrimaryMerchantRefId_Name. Every other
                        // merchant overwrites AllowedMerchants_Name and AllowedMerchants, so with
                        // several non-primary merchants only the last one processed stays.
                        if (merchant.IsPrimary)
                        {
                            ViewBag.PrimaryMerchantRefId_Name = merchantLk.DisplayName;
                        }
                        else
                        {
                            ViewBag.AllowedMerchants_Name = merchantLk.DisplayName;
                            model.AllowedMerchants = merchantLk.Value;
                        }
                    }
                }
            }
            else if (model.PrimaryMerchantRefId > 0)
            {
                // Used when no merchant links exist yet but a primary merchant id was posted, for
                // example when the form is redisplayed for a new terminal.
                var primaryMerch = LookupManagementHelper.Instance.GetLookup(LookupEntities.Merchant, bankId)
                                                      .Where(s => s.Value == model.PrimaryMerchantRefId.ToString())
                                                      .FirstOrDefault();
                if (primaryMerch != null)
                {
                    getSelectedMerchantBranches(model.TerminalMerchants, merchantBranches, primaryMerch.DisplayName, Convert.ToInt32(primaryMerch.Value));
                    ViewBag.PrimaryMerchantRefId_Name = primaryMerch.DisplayName;
                }
            }

            // The language and tab selectors are built only when a VPOS configuration exists and
            // the environment matches DEV, compared case-insensitively through ToUpper.
            if (model.VposTerminalConfig != null && WebConfigKeys.Environment.ToUpper() == Common.Constants.EnvironmentName.DEV.ToString().ToUpper())
            {
                string[] langaugeOptionArray = new string[] { };
                if (!string.IsNullOrWhiteSpace(model.VposTerminalConfig.LangaugeOption))
                {
                    // A stored value such as "AR,EN" becomes {"AR","EN"}, so the AR and EN options
                    // start selected. Contains needs an exact match, so "AR, EN" with a space
                    // would leave EN unselected.
                    langaugeOptionArray = model.VposTerminalConfig.LangaugeOption.Split(',');
                }

                string[] mavavilabelTabs = new string[] { };
                if (!string.IsNullOrWhiteSpace(model.VposTerminalConfig.AvailableTabs))
                {
                    mavavilabelTabs = model.VposTerminalConfig.AvailableTabs.Split(',');
                }

                var langaugeOptionList = new List<System.Web.Mvc.SelectListItem>
                {
                    new System.Web.Mvc.SelectListItem() { Text = "AR", Value = "AR", Selected = langaugeOptionArray != null && langaugeOptionArray.Contains("AR") },
                    new System.Web.Mvc.SelectListItem() { Text = "EN", Value = "EN", Selected = langaugeOptionArray != null && langaugeOptionArray.Contains("EN") },
                    new System.Web.Mvc.SelectListItem() { Text = "FR", Value = "FR", Selected = langaugeOptionArray != null && langaugeOptionArray.Contains("FR") }
                };

                var availableTabs = new List<System.Web.Mvc.SelectListItem>
                {
                    new System.Web.Mvc.SelectListItem() { Text = "1- Dashboard", Value = "1",Selected = mavavilabelTabs != null && mavavilabelTabs.Contains("1") },
                    new System.Web.Mvc.SelectListItem() { Text = "2- Payment", Value = "2",Selected = mavavilabelTabs != null && mavavilabelTabs.Contains("2") },
                    new System.Web.Mvc.SelectListItem() { Text = "3- Services", Value = "3",Selected = mavavilabelTabs != null && mavavilabelTabs.Contains("3")},
                    new System.Web.Mvc.SelectListItem() { Text = "4- Help", Value = "4" , Selected = mavavilabelTabs != null && mavavilabelTabs.Contains("4")}
                };

                model.LanguageOptionListModel = new MultiSelectListModel
                {
                    ControlId = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.AllowedLangaugeOption,
                    Items = langaugeOptionList,
                    PlaceHolder = "Select Language options...",
                    Label = "Language Option",
                    IsMultiSelect = true
                };

                model.AvailableTabsListModel = new MultiSelectListModel
                {
                    ControlId = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.AvailableTabsOption,
                    Items = availableTabs,
                    PlaceHolder = "Select Available Tabs...",
                    Label = "Available Tabs",
                    IsMultiSelect = true
                };
            }

            // The branch multi-select starts with no items. The branch data gathered above reaches
            // the view separately, as JSON.
            model.BranchesListModel = new MultiSelectListModel
            {
                ControlId = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.Branches,
                Items = new List<System.Web.Mvc.SelectListItem>(),
                PlaceHolder = "Select merchant branch...",
                IsMultiSelect = true
            };

            model.MerchantsBranchesJson = JsonConvert.SerializeObject(merchantBranches);

            // A blank public key gets a new GUID in "N" format: 32 hex digits with no hyphens.
            // This happens on every call where the key is still blank.
            if (string.IsNullOrWhiteSpace(model.Terminal.WT_PublicKey))
            {
                model.Terminal.WT_PublicKey = Guid.NewGuid().ToString("N");
            }

            List<Lookup> lkMerchantDigitalQrTerminals = new List<Lookup>();
            // Digital QR terminals load only when there is a primary merchant, a terminal type is
            // set, and at least one of the IsTahweel or IsMVisa flags is true. Otherwise the
            // drop-down gets an empty list.
            if (model.PrimaryMerchantRefId > 0 && model.Terminal != null && model.Terminal.TerminalTypeId > 0 && (model.Terminal.IsTahweel || model.Terminal.IsMVisa))
            {
                FetchLookupReq fetchLookupReq = new FetchLookupReq
                {
                    Entity = Framework.Definitions.LookupEntities.MerchantDigitalQrTerminals,
                    MerchantRefId = model.PrimaryMerchantRefId
                };
                FetchLookupRes fetchLookupRes = base.SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, fetchLookupReq);
                // A null Lookup keeps the empty list, so ConvertSelectList always receives a list.
                if(fetchLookupRes.Lookup != null)
                    lkMerchantDigitalQrTerminals = fetchLookupRes.Lookup;
            }

            model.DigitalQrTerminals = new ComboBoxModel
            {
                ControlId = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.DigQRNodeId,
                ControlName = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.DigQRNodeName,
                Label = Portal.Areas.TerminalManagement.Utilities.PortalConstants.ControlPropertyConstants.DigQRTerminal,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(lkMerchantDigitalQrTerminals, Convert.ToString(model.Terminal.DigQRNodeId))
            };

            // Each option's value is the enum's integer value as a string, and its text is the
            // enum name.
            model.TerminalStatuses = new List<System.Web.Mvc.SelectListItem>
            {
                new System.Web.Mvc.SelectListItem() { Text = TerminalStatus.Active.ToString(), Value = ((int)TerminalStatus.Active).ToString() },
                new System.Web.Mvc.SelectListItem() { Text = TerminalStatus.Inactive.ToString(), Value = ((int)TerminalStatus.Inactive).ToString() },
                new System.Web.Mvc.SelectListItem() { Text = TerminalStatus.Terminated.ToString(), Value = ((int)TerminalStatus.Terminated).ToString() }
            };

            // The first entry is always "Select..." with an empty value. A parameter value of
            // "A,B" adds A and B, a value with no comma adds that single value, and a missing or
            // blank parameter adds nothing more.
            ConfParameter confParam = GetConfParam(ConfParameterConstants.MerchantTerminalGroups);
            model.TerminalGroups = new List<SelectListItem>();
            model.TerminalGroups.Add(new SelectListItem() { Text = "Select...", Value = "" });
            if (confParam != null && !string.IsNullOrWhiteSpace(confParam.ParamValue))
            {
                if (confParam.ParamValue.Contains(","))
                {
                    string[] configTerminalGroupsArray = confParam.ParamValue.Split(',');
                    foreach (var configValue in configTerminalGroupsArray)
                    {
                        model.TerminalGroups.Add(new SelectListItem() { Text = configValue, Value = configValue });
                    }
                }
                else
                {
                    model.TerminalGroups.Add(new SelectListItem() { Text = confParam.ParamValue, Value = confParam.ParamValue });
                }
            }

        }

        /// <summary>
        /// Maps the two flags to a channel: both true gives Tahweel | MVISA, one true gives that
        /// channel alone, and neither gives ECOMM.
        /// </summary>
        private SupportChannel GetSupportChannel(bool isTahweel, bool ismVisa)
        {
            SupportChannel supportChannel = SupportChannel.ECOMM;
            if (isTahweel && ismVisa)
                supportChannel = SupportChannel.Tahweel | SupportChannel.MVISA;
            else if (isTahweel)
                supportChannel = SupportChannel.Tahweel;
            else if (ismVisa)
                supportChannel = SupportChannel.MVISA;

            return supportChannel;
        }

        /// <summary>
        /// For Check Mvisa value
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckValidMvisaAccountIdWithReturnCheckSum(long bankId, string merchantRefId, string terminalNodeId)
        {
            // The signed-in user's bank, when it is set, replaces the posted bankId, so a bank
            // user cannot query another bank.
            if (CurrentUser.Profile.BankId != null)
            {
                bankId = (long)CurrentUser.Profile.BankId;
            }
            MVisaBinMerchantReq req = new MVisaBinMerchantReq
            {
                BankId = bankId
            };

            // The merchant and terminal ids are set on the request only when they parse as
            // integers greater than 0. Blank input, "abc", "0" or "-3" leave them unset.
            int merchantId = 0;
            if (!string.IsNullOrWhiteSpace(merchantRefId))
            {
                if (int.TryParse(merchantRefId, out merchantId))
                {
                    if (merchantId > 0)
                    {
                        req.MerchantRefId = merchantId;
                    }
                }
            }

            int terminalId = 0;
            if (!string.IsNullOrWhiteSpace(terminalNodeId))
            {
                if (int.TryParse(terminalNodeId, out terminalId))
                {
                    if (terminalId > 0)
                    {
                        req.TerminalNodeId = terminalId;
                    }
                }
            }

            // Called directly rather than through SecureExecute. The response carries
            // NewmVisaAccountId, and CheckmVisaStatus in the reply is always true.
            var result = MerchantManagementHelper.Instance.MVisaBinMerchant(req);
            return Json(new { CheckmVisaStatus = true, MvisaValue = result.NewmVisaAccountId }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// GetTerminalTypes
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetTerminalTypes(int bankId)
        {

            List<Lookup> list = LookupManagementHelper.Instance.GetLookup(LookupEntities.TermianlTypes, null, true, false, "Select...");
            // Sorts by Value as a string, so "10" comes before "2".
            list = list.OrderBy(l => l.Value).ToList();
            List<SelectListItem> terminalTypes = new List<SelectListItem>();
            terminalTypes.AddRange(list.ConvertAll(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value }));
            // The placeholder is inserted at the top after sorting so that it stays first. Its
            // value "0" is what the form posts when no type is chosen.
            terminalTypes.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            //GetBankConfig

            FetchBankReq req = new FetchBankReq
            {
                BankId = bankId
            };

            FetchBankRes res = base.SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, req);
            // With no response or no bank configuration, the full list is returned without
            // filtering.
            if (res != null && res.BankConfiguration != null)
            {
                if (!res.BankConfiguration.IsEcommerce)
                {
                    // Each disabled feature removes its terminal type or types. When a type is not
                    // in the list, FirstOrDefault gives null and List.Remove just returns false.
                    terminalTypes.Remove(terminalTypes.Where(x => Convert.ToInt32(x.Value) == (int)TerminalTypes.ECOMM_TERMINAL).FirstOrDefault());
                }

                if (!res.BankConfiguration.IsDigQR)
                {
                    terminalTypes.Remove(terminalTypes.Where(x => Convert.ToInt32(x.Value) == (int)TerminalTypes.Mezanex_Digital).FirstOrDefault());
                }

                if (!res.BankConfiguration.IsPos)
                {
                    terminalTypes.Remove(terminalTypes.Where(x => Convert.ToInt32(x.Value) == (int)TerminalTypes.POSBANK).FirstOrDefault());
                    terminalTypes.Remove(terminalTypes.Where(x => Convert.ToInt32(x.Value) == (int)TerminalTypes.POSMerchant).FirstOrDefault());
                }

                if (!res.BankConfiguration.VPOSEnabled)
                {
                    terminalTypes.Remove(terminalTypes.Where(x => Convert.ToInt32(x.Value) == (int)TerminalTypes.VPOS).FirstOrDefault());
                }

            }


            return Json(terminalTypes, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckTerminalAcquirerIdData(string acquirerTerminalId, string bankId, string nodeId)
        {
            string errorMsg = string.Empty;
            int id = 0;
            long bankLongId = 0;

            // An empty acquirer terminal id skips the service call and is reported as valid.
            if (!String.IsNullOrEmpty(acquirerTerminalId))
            {
                bool acquireridValid = false;

                // Ids that fail to parse stay 0 and are still sent to the service.
                int.TryParse(nodeId, out id);
                long.TryParse(bankId, out bankLongId);


                ValidateAcquirerTerminalIdRes resp = CheckAcquirerId(acquirerTerminalId, bankLongId, id);
            // Only a Success response marks the id valid. A null response, or a Failure without
            // errors, returns invalid with an empty message.
            if (resp != null && resp.Success == SuccessEnum.Success)
            {
                acquireridValid = true;
            }
            else if (resp != null && resp.Success == SuccessEnum.Failure)
            {
                    if (resp.Errors != null && resp.Errors.Count > 0)
                    {
                        errorMsg = resp.Errors[0];
                    }
                }

                if (!acquireridValid)
                {
                    // These Json calls leave out JsonRequestBehavior.AllowGet, which MVC needs
                    // only for GET requests; this action accepts POST only.
                    return Json(new { isAcquireridValid = false, msg = errorMsg });
            }
            }

            errorMsg = string.Empty;

            return Json(new { isAcquireridValid = true, msg = errorMsg });
        }

        /// <summary>
        /// Wraps the three values in a validation request and calls the terminal service directly,
        /// without SecureExecute.
        /// </summary>
        private ValidateAcquirerTerminalIdRes CheckAcquirerId(string acquirerTerminalId, long bankId, int nodeId)
        {
            ValidateAcquirerTerminalIdReq req = new ValidateAcquirerTerminalIdReq
            {
                NodeId = nodeId,
                AcquirerTerminalId = acquirerTerminalId,
                BankId = bankId
            };
            return TerminalManagementHelper.Instance.ValidateAcquirerTerminalId(req);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckQRNodeRelatedToWebTerminal(int? nodeId)
        {
            bool isPairedWithTerminal = false;
            FetchTerminalReq req = new FetchTerminalReq
            {
                NodeId = nodeId ?? 0
            };
            // A null nodeId is sent as 0. The node counts as paired only when a terminal comes
            // back with a TerminalId greater than 0.
            FetchTerminalRes res = base.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchWebTerminalByQRNode, req);
            if (res != null && res.Terminal != null && res.Terminal.TerminalId > 0)
            {
                isPairedWithTerminal = true;
            }

            // pairedTerminalId is read only when pairing is true; otherwise 0 is sent.
            return Json(new { isPairedWithTerminal = isPairedWithTerminal, pairedTerminalId = (isPairedWithTerminal ? res.Terminal.TerminalId : 0) }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Every path reports that the limit is exceeded, except one: a merchant that is found, has
        /// IsPayLink set, and whose ECOMM terminal count response shows an EntityCount.Count of 1
        /// or less.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckCountOfWebTerminalForMerchant(string merchantRefID)
        {
            if (!String.IsNullOrEmpty(merchantRefID))
            {
                Merchant merchant = new Merchant();

                // Convert.ToInt32 throws on text that is not numeric. Empty text never reaches
                // this point.
                FetchMerchantReq merchantReq = new FetchMerchantReq()
                {
                    MerchantRefId = Convert.ToInt32(merchantRefID),
                    AggregatorServices = true
                };

                FetchMerchantRes merchantRes = base.SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant, merchantReq);
                if (merchantRes.Merchant == null) return Json(new { isCountOfWebTermExceed = true }, JsonRequestBehavior.AllowGet);
                merchant = merchantRes.Merchant;
                if (merchant.IsPayLink)
                {

                    FetchCountRes fetchCountRes = base.SecureExecute<FetchCountReq, FetchCountRes>(CountManagementHelper.Instance.GetCount,
                                new FetchCountReq()
                                {
                                    Entity = CountEntities.Terminal,
                                    merchantRefID = Convert.ToInt32(merchantRefID),
                                    TerminalTypeId = (int)TerminalTypes.ECOMM_TERMINAL
                                });
                    // A null count response is treated as not exceeded, the same as a count of 0
                    // or 1.
                    if (fetchCountRes != null && fetchCountRes.EntityCount.Count > 1)
                    {
                        return Json(new { isCountOfWebTermExceed = true }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { isCountOfWebTermExceed = false }, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            // Reached for an empty merchantRefID and for merchants without IsPayLink.
            return Json(new { isCountOfWebTermExceed = true }, JsonRequestBehavior.AllowGet);
        }
    }
}
