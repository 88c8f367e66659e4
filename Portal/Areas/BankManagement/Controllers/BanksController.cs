using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.Areas.BankManagement.ViewModels;
using Common.Message.BankMessages;
using Common.Message.LookupMessages;
using Common.Message.ConfParamaterMessages;
using Common.Message.CountMessages;
using CommunicationHelper;
using CTMS.Helper.HtmlHelpers;
using AdvancedAuditing.Models;
using CTMS.Constants;
using Common.Message;
using CTMS.Helper;
using Common.Exceptions;
using Common.Message.HostMessages;
using System.Web.Script.Serialization;

namespace Portal.Areas.BankManagement.Controllers
{
    [Authorize(Roles = "Admin")]
    public class BanksController : BaseController
    {
        [Audit(AuditingLevel = 2, OperationType = -1)]
        public ActionResult Index(BanksModel model)
        {
            // SaveHostsOrder stores the grid filters here, so the list comes back with the same
            // search after hosts are reordered.
            if (TempData["SearchValues"] != null)
            {
                model = (BanksModel)TempData["SearchValues"];
            }
            if (model != null)
            {
                SearchBankReq request = new SearchBankReq
                {
                    Name = model.BankName,
                    Code = model.BankCode

                };
                request.DisplayLength = CTMS.Constants.PortalConstants.GridDisplayLength;
                // The offset assumes 1-based pages. For example, page 2 with a length of 10 starts
                // at row 10.
                request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
                request.SortCol = model.grid_column;
                request.SortDir = model.grid_dir.ToString();
                if (model.IsForExport)
                {
                    request.DisplayLength = int.MaxValue;
                    request.DisplayStart = 0;
                }
                request.IsForExport = model.IsForExport;

                SearchBankRes response = SecureExecute<SearchBankReq, SearchBankRes>(BankManagementHelper.Instance.DoBankSearch, request);
                if (response != null)
                {
                    model.Banks = response.Banks;
                    model.ItemsCount = response.TotalCount;
                    model.CurrentPage = model.grid_page;


                }

                if (model.IsForExport)
                {
                    // The export answer uses the keys FilePath and Success, which differ from the
                    // balance export's url and flag.
                    if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                    {
                        return Json(new
                        {
                            FilePath = GetExportFileUrl(response.ExportFileUrl),
                            Success = true
                        }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    if (Request.IsAjaxRequest())
                    {
                        return PartialView("_ViewAllRecords", model);
                    }
                    else
                        return View(model);
                }
            }
            else
                return View(model);
        }

        /// <summary>
        /// GetBank is called even for editID -1. In that case an empty view model is shown.
        /// </summary>
        public ActionResult Details(int editID)
        {
            FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, new FetchBankReq { BankId = editID });
            BankViewModel viewModel = new BankViewModel();
            if (editID > -1)
            {
                viewModel.Bank = response.Bank;
                viewModel.BankTahweelScheme = response.BankTahweelScheme;
                viewModel.BankConfiguration = response.BankConfiguration;
                if (response.BankOnusBinList != null && response.BankOnusBinList.Any())
                {
                    viewModel.BankOnusBinList = new List<BankBinOnusViewModel>();
                    foreach (var item in response.BankOnusBinList)
                    {
                        var obj = new BankBinOnusViewModel();
                        obj.BankId = item.BankId;
                        obj.Bin = item.Bin;
                        obj.Id = item.Id;
                        obj.IsDeleted = item.IsDeleted;
                        obj.InsertionDate = item.InsertionDate;
                        viewModel.BankOnusBinList.Add(obj);
                    }
                }
                viewModel.BankHostAllList = response.BankHostAllList;
                return PartialView("_Details", viewModel);
            }
            else return PartialView("_Details", viewModel);
        }
        [HttpPost]
        public ActionResult ValidateHostWithMerchant(int hostRefId, int bankId)
        {
            var errMsg = "This Host in enabled on merchant/s, Please disable it on merchant/s";
            ValidateHostWithMerchantRes response = SecureExecute<ValidateHostWithMerchantReq, ValidateHostWithMerchantRes>(HostManagementHelper.Instance.ValidateHostWithMerchant,
            new ValidateHostWithMerchantReq
            {
                BankId = bankId,
                HostRefId = hostRefId,
            });

            // IsValid is true only when the host is not attached to any merchant of the bank.
            return Json(new
            {
                IsValid = (!response.isAttachedToMerchant),
                ErrorMessage = (!response.isAttachedToMerchant) ? string.Empty : errMsg,
            });
        }
        /// <summary>
        /// An editID above -1 edits that bank. -1 prepares an empty form for a new bank.
        /// </summary>
        public ActionResult Create(int editID)
        {
            BankViewModel viewModel = new BankViewModel();
            FetchBankRes bankRes = null;

            if (editID > -1)
            {
                bankRes = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, new FetchBankReq { BankId = (long)Convert.ToInt32(editID) });
                var request = new FetchAllHostReq
                {
                    BankId = bankRes.Bank.Id

                };
                var response = SecureExecute<FetchAllHostReq, FetchAllHostRes>(HostManagementHelper.Instance.GetAllHosts, request);
                viewModel.LinkedAppName = bankRes != null ? bankRes.LinkedAppName : "";
                // The flag arrives as text and counts only when it equals "true", ignoring case.
                viewModel.IsMDRExceptionl = bankRes != null && (bankRes.IsMDRExceptional.ToLower() == "true") ? true : false;
                viewModel.Bank = bankRes.Bank;
                viewModel.BankTahweelScheme = bankRes.BankTahweelScheme;
                viewModel.DataTransferFile = bankRes.DataTransferFile;
                viewModel.BankConfiguration = bankRes.BankConfiguration;
                viewModel.MerchantAppName = bankRes.MerchantAppName;
                // The mVisa BIN is stored with 8 characters but edited as the first 6. For
                // example, "12345600" shows as "123456". CheckmVisaBin appends "00" to the 6
                // digits.
                if (!string.IsNullOrWhiteSpace(viewModel.BankConfiguration.mVisaBin) && viewModel.BankConfiguration.mVisaBin.Length == 8)
                {
                    viewModel.BankConfiguration.mVisaBin = viewModel.BankConfiguration.mVisaBin.Substring(0, 6);
                }

                viewModel.BankOnusBinList = new List<BankBinOnusViewModel>();
                if (bankRes.BankOnusBinList != null && bankRes.BankOnusBinList.Any())
                {
                    viewModel.BankOnusBinList = new List<BankBinOnusViewModel>();
                    foreach (var item in bankRes.BankOnusBinList)
                    {
                        var obj = new BankBinOnusViewModel();
                        obj.BankId = item.BankId;
                        obj.Bin = item.Bin;
                        obj.Id = item.Id;
                        obj.IsDeleted = item.IsDeleted;
                        obj.InsertionDate = item.InsertionDate;
                        viewModel.BankOnusBinList.Add(obj);
                    }
                }
                // The "bankBinOnus" entry is the working BIN list shared by AddBinOnus,
                // DeleteBinOnus, GridBinOnusPartial and the POST Create. TempData.Keep at the end
                // of this action keeps it for those requests.
                TempData["bankBinOnus"] = viewModel.BankOnusBinList;
                viewModel.BankHostsList = bankRes.BankHostList;
                viewModel.BankHostAllList = bankRes.BankHostAllList;

                // The "0" entry is the placeholder and always stays first.
                viewModel.HostsForPoints = new List<SelectListItem>() { new SelectListItem() { Text = "Select...", Value = "0" } };
                if (viewModel.BankHostAllList != null && viewModel.BankHostAllList.Any())
                {
                    viewModel.HostsForPoints.AddRange(viewModel.BankHostAllList.OrderBy(l => l.HostName).ToList().ConvertAll(x => new SelectListItem { Text = x.HostName, Value = x.HostRefId.ToString() }));
                }
            }
            else
            {
                viewModel.Bank = new Bank { IsActive = true };
                //All Ecommerce HostsList
                var requestAllecomerce = new FetchAllHostReq
                {
                    IsGetway = true,
                    IsMIGSMPGS = true

                };
                var ecomHostsList = SecureExecute<FetchAllHostReq, FetchAllHostRes>(HostManagementHelper.Instance.GetAllHosts, requestAllecomerce);
                if (ecomHostsList != null && ecomHostsList.Hosts != null)
                {
                    // AllGetWayEcom and AllGetWayPOS are built by separate ConvertAll calls. They
                    // hold distinct objects, so selecting a host in one list does not mark it in
                    // the other.
                    viewModel.AllGetWayEcom = ecomHostsList.Hosts.ConvertAll(h =>
                    {
                        OrderHost itm = new OrderHost();
                        itm.ID = h.HostId.GetValueOrDefault();
                        itm.Name = h.HostName;
                        itm.IsSelected = false;
                        return itm;
                    }
                    );
                }

                if (ecomHostsList != null && ecomHostsList.Hosts != null)
                {
                    viewModel.BankHostsList = ecomHostsList.HostsMigsMpgs.ConvertAll(h =>
                    {
                        BankHostVM itm = new BankHostVM();
                        itm.HostName = h.HostName;
                        itm.HostRefId = h.HostRefId;
                        itm.IsEnabled = false;
                        return itm;
                    }
                    );
                }
                if (ecomHostsList != null && ecomHostsList.Hosts != null)
                {
                    viewModel.AllGetWayPOS = ecomHostsList.Hosts.ConvertAll(h =>
                    {
                        OrderHost itm = new OrderHost();
                        itm.ID = h.HostId.GetValueOrDefault();
                        itm.Name = h.HostName;
                        itm.IsSelected = false;
                        return itm;
                    }
                    );
                }
                viewModel.BankConfiguration = new BankConfiguration();
                TempData["bankBinOnus"] = new List<BankBinOnusViewModel>();
                viewModel.BankOnusBinList = new List<BankBinOnusViewModel>();
                // The default merchant app name depends on the Environment resource value.
                viewModel.MerchantAppName = Resources.PortalResource.Environment.Equals("CYDAREL") ? "CYDAREL" : "VPOS";
                viewModel.BankConfiguration.IsMerchantApp = true;
                viewModel.BankConfiguration.IsMobileSDK = true;
            }
            // The settlement types are not posted back, so the same three items are rebuilt in the
            // POST action before any redisplay.
            List<SelectListItem> SettlementTypeList = new List<SelectListItem>();
            SettlementTypeList.Add(new SelectListItem() { Text = SettlementType.Settlement.ToString(), Value = ((int)SettlementType.Settlement).ToString() });
            SettlementTypeList.Add(new SelectListItem() { Text = SettlementType.Both.ToString(), Value = ((int)SettlementType.Both).ToString() });
            SettlementTypeList.Add(new SelectListItem() { Text = SettlementType.POST.ToString(), Value = ((int)SettlementType.POST).ToString() });
            viewModel.SettlementTypeList = SettlementTypeList;
            FetchLookupReq fetchLookupReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Currency
            };
            FetchLookupRes fetchLookupRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchLookupReq);
            if (fetchLookupRes.Lookup != null)
            {
                viewModel.Currencies = fetchLookupRes.Lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
                // The empty-value placeholder is inserted after sorting so it stays at the top.
                viewModel.Currencies.Insert(0, new SelectListItem { Text = "Select...", Value = "" });

                SelectListItem selectedCurr = null;
                // In the CTMS environment an existing bank preselects its saved currency by value.
                // Every other case, including a new bank in CTMS, preselects by display text: the
                // Libya constant when IsLibya is "true", otherwise the default constant.
                if (bankRes != null && Resources.PortalResource.Environment.Equals("CTMS"))
                {
                    selectedCurr = viewModel.Currencies.FirstOrDefault(s => s.Value == bankRes.DefaultCurrencyCode);
                }
                else if (Resources.PortalResource.IsLibya.ToLower() == "true")
                {
                    selectedCurr = viewModel.Currencies.FirstOrDefault(s => s.Text == CTMS.Constants.PortalConstants.LibyaDefaultSettlementCurrency);
                }
                else
                {
                    selectedCurr = viewModel.Currencies.FirstOrDefault(s => s.Text == CTMS.Constants.PortalConstants.DefaultSettlementCurrency);
                }

                if (selectedCurr != null)
                {
                    selectedCurr.Selected = true;
                }
            }
            // This keeps "bankBinOnus" and any other TempData entries alive for the next request.
            TempData.Keep();
            return View("_Update", viewModel);
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failure redisplays _Update. The select
        /// lists and host list are filled before the first check, so every redisplay has them.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(BankViewModel model, HttpPostedFileBase LogoImg, HttpPostedFileBase MonoLogoImg, HttpPostedFileBase LightBoxLogoImg, string searchValues)
        {

            // Uploads are checked only when at least one file was sent. A rejected file throws
            // instead of adding a model error.
            if (LogoImg != null || MonoLogoImg != null || LightBoxLogoImg != null)
            {
                List<HttpPostedFileBase> allRecivedFiles = new List<HttpPostedFileBase>();
                if (LogoImg != null)
                {
                    allRecivedFiles.Add(LogoImg);
                }
                if (MonoLogoImg != null)
                {
                    allRecivedFiles.Add(MonoLogoImg);
                }
                if (LightBoxLogoImg != null)
                {
                    allRecivedFiles.Add(LightBoxLogoImg);
                }
                if (!IsValidFile(allRecivedFiles, 5, new List<string> { ".png", ".jpg", ".jpeg", ".gif", ".bmp" }, true))
                {
                    throw new SOLRANEXSystemException("Invalid File");
                }
            }
            List<SelectListItem> SettlementTypeList = new List<SelectListItem>();
            SettlementTypeList.Add(new SelectListItem() { Text = SettlementType.Settlement.ToString(), Value = ((int)SettlementType.Settlement).ToString() });
            SettlementTypeList.Add(new SelectListItem() { Text = SettlementType.Both.ToString(), Value = ((int)SettlementType.Both).ToString() });
            SettlementTypeList.Add(new SelectListItem() { Text = SettlementType.POST.ToString(), Value = ((int)SettlementType.POST).ToString() });
            model.SettlementTypeList = SettlementTypeList;

            FetchBankRes bankRes = null;
            // Only an existing bank is fetched here. This response is reused below to decide
            // between insert and update.
            if (model.Bank.Id > 0)
            {
                bankRes = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, new FetchBankReq { BankId = (long)Convert.ToInt32(model.Bank.Id) });
                if (bankRes != null)
                {
                    model.BankHostAllList = bankRes.BankHostAllList;
                    model.HostsForPoints = new List<SelectListItem>() { new SelectListItem() { Text = "Select...", Value = "0" } };
                    if (model.BankHostAllList != null && model.BankHostAllList.Any())
                    {
                        model.HostsForPoints.AddRange(model.BankHostAllList.OrderBy(l => l.HostName).ToList().ConvertAll(x => new SelectListItem { Text = x.HostName, Value = x.HostRefId.ToString() }));
                    }
                }

            }

