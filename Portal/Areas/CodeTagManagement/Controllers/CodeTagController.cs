/*
 * Serves the code-tag (QR) pages for merchant wallets. Index builds a paged or export request for
 * the wallet list, with filters set by the signed-in user's type. CodeTag and CodeTagPrint fill a
 * single CodeTagViewModel through CodeTageModel. They call CheckDataAuth once with the profile's
 * bank and again with the bank that the service returns, and only then pick a PDF template.
 * GetAllCodeTag checks access, then hands off to GetAllCodeTageModel, which always asks for a ZIP
 * export. The remaining actions return lookup lists as JSON for the page's dropdowns, and LookUp
 * fills the TypeList and branch list on the model.
 */
using CommunicationHelper;
using Common.DbPropertyLayer;
using CTMS.Constants;
using CTMS.Helper;
using Framework.Definitions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Common.Constants;
using Common.Message;
using Common.Message.LookupMessages;
using Newtonsoft.Json;
using Portal.Helpers;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using CommunicationHelper;
using Common.DbPropertyLayer;
using CTMS.Constants;
using CTMS.Helper;
using Common.Message;
using Common.Message.LookupMessages;
using Newtonsoft.Json;
using Portal.Base;
using Portal.Helpers;
using Portal.Models;
using Portal.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using CommunicationHelper;
using Common.DbPropertyLayer;
using CTMS.Constants;
using CTMS.Helper;
using Common.Message;
using Common.Message.LookupMessages;
using Portal.Base;
using Portal.Helpers;
using Portal.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using Portal.ViewModels;
using Framework.Definitions.Transform;
using CommunicationHelper;
using Common.DbPropertyLayer;
using CTMS.Constants;
using CTMS.Helper;
using Common.Message;
using Common.Message.LookupMessages;
using Portal.Base;
using Portal.Helpers;
using Portal.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI.WebControls;
using Portal.ViewModels;

