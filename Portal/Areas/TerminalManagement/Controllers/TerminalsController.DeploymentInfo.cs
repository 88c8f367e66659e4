/*
 * Builds the data behind the terminal deployment screens and answers the AJAX checks those screens
 * make. FillLookups fills a DeployTerminalViewModel with every dropdown it needs; most lists are
 * loaded only when a bank is known, and the serial and digital QR lists also depend on the
 * terminal type and merchant already chosen. The two branch helpers append anonymous branch items
 * to a shared List<object>, which ends up serialized as JSON for the page. The posted actions look
 * up merchant branches, wallet numbers and bank channel flags and return JSON. DeploymentInfo
 * turns the channel flags into a readable summary line for the confirmation view.
 */
#region Usings

using CommunicationHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.BankMessages;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using Common.Message.TerminalMessages;
using CTMS.Constants;
using Framework.Definitions;
using Newtonsoft.Json;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
#endregion

namespace Portal.Areas.TerminalManagement.Controllers
{
    public partial class TerminalsController : BaseController
    {
        #region Private Methods

        /// <summary>
        /// Fills every lookup and dropdown on the model in place. bankId scopes the templates,
        /// application versions, hosts and inventory lists. isPayOnDelivery is passed through to
        /// the inventory lookup, and aggregatorId stands in for the merchant when
        /// PrimaryMerchantRefId is 0.
        /// </summary>
        private void FillLookups(DeployTerminalViewModel model, long? bankId,
            bool isTahweel = false, bool isMVisa = false, bool isPayOnDelivery = false, int? aggregatorId=null)
        {
            // Starts a fresh mVisa account object each time, so any value already on the model is
            // replaced.
            model.TerminalmVisaAccount = new mVisaAccount();
            LookupManagementHelper lookupMgmt = LookupManagementHelper.Instance;
            var banksList = lookupMgmt.GetLookup(LookupEntities.Banks);
            model.BanksList = banksList.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });

            List<Lookup> templates = new List<Lookup>();
            List<Lookup> tempApplicationVersions = new List<Lookup>();
            // Templates and versions load for any bankId that has a value, including 0. The hosts
            // and inventory blocks below need bankId > 0, which is false for both null and 0.
            if (bankId.HasValue)
            {
                templates = lookupMgmt.GetLookup(LookupEntities.TerminalTemplates, parent1Id: bankId.Value);
                tempApplicationVersions = lookupMgmt.GetLookup(LookupEntities.ApplicationVersions, parent1Id: bankId.Value);
            }