            //Bind lookup 
            FetchLookupReq fetchLookupReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Currency
            };
            FetchLookupRes fetchLookupRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchLookupReq);
            if (fetchLookupRes.Lookup != null)
            {
                model.Currencies = fetchLookupRes.Lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
                model.Currencies.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
                SelectListItem selectedCurr = null;
                if (bankRes != null && Resources.PortalResource.Environment.Equals("CTMS"))
                {
                    selectedCurr = model.Currencies.FirstOrDefault(s => s.Value == bankRes.DefaultCurrencyCode);
                }
                else if (Resources.PortalResource.IsLibya.ToLower() == "true")
                {
                    selectedCurr = model.Currencies.FirstOrDefault(s => s.Text == CTMS.Constants.PortalConstants.LibyaDefaultSettlementCurrency);
                }
                else
                {
                    selectedCurr = model.Currencies.FirstOrDefault(s => s.Text == CTMS.Constants.PortalConstants.DefaultSettlementCurrency);
                }
                if (selectedCurr != null)
                {
                    selectedCurr.Selected = true;
                }
            }
            // The BIN list kept in TempData replaces whatever list was posted.
            if ((List<BankBinOnusViewModel>)TempData["bankBinOnus"] != null)
                model.BankOnusBinList = (List<BankBinOnusViewModel>)TempData["bankBinOnus"];
            TempData.Keep();

            // Enabling Onus BINs with an empty list is rejected. A null list does not trigger this
            // check.
            if (model.BankOnusBinList != null && model.BankOnusBinList.Count == 0 && model.BankConfiguration.ISBinOnus)
            {
                ModelState.AddModelError("BankConfiguration.ISBinOnus", "Please, make sure to add Onus card BINs or disable (Bank Onus Card BINs)");
                return View("_Update", model);
            }
            // Turning mVisa off is refused while the Merchant count for this bank is above zero.
            // The check also runs for a new bank, with Id 0.
            if (!model.BankConfiguration.DigQR_IsmVisa)
            {
                var countReq = new FetchCountReq { BankId = (long)Convert.ToInt32(model.Bank.Id), Entity = CountEntities.Merchant };
                var countRes = SecureExecute<FetchCountReq, FetchCountRes>(CountManagementHelper.Instance.GetCount, countReq);
                if (countRes.EntityCount.Count > 0)
                {
                    ModelState.AddModelError(string.Empty, "Cannot disable mVisa option, please suspend or disable it on all bank related merchants or terminals");
                    return View("_Update", model);
                }
            }
            if (!string.IsNullOrWhiteSpace(model.BankConfiguration.mVisaBin))
            {
                int num = 0;

                // The BIN must parse as an int and be exactly 8 characters long.
                if (!int.TryParse(model.BankConfiguration.mVisaBin, out num) || (model.BankConfiguration.mVisaBin.Length != 8))
                {
                    ModelState.AddModelError("BankConfiguration.mVisaBin", "mVisa BIN is numeric only with 8 digits length");
                    if (model.BankConfiguration != null && !string.IsNullOrWhiteSpace(model.BankConfiguration.mVisaBin) && model.BankConfiguration.mVisaBin.Length >= 2)
                    {
                        // Before redisplay the last two characters are dropped, matching the
                        // 6-character form the edit page shows. For example, "12345600" becomes
                        // "123456".
                        model.BankConfiguration.mVisaBin = model.BankConfiguration.mVisaBin.Substring(0, model.BankConfiguration.mVisaBin.Length - 2);
                    }
                    return View("_Update", model);
                }
            }
            else if (string.IsNullOrWhiteSpace(model.BankConfiguration.mVisaBin) && model.BankConfiguration.DigQR_IsmVisa)
            {
                ModelState.AddModelError("BankConfiguration.mVisaBin", "mVisa BIN is numeric only with 8 digits length");
                return View("_Update", model);
            }
            // With the merchant app off, the name is forced to "CYDAREL". The required-name check
            // below can therefore only fail when the app is on.
            model.MerchantAppName = model.BankConfiguration.IsMerchantApp ? model.MerchantAppName : "CYDAREL";
            if (string.IsNullOrWhiteSpace(model.MerchantAppName))
            {
                ModelState.AddModelError("MerchantAppName", "Please enter MerchantAppName ");
                return View("_Update", model);
            }
            // Each enabled NPS, DRAVOLIN or Momo option requires its matching code. Only the first
            // missing one is reported.
            if (model.BankConfiguration.IsEcommerce_NPS && string.IsNullOrWhiteSpace(model.BankConfiguration.NPSECommerceAcquirerCode))
            {
                ModelState.AddModelError("BankConfiguration.NPSECommerceAcquirerCode", "Please enter Acquirer Code");
                return View("_Update", model);
            }
            if (model.BankConfiguration.IsEcommerce_DRAVOLIN && string.IsNullOrWhiteSpace(model.BankConfiguration.NPGECommerceAcquirerCode))
            {
                ModelState.AddModelError("BankConfiguration.NPGECommerceAcquirerCode", "Please enter Acquirer Code");
                return View("_Update", model);
            }
            if (model.BankConfiguration.IsPos_NPS && string.IsNullOrWhiteSpace(model.BankConfiguration.NPSPOSAcquirerCode))
            {
                ModelState.AddModelError("BankConfiguration.NPSPOSAcquirerCode", "Please enter Acquirer Code");
                return View("_Update", model);
            }
            if (model.BankConfiguration.EnableMomoQRGenerator && string.IsNullOrWhiteSpace(model.BankConfiguration.USSD))
            {
                ModelState.AddModelError("BankConfiguration.USSD", "Please enter USSD");
                return View("_Update", model);
            }

            // A logo is replaced only by a non-empty upload. Otherwise the value bound from the
            // form stays on the model.
            if (LogoImg != null && LogoImg.ContentLength > 0)
            {
                byte[] fileData = new byte[LogoImg.InputStream.Length];
                LogoImg.InputStream.Read(fileData, 0, fileData.Length);
                model.Bank.Logo = fileData;
            }
            if (MonoLogoImg != null && MonoLogoImg.ContentLength > 0)
            {
                byte[] fileData = new byte[MonoLogoImg.InputStream.Length];
                MonoLogoImg.InputStream.Read(fileData, 0, fileData.Length);
                model.Bank.MonoLogo = fileData;
            }
            if (LightBoxLogoImg != null && LightBoxLogoImg.ContentLength > 0)
            {
                byte[] fileData = new byte[LightBoxLogoImg.InputStream.Length];
                LightBoxLogoImg.InputStream.Read(fileData, 0, fileData.Length);
                model.BankConfiguration.LightBoxLogo = fileData;
            }

            // A new bank is looked up with its Id of 0. No bank found means insert, and only
            // InsertionDate is set. A found bank gets UpdateDate.
            if (bankRes == null)
            {
                bankRes = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, new FetchBankReq { BankId = model.Bank.Id });
            }
            if (bankRes.Bank != null)
                model.Bank.UpdateDate = DateTime.Now;
            else
                model.Bank.InsertionDate = DateTime.Now;


            // Host orders are "|"-separated host ids. With either MiGS flag on, "105" is put in
            // front of both orders when either one lacks it. For example, "12|34" becomes
            // "105|12|34". Two empty orders both become "105".
            if (model.BankConfiguration.Pos_ICS_IsMiGS || model.BankConfiguration.Ecommerce_ICS_IsMiGS)
            {
                if (!string.IsNullOrEmpty(model.BankConfiguration.POS_HostOrder) || !string.IsNullOrEmpty(model.BankConfiguration.Ecommerce_HostOrder))
                {
                    if ((model.BankConfiguration.POS_HostOrder != null && !model.BankConfiguration.POS_HostOrder.Contains("105")) || (model.BankConfiguration.Ecommerce_HostOrder != null && !model.BankConfiguration.Ecommerce_HostOrder.Contains("105")))
                    {
                        if (string.IsNullOrEmpty(model.BankConfiguration.POS_HostOrder))
                        {
                            model.BankConfiguration.POS_HostOrder = "105";
                        }
                        else
                        {
                            model.BankConfiguration.POS_HostOrder = "105|" + model.BankConfiguration.POS_HostOrder;
                        }
                        if (string.IsNullOrEmpty(model.BankConfiguration.Ecommerce_HostOrder))
                        {
                            model.BankConfiguration.Ecommerce_HostOrder = "105";
                        }
                        else
                        {
                            model.BankConfiguration.Ecommerce_HostOrder = "105|" + model.BankConfiguration.Ecommerce_HostOrder;
                        }
                    }
                }
                else
                {
                    model.BankConfiguration.POS_HostOrder = "105";
                    model.BankConfiguration.Ecommerce_HostOrder = "105";
                }
            }
            else
            {
                // With both MiGS flags off, the first "105" is removed from each order, together
                // with a following "|" when there is one. For example, "12|105|34" becomes
                // "12|34".
                if (!string.IsNullOrEmpty(model.BankConfiguration.POS_HostOrder) || !string.IsNullOrEmpty(model.BankConfiguration.Ecommerce_HostOrder))
                {
                    if ((model.BankConfiguration.POS_HostOrder != null && model.BankConfiguration.POS_HostOrder.Contains("105")) || (model.BankConfiguration.Ecommerce_HostOrder != null && model.BankConfiguration.Ecommerce_HostOrder.Contains("105")))
                    {
                        if (model.BankConfiguration.POS_HostOrder != null && model.BankConfiguration.POS_HostOrder.Contains("105|"))
                        {
                            //105 with | 
                            int idOfIndex = model.BankConfiguration.POS_HostOrder.IndexOf("105|");
                            model.BankConfiguration.POS_HostOrder = model.BankConfiguration.POS_HostOrder.Remove(idOfIndex, 4);
                        }
                        else if (model.BankConfiguration.POS_HostOrder != null && model.BankConfiguration.POS_HostOrder.Contains("105"))
                        {
                            //105 with out |
                            int idOfIndex = model.BankConfiguration.POS_HostOrder.IndexOf("105");
                            model.BankConfiguration.POS_HostOrder = model.BankConfiguration.POS_HostOrder.Remove(idOfIndex, 3);
                        }
                        if (model.BankConfiguration.Ecommerce_HostOrder != null && model.BankConfiguration.Ecommerce_HostOrder.Contains("105|"))
                        {
                            //105 with | 
                            int idOfIndex = model.BankConfiguration.Ecommerce_HostOrder.IndexOf("105|");
                            model.BankConfiguration.Ecommerce_HostOrder = model.BankConfiguration.Ecommerce_HostOrder.Remove(idOfIndex, 4);
                        }
                        else if (model.BankConfiguration.Ecommerce_HostOrder != null && model.BankConfiguration.Ecommerce_HostOrder.Contains("105"))
                        {
                            //105 with out |
                            int idOfIndex = model.BankConfiguration.Ecommerce_HostOrder.IndexOf("105");
                            model.BankConfiguration.Ecommerce_HostOrder = model.BankConfiguration.Ecommerce_HostOrder.Remove(idOfIndex, 3);
                        }
                    }
                }
            }

            // This strips separators left at either end by the removals above. For example,
            // "34|105" became "34|" and ends as "34". A null or blank order becomes an empty
            // string.
            model.BankConfiguration.Ecommerce_HostOrder = !string.IsNullOrWhiteSpace(model.BankConfiguration.Ecommerce_HostOrder) ? model.BankConfiguration.Ecommerce_HostOrder.Trim('|') : string.Empty;
            model.BankConfiguration.POS_HostOrder = !string.IsNullOrWhiteSpace(model.BankConfiguration.POS_HostOrder) ? model.BankConfiguration.POS_HostOrder.Trim('|') : string.Empty;
            model.BankOnusBinList = new List<BankBinOnusViewModel>();
            model.BankOnusBinList = (List<BankBinOnusViewModel>)TempData["bankBinOnus"];
            List<BankOnusBin> bankOnusBin = new List<BankOnusBin>();
            // Nullable view-model fields map through GetValueOrDefault, so BINs added in this
            // session are sent with Id 0.
            if (model.BankOnusBinList != null && model.BankOnusBinList.Any())
            {
                foreach (var item in model.BankOnusBinList)
                {
                    var obj = new BankOnusBin();
                    obj.Id = item.Id.GetValueOrDefault();
                    obj.BankId = item.BankId.GetValueOrDefault();
                    obj.Bin = item.Bin.GetValueOrDefault();
                    obj.IsDeleted = item.IsDeleted;
                    obj.InsertionDate = item.InsertionDate.GetValueOrDefault();
                    bankOnusBin.Add(obj);
                }
            }
            ////anti xss 
            if (model.Bank != null)
                ConvertToSafeHtmlFragment(typeof(Bank), model.Bank);

            // The Tahweel scheme is sanitized only when enabled, because only then is it sent as
            // SchemeInfo.
            if (model.BankConfiguration.DigQR_IsTahweel && model.BankTahweelScheme != null)
                ConvertToSafeHtmlFragment(typeof(TahweelScheme), model.BankTahweelScheme);

            if (model.DataTransferFile != null)
                ConvertToSafeHtmlFragment(typeof(DataTransferFile), model.DataTransferFile);
            if (model.BankConfiguration != null)
                ConvertToSafeHtmlFragment(typeof(BankConfiguration), model.BankConfiguration);
            var BankHostList = new List<BankHostVM>();
            // These are two parallel comma-separated lists that pair up by position. For example,
            // "7,9" with "true,false" enables host 7 only. Both lists must hold the same number of
            // entries, and only the exact text "true" enables a host.
            if (model.HostEnabledHostRefId != null && model.HostEnabledHostRefId.Count() > 0)
            {
                var BankHostRefArray = model.HostEnabledHostRefId.Split(',');
                var BankHostIsEnbaledArray = model.HostEnabledIsEnabled.Split(',');
                for (int i = 0; i < BankHostRefArray.Length; i++)
                {
                    BankHostList.Add(new BankHostVM() { HostRefId = Convert.ToInt32(BankHostRefArray[i]), IsEnabled = BankHostIsEnbaledArray[i] == "true" ? true : false });
                }
            }
            // IsDeleteScheme asks for removal of a saved scheme (Id above 0) when Tahweel has been
            // switched off. With auto-generation off, an empty DataTransferFile is sent in place
            // of the posted one.
            SaveBankRes response = SecureExecute<SaveBankReq,
            SaveBankRes>(BankManagementHelper.Instance.DoSaveBank,
            new SaveBankReq
            {
                IsMDRExceptional = model.IsMDRExceptionl,
                Bank = model.Bank,
                SchemeInfo = model.BankConfiguration.DigQR_IsTahweel ? model.BankTahweelScheme : null,
                IsDeleteScheme = (!model.BankConfiguration.DigQR_IsTahweel && model.BankTahweelScheme != null && model.BankTahweelScheme.Id > 0) ? true : false,
                DataTransferFile = ((model.DataTransferFile != null) && (model.DataTransferFile.AutoGeneratedEnabled)) ? model.DataTransferFile : new DataTransferFile(),
                BankConfiguration = model.BankConfiguration,
                OnusBinList = bankOnusBin,
                MerchantAppName = model.MerchantAppName,
                DefaultCurrencyCode = model.CurrencyCode,
                LinkedAppName = model.LinkedAppName,
                BankHostsEnabled = BankHostList,
            });
            if (response.Success == SuccessEnum.Success)
                return RedirectToAction("Index");
            else
            {
                // The BIN is trimmed back to the 6-character edit form before showing the save
                // errors.
                if (model.BankConfiguration != null && !string.IsNullOrWhiteSpace(model.BankConfiguration.mVisaBin) && model.BankConfiguration.mVisaBin.Length >= 2)
                {
                    model.BankConfiguration.mVisaBin = model.BankConfiguration.mVisaBin.Substring(0, model.BankConfiguration.mVisaBin.Length - 2);
                }
                if (response.Errors != null && response.Errors.Any())
                {
                    foreach (string error in response.Errors)
                    {
                        ModelState.AddModelError(string.Empty, error);
                    }
                }
                return View("_Update", model);

            }
        }

        /// <summary>
        /// The user enters 6 digits, and the lookup uses the stored 8-character form. For example,
        /// "123456" is looked up as "12345600". Blank input is reported as available, with no
        /// error.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckmVisaBin(int bankId, string mVisaBinValue)
        {
            var errMsg = "mVisa BIN already Exist";
            bool result = true;
            bool IsAvailable = false;
            if (!string.IsNullOrWhiteSpace(mVisaBinValue))
            {
                int num = 0;
                if (!int.TryParse(mVisaBinValue, out num) || (mVisaBinValue.Length != 6))
                {
                    result = false;
                }
            }
            else
            {
                result = false;
                IsAvailable = true;
            }

            if (result)
            {
                var request = new FetchLookupReq
                {
                    Entity = LookupEntities.MvisaBin,
                    mVisaBin = mVisaBinValue + "00",
                };
                var lookupRes = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, request);
                // A BIN already in use still counts as available when one of the matching lookup
                // entries carries this bankId as its value.
                if (lookupRes.Lookup.Count > 0)
                {
                    string bankIdInValue = null;
                    var lookup = lookupRes.Lookup.FirstOrDefault(x => x.Value == bankId.ToString());
                    if (lookup != null)
                    {
                        bankIdInValue = lookup.Value;
                    }
                    IsAvailable = !string.IsNullOrEmpty(bankIdInValue) ? true : false;
                }
                else
                {
                    IsAvailable = true;
                }
            }
            return Json(new
            {
                Valid = IsAvailable,
                ErrorMessage = IsAvailable ? string.Empty : errMsg,
            });
        }

        /// <summary>
        /// Both the code and the name are checked. A code conflict is reported before a name
        /// conflict. A match with the same bankId is not a conflict, and the default of 0 stands
        /// for a new bank.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult checkBankCode(string code, string name, int bankId = 0)
        {

            bool IsAvailableBankCode = true;
            bool IsAvailableBankName = true;
            string errMsg = "";
            if (!string.IsNullOrWhiteSpace(code))
            {
                FetchBankReq request = new FetchBankReq
                {
                    BankCode = code
                };
                FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, request);
                if (response.Bank != null)
                {
                    if (bankId == response.Bank.Id)
                    {
                        IsAvailableBankCode = true;
                    }
                    else
                    {
                        IsAvailableBankCode = false;
                    }
                }
                else
                {
                    IsAvailableBankCode = true;
                }
            }
            // if  name 
            if (!string.IsNullOrWhiteSpace(name))
            {
                FetchBankReq request = new FetchBankReq
                {
                    BankName = name
                };
                FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, request);
                if (response.Bank != null)
                {
                    if (bankId == response.Bank.Id)
                    {
                        IsAvailableBankName = true;
                    }
                    else
                    {
                        IsAvailableBankName = false;
                    }
                }
                else
                {
                    IsAvailableBankName = true;
                }
            }
            if (!IsAvailableBankCode)
            {

                errMsg = "This Bank Short Name already Exist";
                return Json(new
                {
                    Valid = false,
                    ErrorMessage = errMsg
                });
            }
            else if (!IsAvailableBankName)
            {

                errMsg = "This Bank Name already Exist";
                return Json(new
                {
                    Valid = false,
                    ErrorMessage = errMsg
                });
            }
            else
                return Json(new
                {
                    Valid = true,
                    ErrorMessage = string.Empty
                });
        }

        /// <summary>
        /// OrderHosts is a "|"-separated id list. It is written to both the POS and the Ecommerce
        /// order, then the same "105" rule as in Create is applied. Only the bank and its
        /// configuration go into the save request.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveHostsOrder(HostOrderViewModel model, string searchValues)
        {
            var serializer = new JavaScriptSerializer();
            // searchValues carries the grid filters as JSON. They are handed back to Index through
            // TempData so the list keeps its search.
            BanksModel searchBank = serializer.Deserialize<BanksModel>(searchValues);
            FetchBankReq request = new FetchBankReq()
            {
                BankId = model.BankId
            };
            FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, request);
            Bank bank = null;
            BankConfiguration bankConfiguration = null;
            if (response != null)
            {
                bank = response.Bank;
                bankConfiguration = response.BankConfiguration;
            }
            if (bank != null)
            {

                if (!string.IsNullOrWhiteSpace(model.OrderHosts))
                {
                    model.OrderHosts = model.OrderHosts.Trim('|');
                }
                bankConfiguration.Ecommerce_HostOrder = model.OrderHosts;
                bankConfiguration.POS_HostOrder = model.OrderHosts;
                if (bankConfiguration.Pos_ICS_IsMiGS || bankConfiguration.Ecommerce_ICS_IsMiGS)
                {
                    if (!string.IsNullOrEmpty(bankConfiguration.POS_HostOrder) || !string.IsNullOrEmpty(bankConfiguration.Ecommerce_HostOrder))
                    {
                        if (!bankConfiguration.POS_HostOrder.Contains("105") || !bankConfiguration.Ecommerce_HostOrder.Contains("105"))
                        {
                            if (string.IsNullOrEmpty(bankConfiguration.POS_HostOrder))
                            {
                                bankConfiguration.POS_HostOrder = "105";
                            }
                            else
                            {
                                bankConfiguration.POS_HostOrder = "105|" + bankConfiguration.POS_HostOrder;
                            }
                            if (string.IsNullOrEmpty(bankConfiguration.Ecommerce_HostOrder))
                            {
                                bankConfiguration.Ecommerce_HostOrder = "105";
                            }
                            else
                            {
                                bankConfiguration.Ecommerce_HostOrder = "105|" + bankConfiguration.Ecommerce_HostOrder;
                            }
                        }
                    }
                    else
                    {
                        bankConfiguration.POS_HostOrder = "105";
                        bankConfiguration.Ecommerce_HostOrder = "105";
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(bankConfiguration.POS_HostOrder) || !string.IsNullOrEmpty(bankConfiguration.Ecommerce_HostOrder))
                    {
                        if (bankConfiguration.POS_HostOrder.Contains("105") || bankConfiguration.Ecommerce_HostOrder.Contains("105"))
                        {
                            if (bankConfiguration.POS_HostOrder.Contains("105|"))
                            {
                                //105 with | 
                                int idOfIndex = bankConfiguration.POS_HostOrder.IndexOf("105|");
                                bankConfiguration.POS_HostOrder = bankConfiguration.POS_HostOrder.Remove(idOfIndex, 4);
                            }
                            else if (bankConfiguration.POS_HostOrder.Contains("105"))
                            {
                                //105 with out |
                                int idOfIndex = bankConfiguration.POS_HostOrder.IndexOf("105");
                                bankConfiguration.POS_HostOrder = bankConfiguration.POS_HostOrder.Remove(idOfIndex, 3);
                            }
                            if (bankConfiguration.Ecommerce_HostOrder.Contains("105|"))
                            {
                                //105 with | 
                                int idOfIndex = bankConfiguration.Ecommerce_HostOrder.IndexOf("105|");
                                bankConfiguration.Ecommerce_HostOrder = bankConfiguration.Ecommerce_HostOrder.Remove(idOfIndex, 4);
                            }
                            else if (bankConfiguration.Ecommerce_HostOrder.Contains("105"))
                            {
                                //105 with out |
                                int idOfIndex = bankConfiguration.Ecommerce_HostOrder.IndexOf("105");
                                bankConfiguration.Ecommerce_HostOrder = bankConfiguration.Ecommerce_HostOrder.Remove(idOfIndex, 3);
                            }
                        }
                    }
                }
                SaveBankReq objSaveBankReq = new SaveBankReq
                {
                    Bank = bank,
                    BankConfiguration = bankConfiguration,


                };
                SecureExecute<SaveBankReq, SaveBankRes>(BankManagementHelper.Instance.DoSaveBank, objSaveBankReq);
            }
            TempData["SearchValues"] = searchBank;
            return RedirectToAction("Index");
        }

        public ActionResult HostsOrder(int editID)
        {
            HostOrderViewModel objEdit = new HostOrderViewModel();
            FetchBankReq request = new FetchBankReq()
            {
                BankId = editID
            };
            FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, request);

            List<OrderHost> orderHostsForEdit = new List<OrderHost>();
            Bank bank = response.Bank;

            Common.Message.HostMessages.FetchAllHostReq req = new Common.Message.HostMessages.FetchAllHostReq()
            {
                IsGetway = true,
                IsMIGSMPGS = true
            };
            Common.Message.HostMessages.FetchAllHostRes res = SecureExecute<Common.Message.HostMessages.FetchAllHostReq, Common.Message.HostMessages.FetchAllHostRes>(HostManagementHelper.Instance.GetAllHosts, req);
            // Hosts with CommunicationMessageFormatId 19 are never offered for ordering.
            res.Hosts = res.Hosts.Where(x => x.CommunicationMessageFormatId != 19).ToList();
            // Formats 17 and 5 are offered only when at least one MiGS flag is on.
            if (!response.BankConfiguration.Ecommerce_ICS_IsMiGS && !response.BankConfiguration.Pos_ICS_IsMiGS)
            {
                res.Hosts = res.Hosts.Where(x => x.CommunicationMessageFormatId != 17).ToList();
                res.Hosts = res.Hosts.Where(x => x.CommunicationMessageFormatId != 5).ToList();
            }
            if (res != null && res.Hosts != null)
            {
                objEdit.AllGetWay = res.Hosts.ConvertAll(h =>
                {
                    OrderHost itm = new OrderHost();
                    itm.ID = h.HostId.GetValueOrDefault();
                    itm.Name = h.HostName;
                    itm.IsSelected = false;
                    return itm;
                }
                );
                if (response.BankConfiguration.DigQR_IsmVisa)
                {
                    // The mVisa host is not offered separately once mVisa QR is enabled for the
                    // bank.
                    objEdit.AllGetWay.RemoveAll(s => s.Name == mVisaConstants.mVisa);
                }
            }
            if (bank != null)
            {
                objEdit.BankId = bank.Id;
                objEdit.BankName = bank.Name;
                // Only POS_HostOrder is read. SaveHostsOrder writes the same order to both fields.
                var commaSeperatedOrder = response.BankConfiguration != null ? response.BankConfiguration.POS_HostOrder : "";
                // The ordering list is built only when POS or Ecommerce ICS is on. Otherwise
                // OrderHostsList stays empty.
                if (response.BankConfiguration.IsPos_ICS || response.BankConfiguration.IsEcommerce_ICS)
                {
                    var request1 = new FetchAllHostReq
                    {
                        BankId = bank.Id
                    };
                    var response1 = SecureExecute<FetchAllHostReq, FetchAllHostRes>(HostManagementHelper.Instance.GetAllHosts, request1);
                    if (response1 == null)
                    {
                        response1 = new FetchAllHostRes { Hosts = new List<Host>() };
                    }

                    if (response1 != null)
                    {
                        var HostList = response1.Hosts.ConvertAll(h =>
                        {
                            OrderHost itm = new OrderHost();
                            itm.ID = h.HostId.GetValueOrDefault();
                            itm.Name = h.HostName;
                            return itm;
                        }
                        );
                        if (!String.IsNullOrWhiteSpace(commaSeperatedOrder))
                        {
                            // For example, "|12|105|" becomes [12, 105]. A non-numeric entry
                            // throws FormatException.
                            var array = commaSeperatedOrder.Trim('|').Split('|').ToList().ConvertAll(Convert.ToInt32);
                            foreach (var item in array)
                            {
                                // Each id is looked up among the bank's hosts first, then among
                                // the gateway hosts. In the second case the gateway entry itself
                                // is marked selected. Ids found in neither list are dropped.
                                OrderHost host = HostList.FirstOrDefault(h => h.ID == item);
                                if (host != null)
                                {

                                    orderHostsForEdit.Add(new OrderHost()
                                    {
                                        ID = host.ID,
                                        Name = host.Name,
                                        IsSelected = true
                                    });
                                }
                                else
                                {
                                    OrderHost hostFromGetWay = objEdit.AllGetWay.FirstOrDefault(s => s.ID == item);
                                    if (hostFromGetWay != null)
                                    {
                                        hostFromGetWay.IsSelected = true;
                                        orderHostsForEdit.Add(hostFromGetWay);
                                    }
                                }
                            }
                        }

                        // Bank hosts missing from the saved order are appended unselected after
                        // the ordered ones.
                        if ((HostList != null) && (HostList.Count > 0))
                        {
                            foreach (OrderHost item in HostList)
                            {
                                if (orderHostsForEdit.All(h => h.ID != item.ID))
                                {
                                    orderHostsForEdit.Add(new OrderHost()
                                    {
                                        ID = item.ID,
                                        Name = item.Name,
                                        IsSelected = false

                                    });
                                }
                            }
                        }
                    }
                }

            }
            objEdit.OrderHostsList = orderHostsForEdit;
            return PartialView("_HostsOrder", objEdit);
        }

        public ActionResult TransactionSMSTemplate(int editID, string transactionType)
        {

            var objEdit = new TransactionSMSTemplateViewModel();

            FetchBankReq request = new FetchBankReq()
            {
                BankId = editID,
                TransactionType = transactionType
            };
            FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, request);
            Bank bank = response.Bank;

            if (bank != null)
            {
                objEdit.BankId = bank.Id;
                objEdit.BankName = bank.Name;
                objEdit.SMSTemplateContent = response.SMSTemplate.ParamValue;
                objEdit.TransactionType = transactionType;
            }

            return PartialView("_TransactionSMSTemplate", objEdit);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveTransactionSMSTemplate(TransactionSMSTemplateViewModel model)
        {
            if (!string.IsNullOrEmpty(model.SMSTemplateContent))
            {
                // Only "\r\n" pairs are removed. A lone "\n" stays in the template.
                model.SMSTemplateContent = model.SMSTemplateContent.Replace("\r\n", string.Empty).Trim();
            }

            FetchBankRes response = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, new FetchBankReq()
            {
                BankId = model.BankId
            });
            // "Sale" saves to the sale template key. Any other transaction type saves to the void
            // key.
            var objConfParamSave = new SaveConfParamReq
            {
                ConfParameter = new ConfParameter
                {
                    BankId = model.BankId,
                    ParamKey = model.TransactionType == "Sale" ?  Common.Constants.ConfParameterConstants.TransactionSMSTemplate : Common.Constants.ConfParameterConstants.TransactionSMSTemplateVoid,
                    ParamValue = string.IsNullOrWhiteSpace(model.SMSTemplateContent) ? string.Empty : model.SMSTemplateContent
                },
                IsFromTemplate = true
            };
            SaveConfParamRes objconfParamSaveResponse = SecureExecute<SaveConfParamReq, SaveConfParamRes>(ConfParamaterManagementHelper.Instance.DoSaveConfParamater, objConfParamSave);
            // 200 is returned whatever the save response says.
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
        }



        public ActionResult UserEmailTemplate(
             long bankId, int emailTemplateType, bool isbody)
        {

            var request = new FetchEmailTemplateReq()
            {
                BankId = bankId
            };
            FetchEmailTemplateRes response = SecureExecute<FetchEmailTemplateReq, FetchEmailTemplateRes>(BankManagementHelper.Instance.FetchEmailTemplate, request);

            var objEdit = new UserEmailTemplateViewModel();
            objEdit.BankId = bankId;
            objEdit.BankName = response.BankName;
            objEdit.EmailTemplateType = emailTemplateType;
            // Only types 1, 2, 4 and 5 load a template. Any other type leaves the template and its
            // label empty.
            if (emailTemplateType == 1)
            {
                if (isbody)
                {
                    objEdit.EmailTemplate = response.UserCreationBodyEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Body User Creation";
                }
                else
                {
                    objEdit.EmailTemplate = response.UserCreationSubjectEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Subject User Creation";
                }
            }
            else if (emailTemplateType == 2)
            {
                if (isbody)
                {
                    objEdit.EmailTemplate = response.UserResetPasswordBodyEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Body User Reset";
                }
                else
                {

                    objEdit.EmailTemplate = response.UserResetPasswordSubjectEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Subject User Reset";
                }
            }
            else if (emailTemplateType == 4)
            {
                if (isbody)
                {
                    objEdit.EmailTemplate = response.OrderRequestBodyEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Body Order Request";
                }
                else
                {
                    objEdit.EmailTemplate = response.OrderRequestSubjectEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Subject Order Request";
                }
            }
            else if (emailTemplateType == 5)
            {
                if (isbody)
                {
                    objEdit.EmailTemplate = response.OrderPaymentBodyEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Body Order Payment";
                }
                else
                {
                    objEdit.EmailTemplate = response.OrderPaymentSubjectEmailTemplate;
                    objEdit.EmailTemplateDisplay = "Subject Order Payment";
                }
            }

            return PartialView("_UserEmailTemplate", objEdit);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveUserEmailTemplate(UserEmailTemplateViewModel model)
        {
            if (!string.IsNullOrEmpty(model.EmailTemplate))
            {
                model.EmailTemplate = model.EmailTemplate.Replace("\r\n", string.Empty).Trim();
            }

            // A type outside 1, 2, 4 and 5 is saved with an empty key.
            string configKey = string.Empty;
            if (model.EmailTemplateType == 1)
                configKey = model.IsBody ? Common.Constants.ConfParameterConstants.UserCreationBodyEmailTemplate : Common.Constants.ConfParameterConstants.UserCreationSubjectEmailTemplate;
            else if (model.EmailTemplateType == 2)
                configKey = model.IsBody ? Common.Constants.ConfParameterConstants.UserResetPasswordBodyEmailTemplate : Common.Constants.ConfParameterConstants.UserResetPasswordSubjectEmailTemplate;
            else if (model.EmailTemplateType == 5)
                configKey = model.IsBody ? Common.Constants.ConfParameterConstants.OrderPaymentBodyEmailTemplate : Common.Constants.ConfParameterConstants.OrderPaymentSubjectEmailTemplate;
            else if (model.EmailTemplateType == 4)
                configKey = model.IsBody ? Common.Constants.ConfParameterConstants.OrderRequestBodyEmailTemplate : Common.Constants.ConfParameterConstants.OrderRequestSubjectEmailTemplate;

            var objConfParamSave = new SaveConfParamReq
            {
                ConfParameter = new ConfParameter
                {
                    BankId = model.BankId,
                    ParamKey = configKey,
                    ParamValue = string.IsNullOrWhiteSpace(model.EmailTemplate) ? string.Empty : model.EmailTemplate
                },
                IsFromTemplate = true

            };
            SaveConfParamRes objconfParamSaveResponse = SecureExecute<SaveConfParamReq, SaveConfParamRes>(ConfParamaterManagementHelper.Instance.DoSaveConfParamater, objConfParamSave);
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
        }





        private List<SelectListItem> GetMerchantList(long bankId = 0, bool addFirstItem = false)
        {
            // The user's profile bank, when set, overrides the bankId argument.
            if (CurrentUser.Profile.BankId != null)
            {
                bankId = (long)CurrentUser.Profile.BankId;
            }
            List<SelectListItem> retVal = new List<SelectListItem>();
            // Populate Merchant List
            List<Lookup> merchantList = LookupManagementHelper.Instance.GetLookup(entity: LookupEntities.Merchant, bankId: bankId, prependSelectOption: true);
            if (merchantList != null)
            {
                retVal = DropDownListHelper.ConvertSelectList(merchantList);
            }
            if (addFirstItem)
            {
                retVal.Insert(0, new SelectListItem
                {
                    Text = "Select...",
                    Value = string.Empty
                });
            }
            return retVal;
        }
        private List<SelectListItem> GetMerchantCategoryList()
        {
            List<SelectListItem> retVal = new List<SelectListItem>();
            // Populate MerchantCategory List
            List<Lookup> merchantCategoryList = LookupManagementHelper.Instance.GetLookup(entity: LookupEntities.MerchantCategory, prependSelectOption: true);
            if (merchantCategoryList != null)
            {
                retVal = DropDownListHelper.ConvertSelectList(merchantCategoryList);
            }
            return retVal;
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AddBinOnus(int bin)
        {
            bool IsAvailable = false;
            var errMsg = "BIN already Exist";
            var bankBinOnus = (List<BankBinOnusViewModel>)TempData["bankBinOnus"] ?? new List<BankBinOnusViewModel>();
            // Deleted entries are ignored here, so a BIN deleted earlier can be added again as a
            // new entry next to the deleted one.
            int check = bankBinOnus.Count(x => x.Bin == bin && x.IsDeleted == false);
            if (check == 0)
            {
                var obj = new BankBinOnusViewModel
                {
                    Bin = bin,
                    IsDeleted = false,
                    InsertionDate = DateTime.Now
                };
                IsAvailable = true;
                bankBinOnus.Add(obj);
            }

            TempData["bankBinOnus"] = bankBinOnus;
            TempData.Keep();
            return Json(new
            {
                Valid = IsAvailable,
                ErrorMessage = IsAvailable ? string.Empty : errMsg,
            });
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteBinOnus(int bin)
        {
            var bankBinOnus = (List<BankBinOnusViewModel>)TempData["bankBinOnus"];
            string errMsg = string.Empty;
            var objBankBinOnus = new BankBinOnusViewModel();
            objBankBinOnus = bankBinOnus.FirstOrDefault(x => x.Bin == bin);
            // Entries already saved (Id above 0) are only flagged IsDeleted, so the save can carry
            // the deletion. Entries added in this session are simply removed from the list.
            if (bankBinOnus != null && objBankBinOnus != null && objBankBinOnus.Id > 0)
            {
                var item = bankBinOnus.FirstOrDefault(x => x.Bin == bin);
                item.IsDeleted = true;
            }
            else
            {
                bankBinOnus.Remove(bankBinOnus.FirstOrDefault(x => x.Bin == bin));
            }
            TempData["bankBinOnus"] = bankBinOnus;
            TempData.Keep();
            // The answer is always Valid true.
            return Json(new
            {
                Valid = true,
                ErrorMessage = true,
            });
        }
        [HttpGet]
        public ActionResult GridBinOnusPartial()
        {
            var bankBinOnus = (List<BankBinOnusViewModel>)TempData["bankBinOnus"];
            var model = new BankViewModel();
            // Deleted entries are hidden from the grid but stay in TempData until the bank is
            // saved.
            model.BankOnusBinList = bankBinOnus.Where(x => x.IsDeleted == false).ToList();
            TempData.Keep();
            return PartialView("_BankBinOnus", model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckFilePath(string filePath)
        {
            bool IsAvailable = false;
            var errMsg = "FilePath not exists";
            // With one argument Path.Combine returns the path unchanged. The check runs against
            // the web server's file system.
            string path = Path.Combine(filePath);
            if (Directory.Exists(path))
            {
                IsAvailable = true;
            }
            return Json(new
            {
                Valid = IsAvailable,
                ErrorMessage = IsAvailable ? string.Empty : errMsg,
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetCountmVisaByBank(long? bankId)
        {
            long mVisaCountByBank = 0;
            // The user's profile bank, when set, overrides the argument. With neither, bank 0 is
            // counted.
            bankId = CurrentUser.Profile.BankId.HasValue ? CurrentUser.Profile.BankId : bankId;
            var countReq = new FetchCountReq();
            countReq.Entity = CountEntities.mVisa;
            countReq.BankId = bankId.GetValueOrDefault();
            var countRes = new FetchCountRes();
            countRes = SecureExecute<FetchCountReq, FetchCountRes>(CountManagementHelper.Instance.GetCount, countReq);
            if (countRes.EntityCount != null)
            {
                mVisaCountByBank = countRes.EntityCount.Count;
            }
            return Json(new
            {
                MVisaCount = mVisaCountByBank
            }, JsonRequestBehavior.AllowGet);
        }
    }
}