namespace Portal.Areas.CodeTagManagement.Controllers
{
    /// <summary>
    /// Sets the roles for the controller as a whole. Several actions below carry their own, shorter
    /// role list as well.
    /// </summary>
    [AuthorizeRolesAttribute(new string[] { "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "BankAdmin", "Terminal", "BankMerchantsAdministrator", "MerchantSupervisor", "MerchantBranch" })]
    public class CodeTagController : Portal.Base.BaseController
    {
        // Returns the wallet list in one of three forms: export JSON when IsForExport is set, the
        // grid partial for AJAX requests, and otherwise the full AllCodeTag page with its
        // dropdowns filled.
        [AuthorizeRoles("AggregatorAccountAdmin", "AggregatorMerchantAdmin", "Merchant", "BankAdmin", "Terminal", "BankMerchantsAdministrator", "MerchantSupervisor", "MerchantBranch")]
        public ActionResult Index(AllCodeTagViewModel model)
        {
            // Each filter starts as null, which means "not filtered". Only the user-type branch
            // below that matches the current user fills in the filters it is allowed to set.
            int? tmpMerchantRefId = null;
            int? nodeId = null;
            DateTime? selectedFromDate = null;
            DateTime? selectedToDate = null;
            // Null when the user has no profile, so the request then carries no bank filter.
            long? bankId = CurrentUser.Profile?.BankId;

            if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.Terminal)
            {

                // Merchant and Terminal users are pinned to their own merchant, and the model's
                // value is ignored. GetValueOrDefault turns a missing id into 0, which still
                // counts as HasValue, so the ViewBag fallback below is skipped.
                tmpMerchantRefId = CurrentUser.MerchantRefID.GetValueOrDefault();
            }
            else if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                // Branch users always get their own branch, which overwrites any branch id posted
                // in the model.
                model.MerchantBranchId = CurrentUser.MerchantBranchId;
            }
            else if (CurrentUser.UserType == SystemUserType.BankAdmin
                || CurrentUser.UserType == SystemUserType.MerchantSupervisor
                || CurrentUser.UserType == SystemUserType.Aggregator
                || CurrentUser.UserType == SystemUserType.AggregatorAdmin)
            {
                // Aggregator users default to their own merchant. A positive MerchantRefId from
                // the model then replaces it. BankAdmin and MerchantSupervisor users get a
                // merchant only from the model.
                if (CurrentUser.UserType == SystemUserType.Aggregator || CurrentUser.UserType == SystemUserType.AggregatorAdmin)
                    tmpMerchantRefId = CurrentUser.MerchantRefID.GetValueOrDefault();
                if (model.MerchantRefId > 0)
                {
                    tmpMerchantRefId = model.MerchantRefId;
                }
                // The creation-date filters are honoured only for this group of user types. For
                // every other type they stay null, whatever the model holds.
                if (model.CreationDateFrom!=null)
                {
                    selectedFromDate = model.CreationDateFrom;
                }

                if (model.CreationDateTo != null)
                {
                    selectedToDate = model.CreationDateTo;
                }
            }
            else if (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                if (CurrentUser.Profile != null)
                {
                    // Account admins are scoped by terminal node instead of by merchant. A profile
                    // without a node gives 0.
                    nodeId = CurrentUser.Profile.TerminalNodeId.GetValueOrDefault();
                }
            }

            // Fallback when no merchant was set above, for example a BankAdmin who posted
            // MerchantRefId 0. The code reads the merchant dropdown from ViewBag, runs LookUp if
            // it is absent, reads it again, and takes its selected value only if one exists.
            if (!tmpMerchantRefId.HasValue)
            {
                ComboBoxModel lt = (ComboBoxModel)ViewBag.Merchants;
                if (lt == null)
                {
                    this.LookUp(model);
                    lt = (ComboBoxModel)ViewBag.Merchants;
                }
                if (lt != null && lt.SelectedValue != null)
                    tmpMerchantRefId = Convert.ToInt32(lt.SelectedValue);
            }
            // WithChild is true unless the model names a merchant. A MerchantRefId of null or 0
            // makes the comparison false, which gives WithChild = true, so child wallets are
            // included.
            var req = new Common.Message.MerchantMessages.GetParentChildWalletReq
            {
                MerchantRefId = tmpMerchantRefId,
                BankId = bankId,
                IsParent = null,
                NodeId = nodeId,
                MerchantBranchId = model.MerchantBranchId,
                MerchantCreationDateFrom = selectedFromDate,
                MerchantCreationDateTo = selectedToDate,
                WithChild = !(model.MerchantRefId > 0),
                TypeId = model.TypeId,
            };
            // The node posted in the model is used only when the user's own profile did not
            // already fix a node.
            if (model.NodeId > 0 && !nodeId.HasValue)
            {
                req.NodeId = model.NodeId;
            }

            // An export asks for every row starting at 0. Otherwise the start is length × (page −
            // 1); for example, a page length of 10 and grid_page 3 give a DisplayStart of 20.
            req.DisplayLength = model.IsForExport ? int.MaxValue : PortalConstants.GridDisplayLength;
            req.DisplayStart = model.IsForExport ? 0 : (req.DisplayLength * model.grid_page - req.DisplayLength);
            req.IsForExport = model.IsForExport;
            // The page number is echoed back on the model so that the grid can show which page is
            // current.
            model.CurrentPage = model.grid_page;
            req.SortCol = model.grid_column;
            req.SortDir = model.grid_dir.ToString();

            // The list, the total count and the QR sizes are copied only on success. On failure
            // the model keeps whatever it already held.
            var response = SecureExecute<Common.Message.MerchantMessages.GetParentChildWalletReq, Common.Message.MerchantMessages.GetParentChildWalletRes>
                (MerchantManagementHelper.Instance.GetParentChildWallet, req);

            if (response.Success == SuccessEnum.Success)
            {
                model.ListWallets = response.ListWallets;
                model.ItemsCount = response.TotalCount;
                model.CodeTagQRHeight = response.CodeTagQRHeight;
                model.CodeTagQRWidth = response.CodeTagQRWidth;
            }
            // Export returns JSON rather than a view. The data is the download address built by
            // GetExportFileUrl when the service succeeded with a non-blank ExportFileUrl;
            // otherwise the JSON is just success = false.
            if (model.IsForExport)
            {
                if(response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                    return Json(new { Data = GetExportFileUrl(response.ExportFileUrl), success=true }, JsonRequestBehavior.AllowGet);
                else
                    return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }

            // AJAX calls get only the grid partial, and LookUp is not run for them. A full page
            // load fills the dropdowns before it renders.
            if (Request.IsAjaxRequest())
                return PartialView("_ViewAllCodeTag", model);


            LookUp(model);
            return View("AllCodeTag", model);
        }

        // Fills one wallet's code-tag model from the service. bankId stays 0 unless the call
        // succeeds; CodeTag and CodeTagPrint pass it to their second CheckDataAuth.
        public void CodeTageModel(CodeTagViewModel model, long? walletAccountId, int merchantRefId, long? mVisaAccountId, out long bankId, decimal terminalID)
        {
            long? merchantBranchId = null;
            bankId = 0;
            if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                // Only branch users send a branch id, and it is always their own. Everyone else
                // sends null.
                merchantBranchId = CurrentUser.MerchantBranchId;
            }
            var req = new Common.Message.MerchantMessages.GetBraroNiaCodeReq
            {
                MerchantRefId = merchantRefId,
                WalletAccountId = walletAccountId,
                MerchantBranckId = merchantBranchId,
                mVisaAccountId = mVisaAccountId.ToString()
            };

            var response = SecureExecute<Common.Message.MerchantMessages.GetBraroNiaCodeReq, Common.Message.MerchantMessages.GetBraroNiaCodeRes>
               (MerchantManagementHelper.Instance.GetBraroNiaCode, req);

            // All merchant fields, including the TerminalID that the caller passed in, are set
            // only when the service succeeds.
            if (response.Success == SuccessEnum.Success)
            {
                model.MerchantId = response.MerchantId;
                model.MerchantName = response.MerchantName;
                model.ISOQR = response.ISOQR;
                model.TahweelMerchantId = response.TahweelMerchantId;
                model.mVisaMerchantId = response.mVisaMerchantId;
                bankId = response.BankId;
                model.TerminalID = terminalID;
                model.CodeTagQRHeight = response.CodeTagQRHeight;
                model.CodeTagQRWidth = response.CodeTagQRWidth;
            }

            // The logo is read even when the call failed. If it is blank, the local banklogo.png
            // is embedded as a base64 PNG data URI. If that file is missing as well, the logo
            // stays blank.
            var bankLogo = response.BankLogo;
            var bankLogoFormat = response.BankLogoFormat;
            if (string.IsNullOrWhiteSpace(bankLogo))
            {
                var path = this.HttpContext.Server.MapPath("~/Images/banklogo.png");
                if (System.IO.File.Exists(path))
                {
                    byte[] imageBytes = System.IO.File.ReadAllBytes(path);
                    bankLogo = string.Format("data:image/png;base64,{0}", Convert.ToBase64String(imageBytes));
                    bankLogoFormat = "png";
                }
            }


            model.BankLogo = bankLogo;
            model.BankLogoFormat = bankLogoFormat;
            // These two flags come only from whether the ids are non-blank, and CodeTag and
            // CodeTagPrint use them to choose the PDF template.
            model.IsTahweel = !string.IsNullOrWhiteSpace(model.TahweelMerchantId);
            model.IsmVisa = !string.IsNullOrWhiteSpace(model.mVisaMerchantId);
        }

        // Asks the service for a ZIP export of every matching wallet and returns the raw response
        // object. GetAllCodeTag uses it to build its JSON.
        [AuthorizeRolesAttribute(new string[] { "BankMerchantsAdministrator", "AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public Common.Message.MerchantMessages.GetAllBraroNiaCodeRes GetAllCodeTageModel(int? MerchantRefId, int? NodeId, DateTime? merchantCreationDateFrom, DateTime? merchantCreationDateTo, long? merchantBranchId, bool isUnThemedEnabled)
        {
            int? tmpMerchantRefId = null;
            long? merchantBranId = null;
            long? bankId = CurrentUser.Profile?.BankId;
            int? nodeId = null;
            bool withChild = false;
            // Account admins are limited to their profile's terminal node, and a missing node
            // gives 0.
            if (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin && CurrentUser.Profile != null)
                nodeId = CurrentUser.Profile.TerminalNodeId.GetValueOrDefault();

            // A positive merchantBranchId always wins. Branch users who pass 0 or null fall back
            // to their own branch; any other user who passes 0 or null sends no branch filter.
            if (CurrentUser.UserType == SystemUserType.MerchantBranch && merchantBranchId.GetValueOrDefault() == 0)
            {
                merchantBranId = CurrentUser.MerchantBranchId;
            }
            else if (merchantBranchId > 0)
            {
                merchantBranId = merchantBranchId;
            }

            // A positive MerchantRefId is used as given, with WithChild left false. With no
            // merchant, Aggregator and AggregatorAdmin users send their own merchant with
            // WithChild true. Any other user sends null with WithChild false.
            if (MerchantRefId > 0)
            {
                tmpMerchantRefId = MerchantRefId;
            }
            else
            {
                if (CurrentUser.UserType == SystemUserType.Aggregator || CurrentUser.UserType == SystemUserType.AggregatorAdmin)
                {
                    tmpMerchantRefId = CurrentUser.MerchantRefID;
                    withChild = true;
                }
            }
            var req = new Common.Message.MerchantMessages.GetParentChildWalletReq
            {
                MerchantRefId = tmpMerchantRefId,
                WithChild = withChild,
                BankId = bankId,
                NodeId = nodeId,
                MerchantCreationDateFrom = merchantCreationDateFrom,
                MerchantCreationDateTo = merchantCreationDateTo,
                MerchantBranchId = merchantBranId,
                IsUnThemedEnabled=isUnThemedEnabled,
                IsForExport=true,
                IsForZIPExport=true,
            };

            // As in Index, the posted node applies only when the profile did not already set one.
            if(NodeId > 0 && !nodeId.HasValue)
                req.NodeId = NodeId;

            var response = SecureExecute<Common.Message.MerchantMessages.GetParentChildWalletReq, Common.Message.MerchantMessages.GetAllBraroNiaCodeRes>
                (MerchantManagementHelper.Instance.GetAllBraroNiaCode, req);
            return response;
        }

        // Shows the QR page for one wallet, as a partial view for AJAX requests or as a full view
        // otherwise.
        public ActionResult CodeTag(long? walletAccountId, int merchantRefId,int nodeId, long? mVisaAccountId, decimal terminalID)
        {

            var codeTagViewModel = new CodeTagViewModel();
            long bankId = 0;
            // The profile stores the user type as a string, so it is compared with the enum's
            // name. Branch users skip both access checks.
            if (CurrentUser.Profile.UserType != SystemUserType.MerchantBranch.ToString())
            {
                // The first check uses the bank from the user's profile, before any data is
                // loaded.
                this.CheckDataAuth(CurrentUser.Profile.BankId, merchantRefId, nodeId: nodeId);
            }
            this.CodeTageModel(codeTagViewModel, walletAccountId, merchantRefId, mVisaAccountId, out bankId, terminalID);
            if (CurrentUser.Profile.UserType != SystemUserType.MerchantBranch.ToString())
            {
                // The second check uses the bank id that CodeTageModel got from the service. That
                // bank id is 0 when the call failed.
                this.CheckDataAuth(bankId, merchantRefId, nodeId: nodeId);
            }
            // Both ids present selects the combined template, and exactly one selects that one's
            // template. With neither, pdfTemplateImg keeps the model's default.
            if (codeTagViewModel.IsTahweel && codeTagViewModel.IsmVisa)
            {
                codeTagViewModel.pdfTemplateImg = StaticQRTemplates.PdfTemplateImgTahweelmVisa;
            }
            else if (codeTagViewModel.IsTahweel)
            {
                codeTagViewModel.pdfTemplateImg = StaticQRTemplates.PdfTemplateImgTahweel;
            }
            else if (codeTagViewModel.IsmVisa)
            {
                codeTagViewModel.pdfTemplateImg = StaticQRTemplates.PdfTemplateImgmVisa;
            }

            // These footer texts come from resources, and only this action sets them; CodeTagPrint
            // leaves them out.
            codeTagViewModel.PoweredBy = Resources.PortalResource.PoweredBy;
            codeTagViewModel.WebSite = Resources.PortalResource.WebSite;

            if (Request.IsAjaxRequest())
                return PartialView("UPGQR", codeTagViewModel);
            return View("UPGQR", codeTagViewModel);
        }


        // Checks data access and then requests the ZIP export of all code tags. It answers with
        // JSON holding the download address, or with success = false.
        [AuthorizeRolesAttribute(new string[] { "BankMerchantsAdministrator", "AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
        public ActionResult GetAllCodeTag(int? merchRefId, int? currentNodeId, DateTime? merchantCreationDateFrom, DateTime? merchantCreationDateTo, long? merchantBranchId, bool isUnThemedEnabled, string selectedMerchant)
        {
            int? nodeId = currentNodeId;
            int tmp = 0;

            // The merchant id used only for the access check: merchRefId when it is positive,
            // otherwise the user's own merchant, and 0 if the user has none.
            if (merchRefId > 0)
            {
                tmp = merchRefId.GetValueOrDefault();
            }
            else
            {
                tmp = CurrentUser.MerchantRefID.GetValueOrDefault();
            }

            if (CurrentUser.Profile.UserType != SystemUserType.MerchantBranch.ToString())
            {
                this.CheckDataAuth(CurrentUser.Profile.BankId, tmp, nodeId: nodeId);
            }
            // The raw merchRefId is passed on, not tmp. GetAllCodeTageModel works out the merchant
            // again under its own rules.
            var response = GetAllCodeTageModel(merchRefId, currentNodeId, merchantCreationDateFrom, merchantCreationDateTo, merchantBranchId, isUnThemedEnabled);
            if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                return Json(new { Data = GetExportFileUrl(response.ExportFileUrl), success=true }, JsonRequestBehavior.AllowGet);
            else
                return Json(new { success=false }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Draw and Adjust Image into PDF
        /// </summary>
        /// <param name="gfx"></param>
        /// <param name="jpegSamplePath"></param>
        private void DrawImage(XGraphics gfx, string jpegSamplePath, int x, int y, int width, int height)
        {
            // Strips the data-URI prefix, decodes the base64 data and draws the image scaled into
            // the rectangle at x, y with the given width and height. Any exception is caught, and
            // then nothing is drawn.
            try
            {
                // The prefixes are matched case-insensitively, so "DATA:IMAGE/PNG;BASE64,ABC="
                // becomes "ABC=". Input without a prefix passes through unchanged.
                string photo = Regex.Replace(jpegSamplePath, "data:image/jpeg;base64,", string.Empty, RegexOptions.IgnoreCase);
                photo = Regex.Replace(photo, "data:image/png;base64,", string.Empty, RegexOptions.IgnoreCase);
                XImage imgPhoto = XImage.FromStream(new MemoryStream(Convert.FromBase64String(photo)));
                gfx.DrawImage(imgPhoto, x, y, width, height);

            }
            catch (Exception ex)
            {

            }
        }

        // Builds the same model as CodeTag, with the same two access checks and the same template
        // choice. It returns the model as JSON for printing, without the PoweredBy and WebSite
        // texts.
        [HttpPost]
        public ActionResult CodeTagPrint(long? walletAccountId, int merchantRefId, int nodeId, long? mVisaAccountId, decimal terminalID)
        {

            var codeTagViewModel = new CodeTagViewModel();
            long bankId = 0;
            if (CurrentUser.Profile.UserType != SystemUserType.MerchantBranch.ToString())
            {
                this.CheckDataAuth(CurrentUser.Profile.BankId, merchantRefId, nodeId: nodeId);
            }
            this.CodeTageModel(codeTagViewModel, walletAccountId, merchantRefId, mVisaAccountId, out bankId, terminalID);
            if (CurrentUser.Profile.UserType != SystemUserType.MerchantBranch.ToString())
            {
                this.CheckDataAuth(bankId, merchantRefId, nodeId: nodeId);
            }
            if (codeTagViewModel.IsTahweel && codeTagViewModel.IsmVisa)
            {
                codeTagViewModel.pdfTemplateImg = StaticQRTemplates.PdfTemplateImgTahweelmVisa;
            }
            else if (codeTagViewModel.IsTahweel)
            {
                codeTagViewModel.pdfTemplateImg = StaticQRTemplates.PdfTemplateImgTahweel;
            }
            else if (codeTagViewModel.IsmVisa)
            {
                codeTagViewModel.pdfTemplateImg = StaticQRTemplates.PdfTemplateImgmVisa;
            }


            return Json(codeTagViewModel, JsonRequestBehavior.AllowGet);
        }

        // Fills the filter dropdowns on the model. This method adds no items to ViewBag.
        public void LookUp(AllCodeTagViewModel model)
        {
            var systemUserModel = new SystemUserModel(User);

            // The values 0, 1 and 2 here are the typeId values that GetBankMerchants and
            // FillMerchantByTypeId map to their lookup entities.
            if (systemUserModel.UserType == SystemUserType.BankAdmin || systemUserModel.UserType == SystemUserType.MerchantSupervisor)
            {
                model.TypeList = new List<SelectListItem>();
                model.TypeList.Insert(0, new SelectListItem { Text = "All", Value = "0" });
                model.TypeList.Insert(1, new SelectListItem { Text = "Bank", Value = "1" });
                model.TypeList.Insert(2, new SelectListItem { Text = "Aggregator", Value = "2" });
            }
            // Branch users get no branch list from this method. For other users, the current
            // user's merchant is used when it is positive; otherwise the model's merchant is used.
            if(systemUserModel.UserType != SystemUserType.MerchantBranch)
            {
                List<Lookup> lookupCodeTag = new List<Common.DbPropertyLayer.Lookup>();
                var fetchLookupReqCodeTag = new FetchLookupReq
                {
                    Entity = LookupEntities.MerchantBranch,
                    MerchantRefId = (CurrentUser.MerchantRefID > 0) ? CurrentUser.MerchantRefID : model.MerchantRefId
                };

                var fetchLookupResCodeTag = SecureExecute<FetchLookupReq, FetchLookupRes>
                    (LookupManagementHelper.Instance.GetLookup, fetchLookupReqCodeTag);

                // A null lookup leaves the empty list in place, so the dropdown still gets its
                // placeholder.
                if (fetchLookupResCodeTag.Lookup != null)
                {
                    lookupCodeTag = fetchLookupResCodeTag.Lookup;
                }

                var bankMerchantBranchList = new System.Web.Mvc.SelectList(lookupCodeTag, "Value", "DisplayName")
                    .ToList();
                model.MerchantBranchList = bankMerchantBranchList;
                // The placeholder goes to index 0, ahead of the service's items, and has the value
                // "0".
                model.MerchantBranchList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            }
            // An empty list is replaced by a list that holds only the placeholder. A null list is
            // left null.
            if (model.MerchantBranchList != null && !model.MerchantBranchList.Any())
            {
                model.MerchantBranchList = new List<SelectListItem>();
                model.MerchantBranchList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            }
        }

        // Returns merchants for a search box. BankAdmin and MerchantSupervisor users search within
        // their bank, or bank 0 when they have none. typeId 1 selects banks only with isAggregator
        // false, 2 selects aggregators only, and any other value selects merchants without
        // branches. Every other user searches under their own merchant ref.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(long? typeId, string searchTxt)
        {
            List<Lookup> lookup = new List<Lookup>();
            if (CurrentUser.UserType == SystemUserType.BankAdmin || CurrentUser.UserType == SystemUserType.MerchantSupervisor)
            {
                var lookUpType = typeId == 1 ? LookupEntitiesWithSearch.BankOnly : typeId == 2 ? LookupEntitiesWithSearch.AggregatorOnly : LookupEntitiesWithSearch.MerchantWithoutBranch;

                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(lookUpType, CurrentUser.Profile.BankId ?? 0, true, false, "Select...", searchTxt: searchTxt, isAggregator: typeId == 1 ? false : (bool?)null);
            }
            else
            {
                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantWithoutBranch, null, true, false, "Select...", merchantRefId: CurrentUser.MerchantRefID.GetValueOrDefault(), searchTxt: searchTxt);
            }
            // Lookup values are turned into strings so that they can serve as SelectListItem
            // values.
            var itemsList = lookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var result = new { isValid = true, Items = itemsList };
            // Data is an already-serialized JSON string, so the client receives a JSON string that
            // has to be parsed a second time. MaxJsonLength is raised to int.MaxValue so that long
            // lists are not refused by JsonResult's default size limit.
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(result),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Gets List of Merchant Terminals
        /// </summary>
        /// <param name="merchantRefId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetMerchantTerminals(int? merchantRefId,long? branchId,string searchTxt)
        {
            // Returns the terminals for a merchant, filtered by branch and search text.
            SystemUserModel systemUserModel = new SystemUserModel(User);

            // Merchant, Aggregator, AggregatorAdmin and Terminal users who pass no merchant get
            // their own merchant, or 0 if they have none. An explicit merchant triggers
            // CheckDataAuth for everyone except branch users.
            if (!merchantRefId.HasValue && (systemUserModel.UserType == SystemUserType.Merchant ||
                systemUserModel.UserType == SystemUserType.Aggregator ||
                systemUserModel.UserType == SystemUserType.AggregatorAdmin || systemUserModel.UserType == SystemUserType.Terminal))
            {
                merchantRefId = systemUserModel.MerchantRefID.GetValueOrDefault();
            }
            else if (merchantRefId.HasValue && systemUserModel.UserType != SystemUserType.MerchantBranch)
            {
                this.CheckDataAuth(CurrentUser.Profile.BankId, merchantRefId.Value);
            }

            var lookupCodeTag = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.TerminalsWithoutBranch, null, true, false, "Select...", merchantRefId: merchantRefId, searchTxt:searchTxt,merchantBranchId:branchId);
            var terminalList = lookupCodeTag.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var result = new { isValid = true, Items = terminalList };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(result),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Gets all Terminal For Wallet
        /// </summary>
        /// <param name="merchantRefId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult FillTerminalForWalletByMerchantRefId(int? merchantRefId)
        {
            // Uses the same merchant selection and access check as GetMerchantTerminals, but lists
            // the merchant's terminals without a search text or branch filter.
            SystemUserModel systemUserModel = new SystemUserModel(User);

            if (!merchantRefId.HasValue && (systemUserModel.UserType == SystemUserType.Merchant ||
                systemUserModel.UserType == SystemUserType.Aggregator ||
                systemUserModel.UserType == SystemUserType.AggregatorAdmin || systemUserModel.UserType == SystemUserType.Terminal))
            {
                merchantRefId = systemUserModel.MerchantRefID.GetValueOrDefault();
            }
            else if (merchantRefId.HasValue && systemUserModel.UserType != SystemUserType.MerchantBranch)
            {
                this.CheckDataAuth(CurrentUser.Profile.BankId, merchantRefId.Value);
            }
            var lookupCodeTag = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.TerminalsWithoutBranch, null, true, false, "Select...", merchantRefId: merchantRefId);
            var terminalList = lookupCodeTag.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var result = new { isValid = true, Items = terminalList };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(result),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        ///  Fill QRDigitalQR BY MerchantAndBranch
        /// </summary>
        /// <param name="merchantRefId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult FillQRDigitalQRByMerchantAndBranch(int? merchantRefId, long? branchId)
        {
            // Uses the same merchant selection and access check as GetMerchantTerminals. It
            // filters only by branch, with no search text.
            SystemUserModel systemUserModel = new SystemUserModel(User);

            if (!merchantRefId.HasValue && (systemUserModel.UserType == SystemUserType.Merchant ||
                systemUserModel.UserType == SystemUserType.Aggregator ||
                systemUserModel.UserType == SystemUserType.AggregatorAdmin || systemUserModel.UserType == SystemUserType.Terminal))
            {
                merchantRefId = systemUserModel.MerchantRefID.GetValueOrDefault();
            }
            else if (merchantRefId.HasValue && systemUserModel.UserType != SystemUserType.MerchantBranch)
            {
                this.CheckDataAuth(CurrentUser.Profile.BankId, merchantRefId.Value);
            }
            var lookupCodeTag = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.TerminalsWithoutBranch, null, true, false, "Select...", merchantRefId: merchantRefId, merchantBranchId: branchId);
            var terminalList = lookupCodeTag.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var result = new { isValid = true, Items = terminalList };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(result),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }


        /// <summary>
        /// Get Filter List Base On the selected type
        /// </summary>
        /// <param name="typeId">1 for Banks and 2 for Aggregators</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult FillMerchantByTypeId(long? typeId)
        {
            // Returns the lookup entries for the chosen type, scoped to the user's bank, or to
            // bank 0 when the profile has none.
            SystemUserModel systemUserModel = new SystemUserModel(User);
            List<Lookup> lookup = new List<Lookup>();

            // typeId 1 selects banks without branches and is the only value that sends
            // IsAggregator = false. typeId 2 selects merchants, and any other value, null
            // included, selects merchants without branches.
            LookupEntities lookupEntity = typeId == 1 ? LookupEntities.BankWithoutBranch
                : typeId == 2 ? LookupEntities.Merchant
                : LookupEntities.MerchantWithoutBranch;

            var cmd = new FetchLookupReq
            {
                Entity = lookupEntity,
                BankId = systemUserModel.Profile.BankId ?? 0,
                IsAggregator = typeId == 1 ? false : (bool?)null
            };

            var res = SecureExecute<FetchLookupReq, FetchLookupRes>
                (LookupManagementHelper.Instance.GetLookup, cmd);

            // Unlike the other list actions, this one returns the raw Lookup entries rather than
            // SelectListItems, so the client reads DisplayName and Value itself.
            var response = new { Items = res.Lookup };
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(response),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Select Merchant Branch
        /// </summary>
        /// <param name="merchantRefId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetMerchantBranch(int merchantRefId)
        {
            // The current user's merchant, when it is positive, overrides the posted
            // merchantRefId. Only users without one can choose the merchant whose branches are
            // listed.
            var fetchLookupReqCodeTag = new FetchLookupReq
            {
                Entity = LookupEntities.MerchantBranch,
                MerchantRefId = (CurrentUser.MerchantRefID > 0) ? CurrentUser.MerchantRefID : merchantRefId
            };

            var fetchLookupResCodeTag = SecureExecute<FetchLookupReq, FetchLookupRes>
                (LookupManagementHelper.Instance.GetLookup, fetchLookupReqCodeTag);


            // Branches are sorted by display name and turned into SelectListItems. The "Select..."
            // placeholder with value "0" is then put first, and the list is returned through Json
            // without being serialized first.
            var bankMerchantBranchList = fetchLookupResCodeTag.Lookup
                .OrderBy(l => l.DisplayName)
                .ToList()
                .ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
            bankMerchantBranchList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            return Json(bankMerchantBranchList, JsonRequestBehavior.AllowGet);
        }
    }
}