            model.TemplateList = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.TerminalTemplateId,
                ControlName = ControlPropertyConstants.TerminalTemplateName,
                Label = ControlPropertyConstants.TerminalTemplate,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(templates, null),
            };

            model.Applist = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.ApplicationVersionId,
                ControlName = ControlPropertyConstants.ApplicationVersionName,
                Label = ControlPropertyConstants.ApplicationVersion,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(tempApplicationVersions, null)
            };

            var terminalTypes = lookupMgmt.GetLookup(LookupEntities.TerminalType);
            // The sort is on Value as text, so "10" comes before "2".
            terminalTypes = terminalTypes.OrderBy(l => l.Value).ToList();
            model.TerminalTypeList = new List<SelectListItem>();
            model.TerminalTypeList.AddRange(terminalTypes.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value }));
            // The placeholder is inserted after sorting so it always stays at index 0, with a null
            // value.
            model.TerminalTypeList.Insert(0, new SelectListItem { Text = "Select...", Value = null });

            List<Lookup> hosts = new List<Lookup>();
            if (bankId > 0)
            {
                var supChannel = GetSupportChannel(isTahweel, isMVisa);
                hosts = lookupMgmt.GetLookup(LookupEntities.BankHosts, parent1Id: bankId.Value);
            }

            model.HostList = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.WT_HostRefId,
                ControlName = ControlPropertyConstants.WT_HostRefName,
                Label = ControlPropertyConstants.Host,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(hosts, null),
            };

            // Stays empty here, so the page starts with the JSON text "[]" and an empty branch
            // picker, which is filled later through GetMerchantBranches.
            var tempMerchantBranches = new List<object>();

            model.BranchesListModel = new MultiSelectListModel
            {
                ControlId = "Branches",
                Items = new List<SelectListItem>(),
                PlaceHolder = "Select merchant branch...",
                IsMultiSelect = true,
            };

            model.MerchantsBranchesJson = JsonConvert.SerializeObject(tempMerchantBranches);

            if (string.IsNullOrWhiteSpace(model.Terminal.WT_PublicKey)) // In case of a new terminal
            {
                // The "N" format gives 32 hex digits with no hyphens. An existing key is left
                // untouched, so redisplaying the form does not change it.
                model.Terminal.WT_PublicKey = Guid.NewGuid().ToString("N");
            }

            var inventoryItems = new List<Lookup>();
            // Serials are listed only once both the bank and the terminal type are known, since
            // the lookup is keyed on both as parent1Id and parent2Id.
            if (bankId > 0 && model.Terminal != null && model.Terminal.TerminalTypeId > 0)
            {
                inventoryItems = lookupMgmt.GetLookup(LookupEntities.Inventory, parent1Id: bankId.Value, parent2Id: model.Terminal.TerminalTypeId.Value, isPayOnDelivery: isPayOnDelivery);
            }
            model.InventoryItems = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.InventoryId,
                Label = ControlPropertyConstants.TerminalSerial,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(inventoryItems, null)
            };

            // With no primary merchant (0), the aggregator id is used; otherwise the first
            // terminal merchant's ref id is used.
            var terminalMerchantRefId=(model.PrimaryMerchantRefId == 0)?aggregatorId:model.Terminal.TerminalMerchants.FirstOrDefault().MerchantRefId;

            var digitalQrTerminals = new List<Lookup>();
            // The QR terminal list is fetched only for a Tahweel terminal with a merchant, a
            // terminal type and a resolved merchant ref id. Otherwise the combo is built with no
            // items.
            if (model.PrimaryMerchantRefId > 0 && model.Terminal != null && model.Terminal.TerminalTypeId > 0
                && model.Terminal.IsTahweel && terminalMerchantRefId.HasValue)
            {
                var fetchLookupReq=new FetchLookupReq{Entity=LookupEntities.DigitalQrTerminalsByMerchant,MerchantRefId=terminalMerchantRefId.Value};
                var fetchLookupRes=SecureExecute<FetchLookupReq, FetchLookupRes>(CommunicationHelper.LookupManagementHelper.Instance.GetLookup, fetchLookupReq);
                // A null lookup from the service keeps the empty list, so the combo below still
                // gets a non-null source.
                if (fetchLookupRes.Lookup != null)
                {
                    digitalQrTerminals = fetchLookupRes.Lookup;
                }

            }

            model.DigitalQrTerminals = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.DigQRNodeId,
                ControlName= ControlPropertyConstants.DigQRNodeName,
                Label = ControlPropertyConstants.DigQRTerminal,
                IsRequired = true,
                Items = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(digitalQrTerminals, null)
            };

            // The values "1" and "2" are what the form posts back for the user name type.
            model.TerminalUserNameType = new List<SelectListItem>
            {
                new SelectListItem{ Text = "Mobile", Value = "1" }, new SelectListItem { Text=Resources.PortalResource.TerminalId,Value="2"}
            };

            model.NotificationMethod = new List<SelectListItem>();
            // Each notification method becomes an option whose value is its key as text and whose
            // label is its value.
            foreach(var item in NotificationMethod.MethodData)
            {
                model.NotificationMethod.Add(new SelectListItem {Text=item.Value,Value=item.Key.ToString() });
            }
            //Language VPOS


            if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.Local.ToString().ToUpper())
            {
                // A single empty entry means nothing is preselected until a stored comma-separated
                // option string replaces it. For example, "AR,FR" preselects AR and FR.
                string[] selected = new[] { "" };

                // Created on demand so the reads below cannot hit a null config.
                if (model.VposTerminalConfig == null)
                {
                    model.VposTerminalConfig = new VposTerminalConfig();
                }

                if (!string.IsNullOrWhiteSpace(model.VposTerminalConfig.LangaugeOption))
                {
                    selected = model.VposTerminalConfig.LangaugeOption.Split(',');
                }

                //Languge Options
                var langOptions = new List<SelectListItem>{
                    new SelectListItem{Text="AR",Value="AR", Selected=selected != null && selected.Contains("AR")},
                    new SelectListItem{Text="EN",Value="EN", Selected=selected != null && selected.Contains("EN")},
                    new SelectListItem{Text="FR",Value="FR", Selected=selected != null && selected.Contains("FR")}
                };

                model.LanguageOptionListModel = new MultiSelectListModel()
                {
                    ControlId = "AllowedLangaugeOption",
                    Items = langOptions,
                    PlaceHolder = "Select Language options...",
                    Label = "Language Option",
                    IsMultiSelect = true
                };

                //Available Tabs

                var tabs = new List<SelectListItem>{
                    new SelectListItem{ Text="1- Dashboard",Value="1",Selected=selected != null && selected.Contains("1")},
                    new SelectListItem{ Text="2- Payment",Value="2",Selected=selected != null && selected.Contains("2")},
                    new SelectListItem{ Text="3- Services",Value="3",Selected=selected != null && selected.Contains("3")},
                    new SelectListItem{ Text="4- Help",Value="4",Selected=selected != null && selected.Contains("4")},
                };

                model.AvailableTabsListModel = new MultiSelectListModel()
                {
                    ControlId = "AvailableTabsOption",
                    Items = tabs,
                    PlaceHolder = "Select Available Tabs...",
                    Label = "Available Tabs",
                    IsMultiSelect = true
                };
            }

            // The groups come from a comma-separated configuration value, after a leading
            // "Select..." entry with an empty value. For example, "A,B" yields Select..., A, B.
            // Items are not trimmed, so "A, B" gives " B".
            var ParamterGroup = GetConfParam(ConfParameterConstants.MerchantTerminalGroups);
            model.TerminalGroups = new List<SelectListItem>();
            model.TerminalGroups.Add(new SelectListItem { Text = "Select...", Value = "" });
            if (ParamterGroup != null)
            {
                if (!string.IsNullOrWhiteSpace(ParamterGroup.ParamValue))
                {
                    if (ParamterGroup.ParamValue.Contains(","))
                    {
                        string[] ParamsGroup = ParamterGroup.ParamValue.Split(',');
                        foreach (var group in ParamsGroup)
                        {
                            model.TerminalGroups.Add(new SelectListItem { Text = group, Value = group });
                        }
                    }
                    else
                    {
                        model.TerminalGroups.Add(new SelectListItem { Text = ParamterGroup.ParamValue, Value = ParamterGroup.ParamValue });
                    }
                }

            }
        }

        /// <summary>
        /// Returns the branches of one merchant as dropdown items whose value is
        /// "merchantRefId-branchId", for example 15-3. Data is already a JSON string, so JsonResult
        /// encodes it again and the client must parse the result twice. Success is false and the
        /// list is empty when the merchant has no branches. The current user's bank is passed to
        /// CheckDataAuth before the fetch.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetMerchantBranches(int merchanReftId)
        {
            var success = false;
            var merchantBranches = new List<SelectListItem>();
            var fetchMerchantBranchRequest = new FetchAllMerchantBranchReq { MerchantRefId = merchanReftId };
            CheckDataAuth(CurrentUser.Profile.BankId);
            var fetchMerchantBranchResponse = SecureExecute<FetchAllMerchantBranchReq, FetchAllMerchantBranchRes>(CommunicationHelper.MerchantManagementHelper.Instance.GetAllMerchantBranches, fetchMerchantBranchRequest);
            if (fetchMerchantBranchResponse.MerchantBranches != null && fetchMerchantBranchResponse.MerchantBranches.Any())
            {
                merchantBranches = fetchMerchantBranchResponse.MerchantBranches.ConvertAll(e => new SelectListItem { Text = e.Name, Value = string.Format("{0}-{1}", merchanReftId, e.Id) });
                success = true;
            }
            var resp = new
            {
                Success = success,
                merchantBranches = merchantBranches
            };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(resp),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Rebuilds the branch JSON after a postback. The primary merchant, when &gt; 0, is added
        /// to the caller's allowedMerchants list itself. Only ids found among the merchants
        /// dropdown values are fetched. A branch is marked selected when its "ref-branch" key is
        /// among the posted Branches; with a null Branches array, none are selected.
        /// </summary>
        private void getPostBackSelectedMerchantBranches(int PrimaryMerchantRefId, List<string> allowedMerchants, string[] Branches, List<SelectListItem> merchants, List<object> merchantsBranchesJson)
        {
            if (PrimaryMerchantRefId > 0)
            {
                allowedMerchants.Add(PrimaryMerchantRefId.ToString());
            }
            foreach (var item in allowedMerchants)
            {
                var selectedMerchant = merchants.FirstOrDefault(m => m.Value == item);
                if (selectedMerchant != null)
                {
                    // item matched a dropdown value, which is expected to be numeric text here.
                    int merchantRefId = Convert.ToInt32(item);
                    var fetchMerchantBranchRequest = new FetchAllMerchantBranchReq { MerchantRefId = merchantRefId };
                    var fetchMerchantBranchResponse = SecureExecute<FetchAllMerchantBranchReq, FetchAllMerchantBranchRes>(CommunicationHelper.MerchantManagementHelper.Instance.GetAllMerchantBranches, fetchMerchantBranchRequest);
                    if (fetchMerchantBranchResponse.MerchantBranches != null && fetchMerchantBranchResponse.MerchantBranches.Any())
                    {
                        var jsonMerchantBranches = fetchMerchantBranchResponse.MerchantBranches.ConvertAll(e => new
                        {
                            Text = e.Name,
                            Value = string.Format("{0}-{1}", merchantRefId, e.Id),
                            MerchantName = selectedMerchant.Text,
                            merchantRefId = merchantRefId,
                            Selected = Branches != null && Branches.Any(b => b == string.Format("{0}-{1}", merchantRefId, e.Id))
                        });
                        merchantsBranchesJson.AddRange(jsonMerchantBranches);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one merchant's branches to the shared JSON list. A branch is selected only when
        /// the terminal has a merchant entry with both the same ref id and the same branch id. A
        /// null terminalMerchants list selects nothing.
        /// </summary>
        private void getSelectedMerchantBranches(List<TerminalMerchantDetails> terminalMerchants, List<object> merchantsBranchesJson, string merchanrName, int merchantRefId)
        {
            var fetchMerchantBranchRequest = new FetchAllMerchantBranchReq { MerchantRefId = merchantRefId };
            var fetchMerchantBranchResponse = SecureExecute<FetchAllMerchantBranchReq, FetchAllMerchantBranchRes>(CommunicationHelper.MerchantManagementHelper.Instance.GetAllMerchantBranches, fetchMerchantBranchRequest);
            if (fetchMerchantBranchResponse.MerchantBranches != null && fetchMerchantBranchResponse.MerchantBranches.Any())
            {
                var jsonMerchantBranches = fetchMerchantBranchResponse.MerchantBranches.ConvertAll(e => new
                {
                    Text = e.Name,
                    Value = string.Format("{0}-{1}", merchantRefId, e.Id),
                    MerchantName = merchanrName,
                    merchantRefId = merchantRefId,
                    Selected = terminalMerchants != null && terminalMerchants.Any(tm => tm.MerchantRefId == merchantRefId && tm.MerchantBranchId == e.Id)
                });
                merchantsBranchesJson.AddRange(jsonMerchantBranches);
            }
        }

        /// <summary>
        /// Shows the deployment confirmation with the enabled channels joined by commas. For
        /// example, card plus Tahweel gives "Card, Meeza Digital", and no channels give an empty
        /// string.
        /// </summary>
        public ActionResult DeploymentInfo(DeploymentInfoViewModel model)
        {
            ViewBag.Success = "Terminal has been deployed";
            model.AllowedChannels = string.Empty;
            if (model.IsCard)
            {
                model.AllowedChannels += "Card, ";
            }
            if (model.IsTahweel)
            {
                model.AllowedChannels += "Meeza Digital, ";
            }
            if (model.IsMVisa)
            {
                model.AllowedChannels += "MVisa";
            }
            // Strips the separator left after the last enabled channel. MVisa adds none, so the
            // text is unchanged when it is last.
            model.AllowedChannels = model.AllowedChannels.TrimEnd(',', ' ');
            return View(model);
        }

        /// <summary>
        /// Checks a mobile number with the merchant service and reports success only when the
        /// result is OK. With a result of None, the first error text is returned. A blank number
        /// returns failure with no call made.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckWalletNumber(string MobileNumber)
        {
            if (string.IsNullOrWhiteSpace(MobileNumber))
                return Json(new { IsSuccess = false, errorMessage = string.Empty }, JsonRequestBehavior.AllowGet);

            // Every "+2" is removed, not just a leading one. For example, "+20123" becomes "0123".
            var checkWalletNumberReq = new CheckWalletNumberReq { MobileNumber = MobileNumber.Replace("+2", string.Empty) };
            var isSuccess = false;
            var errorMessage = string.Empty;
            var response = MerchantManagementHelper.Instance.CheckWalletNumber(checkWalletNumberReq);
            if (response != null && response.Success == SuccessEnum.OK)
            {
                isSuccess = true;
            }
            if (response != null && response.Success == SuccessEnum.None)
            {
                errorMessage = response.Errors[0];
            }

            return Json(new { IsSuccess = isSuccess, errorMessage = errorMessage }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reports which digital channels and options a bank has, for the client-side form.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckBankIsMVisaIsTahweel(long bankId)
        {
            var fetchBankReq = new FetchBankReq
            {
                BankId = bankId
            };
            var fetchBankRes = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, fetchBankReq);
            var isMVisa = fetchBankRes.BankConfiguration.DigQR_IsmVisa;
            var isTahweel = fetchBankRes.BankConfiguration.DigQR_IsTahweel;
            var isPayOnDelivery = fetchBankRes.BankInfo.IsPayOnDelivery;
            var YallaPay = fetchBankRes.BankInfo.YallaPay;
            // Tahweel counts as on when the bank flag is set or when a Tahweel scheme exists with
            // a non-zero CubeBankId.
            if (fetchBankRes.BankTahweelScheme != null && fetchBankRes.BankTahweelScheme.CubeBankId != 0)
            {
                isTahweel = true;
            }
            return Json(new { IsmVisa = isMVisa, IsTahweel = isTahweel, IsPayOnDelivery = isPayOnDelivery, YallaPay = YallaPay }, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
