/*
 * Serves the bank MDR template screens: a paged search scoped to the user's bank that can also
 * return its results as a UTF-8 CSV file, a create/edit form with one rule row per channel, and
 * dialogs for exceptional rules (seasonal, amount range, BIN range, installment months, merchant,
 * merchant category and Tahweel scheme). Editing state lives in TempData rather than in the form:
 * Create GET seeds the shared rule rows, exceptional rules and bank list, and later actions read,
 * change and keep them. The list-type dialogs copy a channel's rules into their own TempData
 * snapshot, the ADD and Delete actions edit it, and the dialog's POST merges it back, setting the
 * channel's rule flags and its pipe-separated RuleOrder. Create POST then turns the shared state
 * into one save request, so these calls have to happen in that order while TempData still holds
 * the keys. Service calls go through BankManagementHelper and LookupManagementHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using CommunicationHelper;
using Common.Constants;
using Common.Message.BankMessages;
using Common.Message.UserMessages;
using System.IO;
using System.Web.UI.WebControls;
using Common.Message.LookupMessages;
using Framework.Definitions;
using System.Data;
using System.Resources;
using Common.Exceptions;
using System.Net.Mail;
using System.Security;
using Resources;
using Telerik.Web.Mvc.UI;
using Common.DbPropertyLayer;
using Portal.Areas.BankManagement.ViewModels;
using Portal.Base;
using Portal.Models;
using CTMS.Helper.HtmlHelpers;
using CTMS.Constants;
using SOLRANEX.Utilities;

namespace Portal.Areas.BankManagement.Controllers
{
    /// <summary>
    /// Only callers in the SystemRole.BankMerchantsAdministrator role reach these actions; the
    /// actions that scope data take the bank from CurrentUser.Profile.BankId, which becomes 0
    /// through GetValueOrDefault when it is null.
    /// </summary>
    [AuthorizeRolesAttribute(SystemRole.BankMerchantsAdministrator)]
    public class MDRTemplatesController : BaseController
    {
        #region Actions
        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <returns></returns>
        public ActionResult Index(BankMDRTemplateModel model)
        {

            // A model stored under TempData "SearchValues" replaces the bound one, so an earlier
            // search and grid state can be restored after a redirect; reading the key also marks
            // it for removal once this request ends.
            if (TempData["SearchValues"] != null)
            {
                model = (BankMDRTemplateModel)TempData["SearchValues"];
            }


            if (model != null)
            {

                // The search is always limited to the signed-in user's bank, and only the template
                // name is passed from the form as a filter.
                SearchBankMDRTemplateReq myReq = new SearchBankMDRTemplateReq()
                {
                    BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                    TemplateName = model.TemplateName
                    
                };
                #region Preparing Request

                myReq.DisplayLength = PortalConstants.GridDisplayLength;
                // DisplayStart is the zero-based offset of the first row of the requested
                // one-based page: with a display length of 10 and grid_page 3 it is 10 * 3 - 10 =
                // 20.
                myReq.DisplayStart = (myReq.DisplayLength) * model.grid_page - myReq.DisplayLength;
                myReq.SortCol = model.grid_column;
                myReq.SortDir = model.grid_dir.ToString();

                #endregion

                // An export ignores paging: the length is widened to Int32.MaxValue from offset 0
                // so the service returns every matching template in one call.
                if (model.IsForExport == true)
                {
                    myReq.DisplayLength = Int32.MaxValue;
                    myReq.DisplayStart = 0;
                }

                // When SecureExecute yields null the three assignments below are skipped, so the
                // model keeps whatever list and count it already held.
                SearchBankMDRTemplateRes callRes = SecureExecute(CommunicationHelper.BankManagementHelper.Instance.SearchBankMDRTemplate, myReq);
                if (callRes != null)
                {
                    model.BankMDRTemplates = callRes.BankMDRTemplates;
                    model.ItemsCount = callRes.TotalCount;
                    // CurrentPage is copied from the requested grid_page so the returned model
                    // reports the page it contains.
                    model.CurrentPage = model.grid_page;
                }




            }

            // On export the rows are returned as a CSV file instead of a view; otherwise an AJAX
            // caller gets only the _ViewAllRecords partial and a full request gets the Index view.
            if (model.IsForExport)
            {
                // Each template is projected to the four exported columns; CreateDate is formatted
                // with full weekday and month names and a 24-hour time, using the current culture.
                var myGridData = from b in model.BankMDRTemplates
                                 select new { b.Id, b.TemplateName, b.BankName, CreateDate = b.CreateDate.ToString("dddd, dd MMMM yyyy HH:mm:ss") };

                StringBuilder sb = new StringBuilder();

                // The header names must stay in the same order as the four values formatted for
                // each row below.
                sb.AppendLine("Template_Id,Template_Name,Bank_Name,Create_Date");

                // When the search returns no templates the file holds only this header line plus
                // whatever AddUnicodeDisclaimer adds.
                if (myGridData.Any() && myGridData.ToList().Count > 0)
                {
                    int cnt = 0;

                    foreach (var line in myGridData)
                    {

                        cnt++;

                        // The template and bank names pass through UnicodeSpecialCharacters before
                        // formatting; Id and the formatted date are written as they are.
                        sb.AppendLine(string.Format("{0},{1},{2},{3}",
                            line.Id,
                            line.TemplateName.UnicodeSpecialCharacters(),
                            line.BankName.UnicodeSpecialCharacters(),                  
                                   line.CreateDate
                            ));

                    }
                }
                // The encoder is built to throw on invalid characters instead of substituting
                // them; its GetBytes call writes no byte order mark by itself.
                UTF8Encoding encoding = new UTF8Encoding(true, true);

                // The preamble string is the UTF-8 byte order mark as a character; prefixing it to
                // the content makes the returned bytes begin with that mark so readers can detect
                // UTF-8.
                string preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                // The StringBuilder content goes through AddUnicodeDisclaimer(true) before
                // encoding; the response is named MDRTemplates.csv with a UTF-8 CSV content type.
                return File(encoding.GetBytes(preamble + (sb.AddUnicodeDisclaimer(true))), "text/csv; charset=UTF-8", "MDRTemplates.csv");
            }
            else
            {

                if (Request.IsAjaxRequest())
                    return PartialView("_ViewAllRecords", model);

                return View("Index", model);
            }
        }

        public ActionResult Create(int editID)
        {
            // Both lists start empty so the new-template path and the TempData entries have lists
            // to work on even though no fetch fills them.
            var model = new BankMDRTemplateViewModel();
            model.MDRTemplate = new List<MDRTemplateVM>();
            model.BankMDRExceptional = new List<BankMDRExceptionalVM>();
            // Any editID of 0 or above is treated as an existing template to load, and the fetch
            // is restricted to the user's bank; -1 or lower opens a blank template.
            if (editID > -1)
            {
                FetchBankMDRTemplateReq request = new FetchBankMDRTemplateReq() { BankMDRTemplateId = editID, BankId = CurrentUser.Profile.BankId.GetValueOrDefault() };
                FetchBankMDRTemplateRes response = FetchBankMDRTemplate(request);

                // A null template means none exists with this id for the user's bank, so the
                // request is rejected as not authorized instead of showing an empty editor.
                if (response.BankMDRTemplate == null)
                {
                    throw new SOLRANEXNotAuthorizedException("");
                }
                model.BankId = CurrentUser.Profile.BankId.GetValueOrDefault();
                model.BankMDRTemplate = response.BankMDRTemplate;
                model.BankMDRExceptional = response.BankMDRExceptional;
                model.TerminalTypeId = response.BankMDRTemplate.TerminalTypeId;
                model.MDRTemplate = new List<MDRTemplateVM>();
                // Each stored channel rule is copied to a view model; orderId fixes the display
                // order by ChanelId: 3 sorts first, 1 second, 2 third and any other value last.
                foreach (var rule in response.MDRTemplate)
                {
                    model.MDRTemplate.Add(new MDRTemplateVM
                    {
                        Id = rule.Id,
                        BankMDRTemplateId = rule.BankMDRTemplateId,
                        RuleOrder = rule.RuleOrder,
                        ChanelId = rule.ChanelId,
                        IsAmountRule = rule.IsAmountRule,
                        IsBinRule = rule.IsBinRule,
                        IsMCCRule = rule.IsMCCRule,
                        IsMIDRule = rule.IsMIDRule,
                        IsSeasonalRule = rule.IsSeasonalRule,
                        orderId = ((rule.ChanelId == 3) ? 1 : ((rule.ChanelId == 1) ? 2 : ((rule.ChanelId == 2) ? 3 : 4))),
                        IsInstallment = rule.IsInstallment
                    });

                }
                // Terminal types are sorted by their Value as strings, so the order is textual
                // rather than numeric; the item matching the template's TerminalTypeId is
                // preselected.
                var prmTerminalTypeList = CommunicationHelper.LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalType, null, true, false);
                prmTerminalTypeList = prmTerminalTypeList.OrderBy(l => l.Value).ToList();
                model.TerminalTypeList = new List<SelectListItem>();
                model.TerminalTypeList.AddRange(prmTerminalTypeList.ConvertAll(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value, Selected = x.Value == Convert.ToString(model.TerminalTypeId) }));
                // The item with value "105" depends on the environment: in SAT it is relabelled
                // and a second item with value "106" is appended at the end of the list; in any
                // other environment it is removed from the choices.
                var vpos = model.TerminalTypeList.FirstOrDefault(x => x.Value == "105");
                if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.SAT.ToString().ToUpper())
                {
                    if (vpos != null)
                    {
                        vpos.Text = "VPOS Card Present";
                        model.TerminalTypeList.Add(new SelectListItem { Text = "VPOS Card Not Present", Value = "106" });
                    }
                }
                else
                {
                    if (vpos != null)
                    {
                        model.TerminalTypeList.Remove(vpos);
                    }
                }

            }
            else
            {
                // A new template gets one rule row per MDRTypes value with every flag off and no
                // RuleOrder; orderId puts Mpos first, Pos second, tomato third and every other
                // channel last.
                foreach (MDRTypes rule in System.Enum.GetValues(typeof(MDRTypes)))
                {
                    model.MDRTemplate.Add(new MDRTemplateVM
                    {
                        Id = 0,
                        BankMDRTemplateId = 0,
                        RuleOrder = null,
                        ChanelId = (int)rule,
                        IsAmountRule = false,
                        IsBinRule = false,
                        IsMCCRule = false,
                        IsMIDRule = false,
                        IsSeasonalRule = false,
                        orderId = (rule == MDRTypes.Mpos) ? 1 : ((rule == MDRTypes.Pos) ? 2 : ((rule == MDRTypes.tomato) ? 3 : 4))
                    });
                }
                // A fresh BankMDRTemplate backs the form; ComposeSaveRequest runs its
                // terminal-type check only when the template Id is above 0.
                model.BankMDRTemplate = new BankMDRTemplate();

                var prmTerminalTypeList = CommunicationHelper.LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalType, null, true, false);
                prmTerminalTypeList = prmTerminalTypeList.OrderBy(l => l.Value).ToList();
                model.TerminalTypeList = new List<SelectListItem>();
                // For a new template the terminal type with value "103" is the preselected choice.
                model.TerminalTypeList.AddRange(prmTerminalTypeList.ConvertAll(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value, Selected = x.Value == "103" }));
                var vpos = model.TerminalTypeList.FirstOrDefault(x => x.Value == "105");
                if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.SAT.ToString().ToUpper())
                {
                    if (vpos != null)
                    {
                        vpos.Text = "VPOS Card Present";
                        model.TerminalTypeList.Add(new SelectListItem { Text = "VPOS Card Not Present", Value = "106" });
                    }
                }
                else
                {
                    if (vpos != null)
                    {
                        model.TerminalTypeList.Remove(vpos);
                    }
                }
            }

            // The bank list starts empty so a null lookup response still leaves a list that ends
            // up holding just the placeholder.
            var banks = new List<Lookup>();
            FetchLookupReq getBankLookUpReq = new FetchLookupReq() { Entity = Framework.Definitions.LookupEntities.Bank };
            FetchLookupRes getBankLookUpRes = SecureExecute(CommunicationHelper.LookupManagementHelper.Instance.GetLookup, getBankLookUpReq);
            if (getBankLookUpRes != null)
            {
                banks = getBankLookUpRes.Lookup;
            }
            // SelectList maps each Lookup's Value and DisplayName to item value and text; after
            // sorting by text the "Select..." placeholder with value 0 is put first.
            List<SelectListItem> items = new List<SelectListItem>(new SelectList(banks, "Value", "DisplayName"));
            items = items.OrderBy(b => b.Text).ToList();
            items.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            model.BankList = items;
            // Rows are sorted by orderId before they are cached, so the grid and the later dialogs
            // work on the same channel order.
            model.MDRTemplate = model.MDRTemplate.OrderBy(x => x.orderId).ToList();

            // These three keys are the shared editing state: the dialogs read and rewrite them and
            // ComposeSaveRequest turns them into the save request. Keep stops every key from
            // expiring at the end of this request.
            TempData[ApplicationConstants.MDRTemplateTmp] = model.MDRTemplate;
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = model.BankMDRExceptional;
            TempData[ApplicationConstants.BankListTmp] = model.BankList;
            TempData.Keep();
            ActionResult result1 = View("_Update", model);
            return result1;
        }

        /// <summary>
        /// Saves the edited template. Rule rows and exceptional rules come from TempData, not from
        /// the posted form, so Create GET and any dialogs must have run earlier while TempData
        /// still held their keys. Returns JSON null on success or an error text.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(BankMDRTemplateViewModel model)
        {
            string res = null;
            // ComposeSaveRequest throws when the terminal type of an existing template differs
            // from the stored one.
            SaveBankMDRTemplateReq request = ComposeSaveRequest(model);
            // Any exceptional rule with a negative flat fee, rate or limit stops the save before
            // the service is called; Keep preserves the editing state so the user can correct it
            // and submit again.
            foreach (var item in request.BankMDRExceptional)
            {
                if (item.MDRFlat < 0 || item.MDRValue < 0 || item.MinMDRLimits < 0 || item.MaxMDRLimits < 0)
                {
                    res = "value can not be < 0";
                    TempData.Keep();
                    return Json(res);
                }
            }
            SaveBankMDRTemplateRes response = SaveBankMDRTemplate(request);
            // On failure the first error from the service is returned, or the text "Error" when
            // the response carries no error list.
            if (response.Success != BusinessOperationResult.Success)
            {
                return Json(response.Errors != null ? response.Errors.FirstOrDefault() : "Error");
            }
            else
            {
                res = null;
            }
            return Json(res);
        }

        /// <summary>
        /// Opens the seasonal dialog for one channel, showing that channel's existing date-range
        /// rule or a new one with default dates.
        /// </summary>
        public ActionResult SeasonalRule(long mDRTemplateId, MDRExpRules ruleTypeId, int chanelId)
        {
            var seasonalData = new List<BankMDRExceptionalVM>();
            seasonalData = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            // Seasonal rules are this channel's entries that have both dates set; rows marked
            // IsDeleted are not filtered out here.
            seasonalData = seasonalData.Where(x => x.ChanelId == chanelId && x.DateFrom.HasValue && x.DateTo.HasValue).ToList();
            var seasonalModel = new BankMDRExceptionalModel();
            seasonalModel.BankMDRExceptional = new BankMDRExceptionalVM();
            seasonalModel.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            // SingleOrDefault throws when the channel holds more than one dated entry; when one is
            // found, its own MDRTemplateId replaces the one passed in.
            if (seasonalData != null && seasonalData.Any())
            {
                seasonalModel.BankMDRExceptional = seasonalData.SingleOrDefault();
            }
            else
            {
                // A new seasonal rule defaults to a one-day range from today to tomorrow.
                seasonalModel.BankMDRExceptional.DateFrom = DateTime.Today;
                seasonalModel.BankMDRExceptional.DateTo = DateTime.Today.AddDays(1);
            }
            seasonalModel.BankMDRExceptional.ChanelId = chanelId;
            // Assigning each key its own value stores it again, so keys read in this request
            // survive into the next one; Keep below covers every key as well.
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            TempData.Keep();
            return PartialView("_SesonalRule", seasonalModel);
        }


        /// <summary>
        /// Merges the posted seasonal rule into the shared list; the returned script calls
        /// refreshGrid on the page.
        /// </summary>
        [HttpPost]
        public ActionResult SeasonalRule(BankMDRExceptionalModel model)
        {
            AddUpdateExceptionalRule(model);

            return JavaScript("refreshGrid();");
        }


        /// <summary>
        /// Opens the amount-range dialog. The channel's live amount rules are copied into a model
        /// stored under "AmountData"; ADDAmountRule and DeleteAmountRule edit that snapshot and
        /// AmountRule POST merges it back.
        /// </summary>
        public ActionResult AmountRule(long mDRTemplateId, MDRExpRules ruleTypeId, int chanelId)
        {
            var amountData = new List<BankMDRExceptionalVM>();
            amountData = (List<BankMDRExceptionalVM>)TempData["BankMDRExceptionalTmp"];
            // Only rows of this channel with AmountFrom above 0 that are not deleted are kept; for
            // such a row a null IsDeleted makes .Value throw.
            amountData = amountData.Where(x => x.ChanelId == chanelId
                                            && x.AmountFrom > 0
                                            && !x.IsDeleted.Value).ToList();
            var AmountModel = new BankMDRExceptionalModel();
            AmountModel.BankMDRExceptional = new BankMDRExceptionalVM();
            AmountModel.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            AmountModel.BankMDRExceptional.ChanelId = chanelId;

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            if (amountData != null && amountData.Any())
            {

                AmountModel.AmountMDRExceptionalList = amountData;
            }
            else
            {
                AmountModel.AmountMDRExceptionalList = new List<BankMDRExceptionalVM>();
            }
            // The snapshot gets its own key so the add action can change it without touching the
            // shared list until the dialog is saved.
            TempData["AmountData"] = AmountModel;
            TempData.Keep();
            return PartialView("_AmountRule", AmountModel);
        }


        /// <summary>
        /// Appends an amount range to the "AmountData" snapshot unless it overlaps a stored
        /// non-deleted range, answering JSON with a result flag and an error message when rejected.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ADDAmountRule(int MDRTemplateId, decimal MDRFlat, decimal AmountFrom, decimal AmountTo
            , decimal MDRValue, decimal MinMDRLimits, decimal MaxMDRLimits, int ChanelId)
        {
            bool result = false;
            var ErrorMassege = "Amount already Exist";
            var model = new BankMDRExceptionalModel();
            model = (BankMDRExceptionalModel)TempData["AmountData"];
            // Ranges overlap when either end of the new range lies inside a stored one, or either
            // end of a stored one lies inside the new range. Example: with 100–500 stored, 400–800
            // meets the first test and 50–900 the third, so both are rejected; 600–800 meets none
            // and is added. Rows whose IsDeleted is null or true are not counted.
            var amountCount = model.AmountMDRExceptionalList.Where(x => (x.AmountFrom <= AmountFrom && x.AmountTo >= AmountFrom)
                                                                            || (x.AmountFrom <= AmountTo && x.AmountTo >= AmountTo)
                                                                            || (x.AmountFrom >= AmountFrom && x.AmountFrom <= AmountTo)
                                                                            || (x.AmountTo >= AmountFrom && x.AmountTo <= AmountTo))
                                                                                    .Count(x => x.IsDeleted == false);
            if (amountCount == 0)
            {
                var newAmountRule = new BankMDRExceptionalVM();
                newAmountRule.MDRTemplateId = MDRTemplateId;
                newAmountRule.AmountFrom = AmountFrom;
                // An AmountTo of zero or below is stored as 0.
                newAmountRule.AmountTo = AmountTo > 0 ? Convert.ToDecimal(AmountTo) : 0;
                newAmountRule.MDRFlat = MDRFlat;
                newAmountRule.MDRValue = MDRValue;
                newAmountRule.MaxMDRLimits = MaxMDRLimits;
                newAmountRule.MinMDRLimits = MinMDRLimits;
                newAmountRule.CreateDate = DateTime.Now;
                newAmountRule.ChanelId = ChanelId;
                newAmountRule.IsDeleted = false;
                model.AmountMDRExceptionalList.Add(newAmountRule);
                result = true;
            }
            // Writing the snapshot back keeps it for the next request; keys not read in this
            // action stay in TempData anyway.
            TempData["AmountData"] = model;
            return Json(new
            {
                result = result,
                ErrorMessage = (result ? string.Empty : ErrorMassege)
            });
        }


        /// <summary>
        /// Removes an amount rule from the shared list and from the "AmountData" snapshot, then
        /// updates the channel's amount flag and rule order.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteAmountRule(long id, int chanelId, decimal amountFrom, decimal amountTo)
        {

            var amountData = new List<BankMDRExceptionalVM>();
            amountData = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            // The rule is matched by channel, Id and both bounds; rules added in this session all
            // have Id 0, so the bounds tell them apart.
            var currentBankMDRExp = amountData.FirstOrDefault(x => x.ChanelId == chanelId
                                                                        && x.Id == id && x.AmountFrom == amountFrom
                                                                        && x.AmountTo == amountTo);

            // An unsaved rule (Id 0) is simply dropped; a saved one stays, marked IsDeleted and
            // moved to the end, so the save request carries the deletion to the service.
            if (currentBankMDRExp != null && currentBankMDRExp.Id == 0)
            {
                amountData.Remove(currentBankMDRExp);
            }

            else if (currentBankMDRExp != null)
            {
                amountData.Remove(currentBankMDRExp);
                currentBankMDRExp.IsDeleted = true;
                amountData.Add(currentBankMDRExp);
            }

            var model = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = model.FirstOrDefault(x => x.ChanelId == chanelId);
            // The channel row is removed and re-added after it is changed, which moves it to the
            // end of the list; GridMDRTemplatePartial sorts by orderId again when displaying.
            model.Remove(mDRTemplate);

            // The amount flag stays on only while this channel still has another live amount rule.
            mDRTemplate.IsAmountRule = amountData.Where(x => x.ChanelId == chanelId && x.AmountFrom > 0 && !x.IsDeleted.Value).Any();
            // This check spans all channels: the 3 is removed from this channel's RuleOrder only
            // when no channel has a live amount rule left. Example: "1|3|5" contains "|3" and
            // becomes "1|5"; "3|1" has no "|3", so the bare "3" is removed and "|1" is left, whose
            // outer pipes RuleOrder and SaveRuleOrder trim.
            if (!amountData.Where(x => x.AmountFrom > 0 && !x.IsDeleted.Value).Any())
            {
                mDRTemplate.RuleOrder = mDRTemplate.RuleOrder.Contains("|" + Convert.ToString(3)) ? mDRTemplate.RuleOrder.Replace("|" + Convert.ToString(3), "") : mDRTemplate.RuleOrder.Contains(Convert.ToString(3)) ? mDRTemplate.RuleOrder.Replace(Convert.ToString(3), "") : mDRTemplate.RuleOrder;

            }
            model.Add(mDRTemplate);

           // The snapshot entry is matched by its bounds alone, whatever its channel; when nothing
           // matches, Remove leaves the list unchanged.
           var amountModel = (BankMDRExceptionalModel)TempData["AmountData"];
            var amountRule = amountModel.AmountMDRExceptionalList.FirstOrDefault(x => x.AmountFrom == amountFrom &&  x.AmountTo == amountTo);
           amountModel.AmountMDRExceptionalList.Remove(amountRule);

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = amountData;
            TempData[ApplicationConstants.MDRTemplateTmp] = model;
            TempData["AmountData"] = amountModel;
            TempData.Keep();
            return JavaScript("");
        }


        /// <summary>
        /// The posted model is replaced by the "AmountData" snapshot, so only ranges added through
        /// ADDAmountRule are merged into the shared list.
        /// </summary>
        [HttpPost]
        public ActionResult AmountRule(BankMDRExceptionalModel model)
        {

            model = (BankMDRExceptionalModel)TempData["AmountData"];

            AddAmountExceptionalRule(model);
            TempData.Keep();
            return JavaScript("refreshGrid();");
        }


        /// <summary>
        /// Opens the installment dialog with the same snapshot pattern as the amount dialog, stored
        /// under "InstallmentData".
        /// </summary>
        public ActionResult Installment(long mDRTemplateId, MDRExpRules ruleTypeId, int chanelId)
        {
            var Data = new List<BankMDRExceptionalVM>();
            Data = (List<BankMDRExceptionalVM>)TempData["BankMDRExceptionalTmp"];
            // Rows of this channel with InstallmentMonths above 0 that are not deleted make up the
            // snapshot.
            Data = Data.Where(x => x.ChanelId == chanelId && x.InstallmentMonths > 0 && !x.IsDeleted.Value).ToList();
            var Model = new BankMDRExceptionalModel();
            Model.BankMDRExceptional = new BankMDRExceptionalVM();
            Model.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            Model.BankMDRExceptional.ChanelId = chanelId;

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            if (Data != null && Data.Any())
            {

                Model.InstallmentMDRExceptionalList = Data;
            }
            else
            {
                Model.InstallmentMDRExceptionalList = new List<BankMDRExceptionalVM>();
            }
            TempData["InstallmentData"] = Model;
            TempData.Keep();
            return PartialView("_Installment", Model);
        }


        /// <summary>
        /// Merges the "InstallmentData" snapshot into the shared list; the posted form values are
        /// replaced by the snapshot and not used.
        /// </summary>
        [HttpPost]
        public ActionResult Installment(BankMDRExceptionalModel model)
        {

            model = (BankMDRExceptionalModel)TempData["InstallmentData"];
           
            AddInstallmentExceptionalRule(model);
            TempData.Keep();
            return JavaScript("refreshGrid();");
        }


        /// <summary>
        /// Appends an installment rule to the "InstallmentData" snapshot unless its month count is
        /// already taken by a non-deleted row there.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ADDInstallmentRule(int MDRTemplateId, decimal MDRFlat, int InstallmentMonths
            , decimal MDRValue, decimal MinMDRLimits, decimal MaxMDRLimits, int ChanelId)
        {
            bool result = false;
            var ErrorMassege = "Installment already Exist";
            var model = new BankMDRExceptionalModel();
            model = (BankMDRExceptionalModel)TempData["InstallmentData"];
            // Equals on the nullable month count compares values: with a 12-month rule stored,
            // another 12 is rejected and 6 is added; a row with no month count never matches.
            var amountCount = model.InstallmentMDRExceptionalList.Where(x => (x.InstallmentMonths.Equals(InstallmentMonths))).Count(x => x.IsDeleted == false);
            if (amountCount == 0)
            {
                var newAmountRule = new BankMDRExceptionalVM();
                newAmountRule.MDRTemplateId = MDRTemplateId;
                newAmountRule.InstallmentMonths = InstallmentMonths;
                newAmountRule.MDRFlat = MDRFlat;
                newAmountRule.MDRValue = MDRValue;
                newAmountRule.MaxMDRLimits = MaxMDRLimits;
                newAmountRule.MinMDRLimits = MinMDRLimits;
                newAmountRule.CreateDate = DateTime.Now;
                newAmountRule.ChanelId = ChanelId;
                newAmountRule.IsDeleted = false;
                model.InstallmentMDRExceptionalList.Add(newAmountRule);
                result = true;
            }
            TempData["InstallmentData"] = model;
            return Json(new
            {
                result = result,
                ErrorMessage = (result ? string.Empty : ErrorMassege)
            });
        }
        /// <summary>
        /// Opens the merchant (MID) dialog for a channel and preselects the merchants of the
        /// channel's existing rule; bankId is used only when the signed-in user has no bank of
        /// their own.
        /// </summary>
        public ActionResult MerchantRule(long mDRTemplateId, MDRExpRules ruleTypeId, int chanelId, long bankId)
        {

            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData["BankMDRExceptionalTmp"];
            // MID rules are this channel's entries with a non-empty MerchantId; rows marked
            // IsDeleted are included.
            data = data.Where(x => x.ChanelId == chanelId && !string.IsNullOrEmpty(x.MerchantId)).ToList();
            var model = new BankMDRExceptionalModel();

            model.BankMDRExceptional = new BankMDRExceptionalVM();
            model.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            if (data != null && data.Any())
            {
                // SingleOrDefault throws when the channel holds more than one MID entry.
                model.BankMDRExceptional = data.SingleOrDefault();
            }
            model.BankMDRExceptional.ChanelId = chanelId;
            // The merchant list is fetched only for a positive bankId; GetMerchantList then
            // switches to the user's own bank whenever the user has one.
            model.AllMerchantList = bankId > 0 ? GetMerchantList(bankId) : new List<SelectListItem>();
            if (data != null && data.Any())
            {
                // Take(1) makes this pick the first matching entry, the same one chosen above, so
                // its values are what the dialog shows.
                model.BankMDRExceptional = data.Take(1).SingleOrDefault();
                if (!string.IsNullOrWhiteSpace(model.BankMDRExceptional.MerchantId))
                {
                    // MerchantId holds pipe-separated merchant ids; trimming the outer pipes first
                    // avoids empty pieces at the ends. Example: "|12|15|" gives "12" and "15", and
                    // the list items with those values are marked selected.
                    var items = model.BankMDRExceptional.MerchantId.Trim('|').Split('|').ToList();
                    if (items != null && items.Any())
                    {
                        foreach (var item in items)
                        {
                            var pp = model.AllMerchantList.FirstOrDefault(s => s.Value == item);
                            if (pp != null)
                            {
                                pp.Selected = true;
                            }
                        }
                    }
                }
            }
            // The multi-select control is given the same SelectListItem objects whose Selected
            // flags were set above.
            model.MerchantListModel = new MultiSelectListModel
            {
                ControlId = "MerchantList",
                Items = model.AllMerchantList,
                Label = "Merchants",
                IsMultiSelect = true,
                IsRequired = true
            };

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            TempData.Keep();
            return PartialView("_MerchantRule", model);
        }


        /// <summary>
        /// Merges the posted merchant selection; AddUpdateExceptionalRule joins the chosen ids with
        /// pipes into MerchantId.
        /// </summary>
        [HttpPost]
        public ActionResult MerchantRule(BankMDRExceptionalModel model)
        {
            AddUpdateExceptionalRule(model);

            return JavaScript("refreshGrid();");
        }


        /// <summary>
        /// Works like the merchant dialog but for merchant category codes, stored pipe-separated in
        /// MerchantCatCodeId; the category lookup is not filtered by bank.
        /// </summary>
        public ActionResult MerchantCategoryRule(long mDRTemplateId, MDRExpRules ruleTypeId, int chanelId)
        {
            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData["BankMDRExceptionalTmp"];
            data = data.Where(x => x.ChanelId == chanelId && !string.IsNullOrEmpty(x.MerchantCatCodeId)).ToList();
            var model = new BankMDRExceptionalModel();

            model.BankMDRExceptional = new BankMDRExceptionalVM();
            model.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            if (data != null && data.Any())
            {
                model.BankMDRExceptional = data.SingleOrDefault();
            }
            model.BankMDRExceptional.ChanelId = chanelId;
            model.AllMerchantsCategoryList = GetMerchantCategoryList();
            if (data != null && data.Any())
            {
                model.BankMDRExceptional = data.Take(1).SingleOrDefault();
                if (!string.IsNullOrWhiteSpace(model.BankMDRExceptional.MerchantCatCodeId))
                {
                    // Each trimmed, pipe-separated category code that matches an item value marks
                    // that item as selected.
                    var items = model.BankMDRExceptional.MerchantCatCodeId.Trim('|').Split('|').ToList();
                    if (items != null && items.Any())
                    {
                        foreach (var item in items)
                        {
                            var pp = model.AllMerchantsCategoryList.FirstOrDefault(s => s.Value == item);
                            if (pp != null)
                            {
                                pp.Selected = true;
                            }
                        }
                    }
                }
            }
            model.MerchantCategoryListModel = new MultiSelectListModel
            {
                ControlId = "MerchantCategoryList",
                Items = model.AllMerchantsCategoryList,
                Label = "Merchants Category",
                IsMultiSelect = true,
                IsRequired = true
            };

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            TempData.Keep();
            return PartialView("_MerchantCategoryRule", model);
        }


        /// <summary>
        /// Merges the posted category selection; AddUpdateExceptionalRule joins the chosen codes
        /// with pipes into MerchantCatCodeId.
        /// </summary>
        [HttpPost]
        public ActionResult MerchantCategoryRule(BankMDRExceptionalModel model)
        {
            AddUpdateExceptionalRule(model);

            return JavaScript("refreshGrid();");
        }

        /// <summary>
        /// Shows the channel's current RuleOrder as a list of named entries for the ordering
        /// dialog; an unknown channel yields an empty model.
        /// </summary>
        public ActionResult RuleOrder(int chanelId)
        {
            var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == chanelId);
            var model = new RuleOrderViewModel();

            if (mDRTemplate != null)
            {
                model.ChanelId = chanelId;
                model.RuleOrders = mDRTemplate.RuleOrder;
                model.RuleOrderList = new List<RuleOrder>();


                if (!string.IsNullOrWhiteSpace(mDRTemplate.RuleOrder))
                {
                    // RuleOrder is a pipe-separated list of rule type ids; Convert.ToInt32 throws
                    // a FormatException on any piece that is not a number.
                    var ruleOrders = mDRTemplate.RuleOrder.Trim('|').Split('|').ToList().ConvertAll(Convert.ToInt32);

                    foreach (var item in ruleOrders)
                    {
                        // Each id is named by the MDRExpRules value it equals; an id matching none
                        // of the listed rules gets an empty name.
                        model.RuleOrderList.Add(new RuleOrder { ID = item, Name = item == ((int)MDRExpRules.Bin) ? "BIN Rule" : item == ((int)MDRExpRules.MID) ? "MID Rule" : item == ((int)MDRExpRules.Seasonal) ? "Seasonal Rule" : item == ((int)MDRExpRules.Amounts) ? "Amount Rule" : item == ((int)MDRExpRules.MCC) ? "MCC Rule" : item == ((int)MDRExpRules.Installment) ? "Installment Rule" : "" });
                    }
                }
            }

            TempData.Keep();
            return PartialView("_RuleOrder", model);
        }


        /// <summary>
        /// Stores the id string posted by the ordering dialog, trimmed of outer pipes, as the
        /// channel's RuleOrder, then sorts the rows by orderId again before caching them.
        /// </summary>
        [HttpPost]
        public ActionResult SaveRuleOrder(RuleOrderViewModel model)
        {
            var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == model.ChanelId);
            mDRTemplates.Remove(mDRTemplate);
            mDRTemplate.RuleOrder = model.RuleOrders.Trim('|');
            mDRTemplates.Add(mDRTemplate);
            TempData[ApplicationConstants.MDRTemplateTmp] = mDRTemplates.OrderBy(x => x.orderId).ToList();
            TempData.Keep();
            return PartialView("_RuleOrder", model);
        }

        /// <summary>
        /// Opens the BIN dialog; this channel's live rows with BinFrom above 0 are copied into a
        /// snapshot stored under "BinData".
        /// </summary>
        public ActionResult BinRule(long mDRTemplateId, int chanelId, MDRExpRules ruleTypeId)
        {
            var binData = new List<BankMDRExceptionalVM>();
            binData = (List<BankMDRExceptionalVM>)TempData["BankMDRExceptionalTmp"];
            binData = binData.Where(x => x.ChanelId == chanelId && x.BinFrom > 0 && !x.IsDeleted.Value).ToList();
            var BinModel = new BankMDRExceptionalModel();
            BinModel.BankMDRExceptional = new BankMDRExceptionalVM();
            BinModel.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            BinModel.BankMDRExceptional.ChanelId = chanelId;

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            if (binData != null && binData.Any())
            {

                BinModel.BinMDRExceptionalList = binData;
            }
            else
            {
                BinModel.BinMDRExceptionalList = new List<BankMDRExceptionalVM>();
            }
            TempData["BinData"] = BinModel;
            TempData.Keep();
            return PartialView("_BinRule", BinModel);
        }


        [HttpPost]
        public ActionResult BinRule(BankMDRExceptionalModel model)
        {

            model = (BankMDRExceptionalModel)TempData["BinData"];

            AddBinExceptionalRule(model);
            TempData.Keep();
            return JavaScript("refreshGrid();");
        }


        /// <summary>
        /// Appends a BIN range to the "BinData" snapshot unless it overlaps a stored non-deleted
        /// range, answering JSON like ADDAmountRule.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ADDBinRule(int MDRTemplateId, decimal MDRFlat, int BinFrom, int? BinTo
            , decimal MDRValue, decimal MinMDRLimits, decimal MaxMDRLimits, int ChanelId)
        {
            bool result = false;
            var ErrorMassege = "BIN already Exist";
            var model = new BankMDRExceptionalModel();
            model = (BankMDRExceptionalModel)TempData["BinData"];
            // Uses the same overlap tests as the amount ranges. When BinTo is null every
            // comparison with it is false, so only the first test (new BinFrom inside a stored
            // range) can reject the rule.
            var binCount = model.BinMDRExceptionalList.Where(x => (x.BinFrom <= BinFrom && x.BinTo >= BinFrom)
                                                                    || (x.BinFrom <= BinTo && x.BinTo >= BinTo)
                                                                    || (x.BinFrom >= BinFrom && x.BinFrom <= BinTo)
                                                                    || (x.BinTo >= BinFrom && x.BinTo <= BinTo)).Count(x => x.IsDeleted == false);
            if (binCount == 0)
            {
                var newBinRule = new BankMDRExceptionalVM();
                newBinRule.MDRTemplateId = MDRTemplateId;
                newBinRule.BinFrom = BinFrom;
                // A null or non-positive BinTo is stored as 0.
                newBinRule.BinTo = BinTo > 0 ? Convert.ToInt32(BinTo) : 0;
                newBinRule.MDRFlat = MDRFlat;
                newBinRule.MDRValue = MDRValue;
                newBinRule.MaxMDRLimits = MaxMDRLimits;
                newBinRule.MinMDRLimits = MinMDRLimits;
                newBinRule.CreateDate = DateTime.Now;
                newBinRule.ChanelId = ChanelId;
                newBinRule.IsDeleted = false;
                model.BinMDRExceptionalList.Add(newBinRule);
                result = true;
            }
            TempData["BinData"] = model;
            return Json(new
            {
                result = result,
                ErrorMessage = (result ? string.Empty : ErrorMassege)
            });
        }


        /// <summary>
        /// Deletes a seasonal, amount, MCC or MID rule from the shared list, removes the rule type
        /// id from the channel's RuleOrder and clears the matching flag.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteExceptioanlRule(long id, int chanelId, int ruleTypeId)
        {
            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            // All exceptional rules of a channel share one list, so the rule type decides which
            // fields must be filled for a row to match.
            var currentBankMDRExp = data.FirstOrDefault(x => x.ChanelId == chanelId
                                                                     && x.Id == id
                                                                     && ((ruleTypeId == (int)MDRExpRules.Seasonal && x.DateFrom.HasValue && x.DateTo.HasValue)
                                                                    || (ruleTypeId == (int)MDRExpRules.Amounts && x.AmountFrom.HasValue && x.AmountTo.HasValue)
                                                                    || (ruleTypeId == (int)MDRExpRules.MCC && !string.IsNullOrWhiteSpace(x.MerchantCatCodeId))
                                                                    || (ruleTypeId == (int)MDRExpRules.MID && !string.IsNullOrWhiteSpace(x.MerchantId))));


            // An unsaved row (Id 0) is removed outright; otherwise the row is marked IsDeleted and
            // moved to the end so the save passes the deletion on.
            if (currentBankMDRExp != null && currentBankMDRExp.Id == 0)
            {
                data.Remove(currentBankMDRExp);
            }
            else
            {
                data.Remove(currentBankMDRExp);
                currentBankMDRExp.IsDeleted = true;
                data.Add(currentBankMDRExp);
            }

            var model = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = model.FirstOrDefault(x => x.ChanelId == chanelId);
            // The type id is removed from RuleOrder whether or not other rules of that type
            // remain; a pipe in front of it is removed with it when present.
            mDRTemplate.RuleOrder = mDRTemplate.RuleOrder.Contains("|" + Convert.ToString(ruleTypeId)) ? mDRTemplate.RuleOrder.Replace("|" + Convert.ToString(ruleTypeId), "") : mDRTemplate.RuleOrder.Contains(Convert.ToString(ruleTypeId)) ? mDRTemplate.RuleOrder.Replace(Convert.ToString(ruleTypeId), "") : mDRTemplate.RuleOrder;
            model.Remove(mDRTemplate);
            // Unlike the amount, BIN and installment deletes, the flag here is cleared without
            // checking for other live rules of the same type.
            switch (ruleTypeId)
            {
                case (int)MDRExpRules.Seasonal:
                    mDRTemplate.IsSeasonalRule = false;
                    break;
                case (int)MDRExpRules.Amounts:
                    mDRTemplate.IsAmountRule = false;
                    break;
                case (int)MDRExpRules.MCC:
                    mDRTemplate.IsMCCRule = false;
                    break;
                case (int)MDRExpRules.MID:
                    mDRTemplate.IsMIDRule = false;
                    break;
                case (int)MDRExpRules.Bin:
                    mDRTemplate.IsBinRule = false;
                    break;
            }
            model.Add(mDRTemplate);
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = data;
            TempData[ApplicationConstants.MDRTemplateTmp] = model;
            TempData.Keep();
            return JavaScript("");
        }
        /// <summary>
        /// Opens the Tahweel scheme dialog; this channel's live rows with a non-blank TahweelScheme
        /// go into the BinMDRExceptionalList of a snapshot stored under "TahweelData".
        /// </summary>
        public ActionResult TahweelRule(long mDRTemplateId, int chanelId, MDRExpRules ruleTypeId)
        {
            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData["BankMDRExceptionalTmp"];
            data = data.Where(x => x.ChanelId == chanelId && !string.IsNullOrWhiteSpace(x.TahweelScheme) && !x.IsDeleted.Value).ToList();
            var model = new BankMDRExceptionalModel();
            model.BankMDRExceptional = new BankMDRExceptionalVM();
            model.BankMDRExceptional.MDRTemplateId = mDRTemplateId;
            model.BankMDRExceptional.ChanelId = chanelId;

            TempData[ApplicationConstants.BankMDRExceptionalTmp] = TempData[ApplicationConstants.BankMDRExceptionalTmp];
            TempData[ApplicationConstants.MDRTemplateTmp] = TempData[ApplicationConstants.MDRTemplateTmp];
            TempData[ApplicationConstants.BankListTmp] = TempData[ApplicationConstants.BankListTmp];
            if (data != null && data.Any())
            {

                model.BinMDRExceptionalList = data;
            }
            else
            {
                model.BinMDRExceptionalList = new List<BankMDRExceptionalVM>();

            }
            TempData["TahweelData"] = model;
            TempData.Keep();
            return PartialView("_TahweelRule", model);
        }
        [HttpPost]
        public ActionResult TahweelRule(BankMDRExceptionalModel model)
        {

            model = (BankMDRExceptionalModel)TempData["TahweelData"];

            AddTahweelExceptionalRule(model);
            TempData.Keep();
            return JavaScript("refreshGrid();");
        }

        /// <summary>
        /// Rejects negative fees or limits first, then a scheme name already held by a non-deleted
        /// row of the "TahweelData" snapshot; names are compared exactly and case-sensitively.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ADDTahweelRule(int MDRTemplateId, decimal MDRFlat, string TahweelScheme
            , decimal MDRValue, decimal MinMDRLimits, decimal MaxMDRLimits, int ChanelId)
        {
            bool result = false;
            var ErrorMassege = "";
            if (MDRFlat < 0 || MDRValue < 0 || MinMDRLimits < 0 || MaxMDRLimits < 0)
            {
                ErrorMassege = "value can not be < 0";
               return Json(new
                {
                    result = result,
                    ErrorMessage = (result ? string.Empty : ErrorMassege)
                });
            }
            else
            {

                ErrorMassege = "Meeza Digital Scheme Exist";
                var model = new BankMDRExceptionalModel();
                model = (BankMDRExceptionalModel)TempData["TahweelData"];
                // A blank TahweelScheme matches no row, so it always passes this duplicate check.
                var binCount = model.BinMDRExceptionalList.Where(x => (!string.IsNullOrWhiteSpace(TahweelScheme) && TahweelScheme.Equals(x.TahweelScheme))).Count(x => x.IsDeleted == false);

                if (binCount == 0)
                {
                    var newBinRule = new BankMDRExceptionalVM();
                    newBinRule.MDRTemplateId = MDRTemplateId;
                    newBinRule.TahweelScheme = TahweelScheme;
                    newBinRule.MDRFlat = MDRFlat;
                    newBinRule.MDRValue = MDRValue;
                    newBinRule.MaxMDRLimits = MaxMDRLimits;
                    newBinRule.MinMDRLimits = MinMDRLimits;
                    newBinRule.CreateDate = DateTime.Now;
                    newBinRule.ChanelId = ChanelId;
                    newBinRule.IsDeleted = false;
                    model.BinMDRExceptionalList.Add(newBinRule);
                    result = true;
                }
                TempData["TahweelData"] = model;
                return Json(new
                {
                    result = result,
                    ErrorMessage = (result ? string.Empty : ErrorMassege)
                });
            } 
           
        }


        /// <summary>
        /// Removes a scheme rule; the IsBinRule flag and the literal 1 in RuleOrder are shared with
        /// BIN rules here, and both are updated from whether any live scheme row remains in any
        /// channel.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteTahweelRule(long id, int chanelId)
        {
            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            var currentBankMDRExp = data.FirstOrDefault(x => x.ChanelId == chanelId
                                                                     && x.Id == id
                                                                     && !string.IsNullOrWhiteSpace(x.TahweelScheme));

            if (currentBankMDRExp != null && currentBankMDRExp.Id == 0)
            {
                data.Remove(currentBankMDRExp);
            }
            else if (currentBankMDRExp != null)
            {
                data.Remove(currentBankMDRExp);
                currentBankMDRExp.IsDeleted = true;
                data.Add(currentBankMDRExp);
            }

            var model = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = model.FirstOrDefault(x => x.ChanelId == chanelId);
            model.Remove(mDRTemplate);
            mDRTemplate.IsBinRule = data.Where(x => !string.IsNullOrEmpty(x.TahweelScheme) && !x.IsDeleted.Value).Any();
            if (!data.Where(x => !string.IsNullOrEmpty(x.TahweelScheme) && !x.IsDeleted.Value).Any())
            {
                mDRTemplate.RuleOrder = mDRTemplate.RuleOrder.Contains("|" + Convert.ToString(1)) ? mDRTemplate.RuleOrder.Replace("|" + Convert.ToString(1), "") : mDRTemplate.RuleOrder.Contains(Convert.ToString(1)) ? mDRTemplate.RuleOrder.Replace(Convert.ToString(1), "") : mDRTemplate.RuleOrder;

            }
            model.Add(mDRTemplate);
            var binData = (BankMDRExceptionalModel)TempData["TahweelData"];
            // The snapshot entry is found by the scheme name of the row deleted above; when no row
            // was found in the shared list, nothing is removed.
            var tahweel = binData.BinMDRExceptionalList.FirstOrDefault(x => currentBankMDRExp != null && !string.IsNullOrWhiteSpace(currentBankMDRExp.TahweelScheme) && x.TahweelScheme.Equals(currentBankMDRExp.TahweelScheme));
            binData.BinMDRExceptionalList.Remove(tahweel);
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = data;
            TempData[ApplicationConstants.MDRTemplateTmp] = model;
            TempData["TahweelData"] = binData;
            TempData.Keep();
            return JavaScript("");
        }


        /// <summary>
        /// Deletes a BIN range the same way DeleteAmountRule deletes an amount range.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteBinRule(long id, int chanelId, int binFrom, int binTo)
        {
            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            var currentBankMDRExp = data.FirstOrDefault(x => x.ChanelId == chanelId
                                                                     && x.Id == id && x.BinFrom == binFrom
                                                                     && x.BinTo == binTo);

            if (currentBankMDRExp != null && currentBankMDRExp.Id == 0)
            {
                data.Remove(currentBankMDRExp);
            }
            else if (currentBankMDRExp != null)
            {
                data.Remove(currentBankMDRExp);
                currentBankMDRExp.IsDeleted = true;
                data.Add(currentBankMDRExp);
            }

            var model = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = model.FirstOrDefault(x => x.ChanelId == chanelId);
            model.Remove(mDRTemplate);

            // The flag follows this channel's live BIN rows, while the literal 1 leaves RuleOrder
            // only when no channel has a live BIN row left.
            mDRTemplate.IsBinRule = data.Where(x => x.ChanelId == chanelId && x.BinFrom > 0 && !x.IsDeleted.Value).Any();
            if (!data.Where(x => x.BinFrom > 0 && !x.IsDeleted.Value).Any())
            {
                mDRTemplate.RuleOrder = mDRTemplate.RuleOrder.Contains("|" + Convert.ToString(1)) ? mDRTemplate.RuleOrder.Replace("|" + Convert.ToString(1), "") : mDRTemplate.RuleOrder.Contains(Convert.ToString(1)) ? mDRTemplate.RuleOrder.Replace(Convert.ToString(1), "") : mDRTemplate.RuleOrder;

            }
            model.Add(mDRTemplate);
            var binData = (BankMDRExceptionalModel)TempData["BinData"];
            // The snapshot entry is matched by its bounds alone, whatever its channel.
            var bin = binData.BinMDRExceptionalList.FirstOrDefault(x => x.BinFrom == binFrom && x.BinTo == binTo);
            binData.BinMDRExceptionalList.Remove(bin);
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = data;
            TempData[ApplicationConstants.MDRTemplateTmp] = model;
            TempData["BinData"] = binData;
            TempData.Keep();
            return JavaScript("");
        }
        /// <summary>
        /// Deletes an installment rule in the same pattern as the other deletes, using
        /// IsInstallment and the literal 6 in RuleOrder.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteInstallmentRule(long id, int chanelId)
        {
            var data = new List<BankMDRExceptionalVM>();
            data = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            var currentBankMDRExp = data.FirstOrDefault(x => x.ChanelId == chanelId
                                                                     && x.Id == id && x.InstallmentMonths > 0);

            if (currentBankMDRExp != null && currentBankMDRExp.Id == 0)
            {
                data.Remove(currentBankMDRExp);
            }
            else if (currentBankMDRExp != null)
            {
                data.Remove(currentBankMDRExp);
                currentBankMDRExp.IsDeleted = true;
                data.Add(currentBankMDRExp);
            }

            var model = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = model.FirstOrDefault(x => x.ChanelId == chanelId);
            model.Remove(mDRTemplate);

            // IsInstallment stays on while this channel keeps a live installment row; the 6 is
            // removed only when no channel has one left.
            mDRTemplate.IsInstallment = data.Where(x => x.ChanelId == chanelId && x.InstallmentMonths > 0 && !x.IsDeleted.Value).Any();
            if (!data.Where(x => x.InstallmentMonths > 0 && !x.IsDeleted.Value).Any())
            {
                mDRTemplate.RuleOrder = mDRTemplate.RuleOrder.Contains("|" + Convert.ToString(6)) ? mDRTemplate.RuleOrder.Replace("|" + Convert.ToString(6), "") : mDRTemplate.RuleOrder.Contains(Convert.ToString(6)) ? mDRTemplate.RuleOrder.Replace(Convert.ToString(6), "") : mDRTemplate.RuleOrder;

            }
            model.Add(mDRTemplate);
            var binData = (BankMDRExceptionalModel)TempData["InstallmentData"];
            // The snapshot entry is matched by the deleted row's month count; when no row was
            // found, nothing is removed.
            var bin = binData.InstallmentMDRExceptionalList.FirstOrDefault(x => currentBankMDRExp != null && x.InstallmentMonths == currentBankMDRExp.InstallmentMonths);
            binData.InstallmentMDRExceptionalList.Remove(bin);
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = data;
            TempData[ApplicationConstants.MDRTemplateTmp] = model;
            TempData["InstallmentData"] = binData;
            TempData.Keep();
            return JavaScript("");
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// search MDR templates
        /// </summary>
        /// <param name="paramReq"></param>
        /// <returns></returns>
        private SearchBankMDRTemplateRes SearchBankMDRTemplate(SearchBankMDRTemplateReq paramReq)
        {
            // Each of these three wrappers sends one BankManagementHelper call through
            // SecureExecute and returns its response unchanged.
            SearchBankMDRTemplateRes response = SecureExecute(CommunicationHelper.BankManagementHelper.Instance.SearchBankMDRTemplate, paramReq);

            return response;
        }

        private SaveBankMDRTemplateRes SaveBankMDRTemplate(SaveBankMDRTemplateReq paramReq)
        {
            SaveBankMDRTemplateRes response = SecureExecute(CommunicationHelper.BankManagementHelper.Instance.SaveBankMDRTemplate, paramReq);

            return response;
        }

        private FetchBankMDRTemplateRes FetchBankMDRTemplate(FetchBankMDRTemplateReq paramReq)
        {
            FetchBankMDRTemplateRes response = SecureExecute(CommunicationHelper.BankManagementHelper.Instance.FetchBankMDRTemplate, paramReq);

            return response;
        }
        /// <summary>
        /// Builds the save request from the posted header fields and from the TempData editing
        /// state, which holds the rule rows and exceptional rules.
        /// </summary>
        public SaveBankMDRTemplateReq ComposeSaveRequest(BankMDRTemplateViewModel model)
        {
            // For an existing template the stored terminal type is fetched again; any difference
            // throws SOLRANEXSystemException, so this request cannot change the terminal type of
            // an existing template.
            if (model.BankMDRTemplate.Id > 0)
            {
                FetchBankMDRTemplateReq myReq = new FetchBankMDRTemplateReq() { BankMDRTemplateId = model.BankMDRTemplate.Id, BankId = CurrentUser.Profile.BankId.GetValueOrDefault() };
                FetchBankMDRTemplateRes currentTmp = FetchBankMDRTemplate(myReq);
                if (model.TerminalTypeId != currentTmp.BankMDRTemplate.TerminalTypeId)
                {
                    throw new SOLRANEXSystemException("Terminal type is changed.");
                }
            }

            // The as-casts give null when a key is gone from TempData, and the request then
            // carries an empty list for it.
            var MDRTemplates = TempData[ApplicationConstants.MDRTemplateTmp] as List<MDRTemplateVM>;
            var BankMDRExceptionals = TempData[ApplicationConstants.BankMDRExceptionalTmp] as List<BankMDRExceptionalVM>;

            var mDRTemplate = new List<MDRTemplate>();
            if (MDRTemplates != null)
            {
                foreach (var item in MDRTemplates)
                {
                    // orderId only orders the display and is not copied into the request.
                    mDRTemplate.Add(new MDRTemplate
                    {
                        BankMDRTemplateId = item.BankMDRTemplateId,
                        ChanelId = item.ChanelId,
                        Id = item.Id,
                        IsAmountRule = item.IsAmountRule,
                        IsBinRule = item.IsBinRule,
                        IsMCCRule = item.IsMCCRule,
                        IsMIDRule = item.IsMIDRule,
                        IsSeasonalRule = item.IsSeasonalRule,
                        RuleOrder = item.RuleOrder,
                        IsInstallment =item.IsInstallment
                    });
                }
            }

            var bankMDRExp = new List<BankMDRExceptionalVM>();
            if (BankMDRExceptionals != null)
            {
                foreach (var exp in BankMDRExceptionals)
                {
                    // Every exceptional row is copied, including rows marked IsDeleted, and
                    // CreateDate is reset to the current time on all of them.
                    bankMDRExp.Add(new BankMDRExceptionalVM
                    {
                        AmountFrom = exp.AmountFrom,
                        AmountTo = exp.AmountTo,
                        BinFrom = exp.BinFrom,
                        BinTo = exp.BinTo,
                        CreateDate = DateTime.Now,
                        DateFrom = exp.DateFrom,
                        DateTo = exp.DateTo,
                        Id = exp.Id,
                        IsDeleted = exp.IsDeleted,
                        MaxMDRLimits = exp.MaxMDRLimits,
                        MDRTemplateId = exp.MDRTemplateId,
                        MDRFlat = exp.MDRFlat,
                        MDRValue = exp.MDRValue,
                        MerchantCatCodeId = exp.MerchantCatCodeId,
                        MerchantId = exp.MerchantId,
                        MinMDRLimits = exp.MinMDRLimits,
                        ChanelId = exp.ChanelId,
                        TahweelScheme= exp.TahweelScheme,
                        InstallmentMonths =exp.InstallmentMonths
                    });
                }
            }
            // Header fields come from the form, but BankId always comes from the current user, and
            // CreateDate and UpdateDate are both set to now.
            return new SaveBankMDRTemplateReq()
            {
                MDRTemplate = mDRTemplate,
                BankMDRTemplate = new BankMDRTemplate()
                {
                    BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                    CreateDate = DateTime.Now,
                    Id = model.BankMDRTemplate.Id,
                    IsDeleted = model.BankMDRTemplate.IsDeleted,
                    TemplateName = model.BankMDRTemplate.TemplateName,
                    UpdateDate = DateTime.Now,
                    TerminalTypeId = model.TerminalTypeId
                },
                BankMDRExceptional = bankMDRExp
            };
        }

        /// <summary>
        /// Renders the channel grid from TempData filtered by terminal type: type 104 drops the Pos
        /// and tomato rows, any other type drops the Mpos and atfawry rows.
        /// </summary>
        public ActionResult GridMDRTemplatePartial(int terminalTypeId)
        {
            var model = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var bankMDRTemplate = new BankMDRTemplateViewModel();
            // OrderBy builds a new list, so RemoveAll below trims only this copy and the cached
            // rows keep every channel.
            bankMDRTemplate.MDRTemplate = model.OrderBy(x => x.orderId).ToList();
            if (terminalTypeId == 104)
            {
                bankMDRTemplate.MDRTemplate.RemoveAll(x => x.ChanelId == (int)MDRTypes.Pos || x.ChanelId == (int)MDRTypes.tomato);
            }
            else
            {
                bankMDRTemplate.MDRTemplate.RemoveAll(x => x.ChanelId == (int)MDRTypes.Mpos || x.ChanelId == (int)MDRTypes.atfawry);
            }
            bankMDRTemplate.BankMDRTemplate = new BankMDRTemplate();
            bankMDRTemplate.BankMDRTemplate.BankId = CurrentUser.Profile.BankId.GetValueOrDefault();

            TempData.Keep();
            return PartialView("_MDRTemplateGrid", bankMDRTemplate);
        }

        /// <summary>
        /// Merges one single-entry rule (seasonal, merchant or category) posted from a dialog into
        /// the shared list, replacing the channel's earlier rule of the same kind, then turns on
        /// the channel's flag and adds the rule type to RuleOrder.
        /// </summary>
        public void AddUpdateExceptionalRule(BankMDRExceptionalModel model)
        {
            var mDRExceptional = new BankMDRExceptionalVM();
            mDRExceptional.Id = model.BankMDRExceptional.Id;
            mDRExceptional.MDRTemplateId = model.BankMDRExceptional.MDRTemplateId;
            mDRExceptional.DateFrom = model.BankMDRExceptional.DateFrom;
            mDRExceptional.DateTo = model.BankMDRExceptional.DateTo;
            mDRExceptional.AmountFrom = model.BankMDRExceptional.AmountFrom;
            mDRExceptional.AmountTo = model.BankMDRExceptional.AmountTo;
            mDRExceptional.BinFrom = model.BankMDRExceptional.BinFrom;
            mDRExceptional.BinTo = model.BankMDRExceptional.BinTo;
            mDRExceptional.MerchantCatCodeId = model.BankMDRExceptional.MerchantCatCodeId;
            mDRExceptional.TahweelScheme = model.BankMDRExceptional.TahweelScheme;
            if (model.MerchantCategoryList != null)
            {
                // Selections posted by the multi-selects override the copied value and are joined
                // with pipes; for example codes "7" and "9" become "7|9".
                mDRExceptional.MerchantCatCodeId = string.Join("|", model.MerchantCategoryList);
            }
            if (model.MerchantList != null)
            {
                mDRExceptional.MerchantId = string.Join("|", model.MerchantList);
            }
            mDRExceptional.MDRFlat = model.BankMDRExceptional.MDRFlat;
            mDRExceptional.MDRValue = model.BankMDRExceptional.MDRValue;
            mDRExceptional.MaxMDRLimits = model.BankMDRExceptional.MaxMDRLimits;
            mDRExceptional.MinMDRLimits = model.BankMDRExceptional.MinMDRLimits;
            mDRExceptional.CreateDate = DateTime.Now;
            mDRExceptional.IsDeleted = false;
            mDRExceptional.ChanelId = model.BankMDRExceptional.ChanelId;

            var mdrEceptionalVM = new List<BankMDRExceptionalVM>();
            mdrEceptionalVM = (List<BankMDRExceptionalVM>)TempData[ApplicationConstants.BankMDRExceptionalTmp];
            mdrEceptionalVM = (mdrEceptionalVM == null) ? new List<BankMDRExceptionalVM>() : mdrEceptionalVM;
            // The rule kind is taken from which fields are filled, checked in this order: both
            // dates, both amounts, both BIN bounds above 0, MerchantId, MerchantCatCodeId,
            // otherwise 0. A row with both dates counts as seasonal whatever else is set.
            var ruleTypeId = (mDRExceptional.DateFrom.HasValue
                                      && mDRExceptional.DateTo.HasValue)
                                      ? (int)MDRExpRules.Seasonal
                                      : (mDRExceptional.AmountFrom.HasValue
                                      && mDRExceptional.AmountTo.HasValue)
                                      ? (int)MDRExpRules.Amounts : (mDRExceptional.BinFrom > 0
                                      && mDRExceptional.BinTo > 0)
                                      ? (int)MDRExpRules.Amounts : !string.IsNullOrWhiteSpace(mDRExceptional.MerchantId)
                                      ? (int)MDRExpRules.MID : !string.IsNullOrWhiteSpace(mDRExceptional.MerchantCatCodeId)
                                      ? (int)MDRExpRules.MCC : 0;

            // The channel's earlier rule of the same kind is looked up so the new one replaces it;
            // when none exists Remove leaves the list unchanged and the new rule is simply
            // appended.
            var currentBankMDRExp = mdrEceptionalVM.FirstOrDefault(x => x.ChanelId == mDRExceptional.ChanelId
                                                                     && ((ruleTypeId == (int)MDRExpRules.Seasonal && x.DateFrom.HasValue && x.DateTo.HasValue)
                                                                    || (ruleTypeId == (int)MDRExpRules.Amounts && x.AmountFrom.HasValue && x.AmountTo.HasValue)
                                                                    || (ruleTypeId == (int)MDRExpRules.Bin && x.BinFrom > 0)
                                                                    || (ruleTypeId == (int)MDRExpRules.MCC && !string.IsNullOrWhiteSpace(x.MerchantCatCodeId))
                                                                    || (ruleTypeId == (int)MDRExpRules.MID && !string.IsNullOrWhiteSpace(x.MerchantId))));
            mdrEceptionalVM.Remove(currentBankMDRExp);
            mdrEceptionalVM.Add(mDRExceptional);



            var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
            var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == mDRExceptional.ChanelId);
            mDRTemplates.Remove(mDRTemplate);


            // Flags are only switched on here; a flag already true stays true.
            mDRTemplate.IsSeasonalRule = mDRTemplate.IsSeasonalRule ? true : (ruleTypeId == (int)MDRExpRules.Seasonal
                                                                      ? true : false);
            mDRTemplate.IsAmountRule = mDRTemplate.IsAmountRule ? true : (ruleTypeId == (int)MDRExpRules.Amounts) ? true : false;
            mDRTemplate.IsMCCRule = mDRTemplate.IsMCCRule ? true : (ruleTypeId == (int)MDRExpRules.MCC) ? true : false;
            mDRTemplate.IsMIDRule = mDRTemplate.IsMIDRule ? true : (ruleTypeId == (int)MDRExpRules.MID) ? true : false;
            mDRTemplate.IsBinRule = mDRTemplate.IsBinRule ? true : (ruleTypeId == (int)MDRExpRules.Bin) ? true : false;
            // The rule type is added to RuleOrder once: an empty value becomes just the id, a
            // value lacking the id gets "|" and the id appended, and one that already contains it
            // is left alone. Example with id 2: "" becomes "2", "1" becomes "1|2", and "1|2"
            // stays.
            mDRTemplate.RuleOrder = string.IsNullOrEmpty(mDRTemplate.RuleOrder) ? Convert.ToString(ruleTypeId) : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                            && !mDRTemplate.RuleOrder.Contains(
                                                                                Convert.ToString(ruleTypeId)))
                                                                            ? mDRTemplate.RuleOrder + "|" + Convert.ToString(ruleTypeId)

                                                                            : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                           && mDRTemplate.RuleOrder.Contains(
                                                                               Convert.ToString(ruleTypeId)))
                                                                               ? mDRTemplate.RuleOrder
                                                                               : mDRTemplate.RuleOrder;

            mDRTemplates.Add(mDRTemplate);

            var exceptionalData = new BankMDRTemplateViewModel();
            exceptionalData.BankList = (List<SelectListItem>)TempData[ApplicationConstants.BankListTmp];
            exceptionalData.MDRTemplate = mDRTemplates;
            exceptionalData.BankMDRExceptional = mdrEceptionalVM;

            // Both shared keys are written back and kept so the next dialog or the final save sees
            // this merge.
            TempData[ApplicationConstants.BankMDRExceptionalTmp] = mdrEceptionalVM;
            TempData[ApplicationConstants.MDRTemplateTmp] = mDRTemplates;
            TempData.Keep();
        }

        /// <summary>
        /// Copies every row of the BIN snapshot into the shared list and, for each row, marks its
        /// channel as having a BIN rule and adds the Bin id to that channel's RuleOrder.
        /// </summary>
        public void AddBinExceptionalRule(BankMDRExceptionalModel model)
        {
            var mdrEceptionalVM = new List<BankMDRExceptionalVM>();
            mdrEceptionalVM = TempData[ApplicationConstants.BankMDRExceptionalTmp] as List<BankMDRExceptionalVM>;


            foreach (var item in model.BinMDRExceptionalList)
            {
                // When the shared list already holds a row with this BinFrom, the row is removed
                // and appended again; List.Remove matches by Equals, so it takes out an entry only
                // when one equals this row.
                var bankExceExist = mdrEceptionalVM.Where(x => x.BinFrom == item.BinFrom).Any();
                if (!bankExceExist)
                {
                    mdrEceptionalVM.Add(item);

                }
                else
                {
                    mdrEceptionalVM.Remove(item);
                    mdrEceptionalVM.Add(item);
                }

                // The template list is read from TempData on each pass and written back at its
                // end, so each row's channel update builds on the one before.
                var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
                var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == item.ChanelId);
                mDRTemplates.Remove(mDRTemplate);

                mDRTemplate.IsBinRule = true;
                // The Bin id is appended the same way as in AddUpdateExceptionalRule: set on an
                // empty RuleOrder, added after a pipe when missing, left alone when present.
                mDRTemplate.RuleOrder = string.IsNullOrEmpty(mDRTemplate.RuleOrder) ? Convert.ToString((int)MDRExpRules.Bin) : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                                && !mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Bin)))
                                                                                ? mDRTemplate.RuleOrder + "|" + Convert.ToString((int)MDRExpRules.Bin)

                                                                                : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                               && mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Bin)))
                                                                                   ? mDRTemplate.RuleOrder
                                                                                   : mDRTemplate.RuleOrder;

                mDRTemplates.Add(mDRTemplate);

                TempData[ApplicationConstants.MDRTemplateTmp] = mDRTemplates;

                TempData[ApplicationConstants.BankMDRExceptionalTmp] = mdrEceptionalVM;

            }
            TempData.Keep();
        }

        /// <summary>
        /// Merges the amount snapshot like AddBinExceptionalRule, matching existing rows on
        /// AmountFrom, setting IsAmountRule and adding the Amounts id to RuleOrder.
        /// </summary>
        public void AddAmountExceptionalRule(BankMDRExceptionalModel model)
        {
            var mdrEceptionalVM = new List<BankMDRExceptionalVM>();
            mdrEceptionalVM = TempData[ApplicationConstants.BankMDRExceptionalTmp] as List<BankMDRExceptionalVM>;


            foreach (var item in model.AmountMDRExceptionalList)
            {
                var bankExceExist = mdrEceptionalVM.Where(x => x.AmountFrom == item.AmountFrom).Any();
                if (!bankExceExist)
                {
                    mdrEceptionalVM.Add(item);

                }
                else
                {
                    mdrEceptionalVM.Remove(item);
                    mdrEceptionalVM.Add(item);
                }

                var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
                var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == item.ChanelId);
                mDRTemplates.Remove(mDRTemplate);

                mDRTemplate.IsAmountRule = true;
                mDRTemplate.RuleOrder = string.IsNullOrEmpty(mDRTemplate.RuleOrder) ? Convert.ToString((int)MDRExpRules.Amounts) : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                                && !mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Amounts)))
                                                                                ? mDRTemplate.RuleOrder + "|" + Convert.ToString((int)MDRExpRules.Amounts)

                                                                                : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                               && mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Amounts)))
                                                                                   ? mDRTemplate.RuleOrder
                                                                                   : mDRTemplate.RuleOrder;

                mDRTemplates.Add(mDRTemplate);

                TempData[ApplicationConstants.MDRTemplateTmp] = mDRTemplates;

                TempData[ApplicationConstants.BankMDRExceptionalTmp] = mdrEceptionalVM;

            }
            TempData.Keep();
        }
        /// <summary>
        /// Merges the installment snapshot the same way, matching on InstallmentMonths; the loop
        /// walks a ToList copy of the snapshot list.
        /// </summary>
        public void AddInstallmentExceptionalRule(BankMDRExceptionalModel model)
        {
            var mdrEceptionalVM = new List<BankMDRExceptionalVM>();
            mdrEceptionalVM = TempData[ApplicationConstants.BankMDRExceptionalTmp] as List<BankMDRExceptionalVM>;


            foreach (var item in model.InstallmentMDRExceptionalList.ToList())
            {
                var bankExceExist = mdrEceptionalVM.Where(x => x.InstallmentMonths.Equals(item.InstallmentMonths)).Any();
                if (!bankExceExist)
                {
                    mdrEceptionalVM.Add(item);

                }
                else
                {
                    mdrEceptionalVM.Remove(item);
                    mdrEceptionalVM.Add(item);
                }

                var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
                var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == item.ChanelId);
                mDRTemplates.Remove(mDRTemplate);

                // Every merged installment row turns on IsInstallment for its channel and adds the
                // Installment id to RuleOrder at most once.
                mDRTemplate.IsInstallment = true;
                mDRTemplate.RuleOrder = string.IsNullOrEmpty(mDRTemplate.RuleOrder) ? Convert.ToString((int)MDRExpRules.Installment) : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                                && !mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Installment)))
                                                                                ? mDRTemplate.RuleOrder + "|" + Convert.ToString((int)MDRExpRules.Installment)

                                                                                : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                               && mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Installment)))
                                                                                   ? mDRTemplate.RuleOrder
                                                                                   : mDRTemplate.RuleOrder;

                mDRTemplates.Add(mDRTemplate);

                TempData[ApplicationConstants.MDRTemplateTmp] = mDRTemplates;

                TempData[ApplicationConstants.BankMDRExceptionalTmp] = mdrEceptionalVM;

            }
            TempData.Keep();
        }
        /// <summary>
        /// Merges the Tahweel snapshot, held in BinMDRExceptionalList, matching existing rows on a
        /// non-blank scheme name; the channel is flagged through IsBinRule and given the Bin id in
        /// RuleOrder, the same slots BIN rules use.
        /// </summary>
        public void AddTahweelExceptionalRule(BankMDRExceptionalModel model)
        {
            var mdrEceptionalVM = new List<BankMDRExceptionalVM>();
            mdrEceptionalVM = TempData[ApplicationConstants.BankMDRExceptionalTmp] as List<BankMDRExceptionalVM>;


            foreach (var item in model.BinMDRExceptionalList)
            {
                var bankExceExist = mdrEceptionalVM.Where(x => !string.IsNullOrWhiteSpace(x.TahweelScheme) && !string.IsNullOrWhiteSpace(item.TahweelScheme) && x.TahweelScheme.Equals(item.TahweelScheme)).Any();
                if (!bankExceExist)
                {
                    mdrEceptionalVM.Add(item);

                }
                else
                {
                    mdrEceptionalVM.Remove(item);
                    mdrEceptionalVM.Add(item);
                }

                //change order
                var mDRTemplates = (List<MDRTemplateVM>)TempData[ApplicationConstants.MDRTemplateTmp];
                var mDRTemplate = mDRTemplates.FirstOrDefault(x => x.ChanelId == item.ChanelId);
                mDRTemplates.Remove(mDRTemplate);

                mDRTemplate.IsBinRule = true;
                mDRTemplate.RuleOrder = string.IsNullOrEmpty(mDRTemplate.RuleOrder) ? Convert.ToString((int)MDRExpRules.Bin) : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                                && !mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Bin)))
                                                                                ? mDRTemplate.RuleOrder + "|" + Convert.ToString((int)MDRExpRules.Bin)

                                                                                : (!string.IsNullOrEmpty(mDRTemplate.RuleOrder)
                                                                               && mDRTemplate.RuleOrder.Contains(Convert.ToString((int)MDRExpRules.Bin)))
                                                                                   ? mDRTemplate.RuleOrder
                                                                                   : mDRTemplate.RuleOrder;

                mDRTemplates.Add(mDRTemplate);

                TempData[ApplicationConstants.MDRTemplateTmp] = mDRTemplates;
                //end change order


                TempData[ApplicationConstants.BankMDRExceptionalTmp] = mdrEceptionalVM;

            }
            TempData.Keep();
        }
        #endregion
      
        #region Helper methods

        /// <summary>
        /// Returns a bank's merchants as select items; when the user has a bank of their own it
        /// replaces the bankId argument, so such users get their own bank's merchants.
        /// </summary>
        private List<SelectListItem> GetMerchantList(long bankId = 0, bool addFirstItem = false)
        {
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }

            List<SelectListItem> merchantList = new List<SelectListItem>();
            // A null lookup result yields an empty list; the optional "Select..." placeholder has
            // an empty value.
            List<Lookup> lookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.Merchant, bankId);

            if (lookup != null)
            {
                merchantList = lookup.ConvertSelectList();
            }

            if (addFirstItem)
            {
                merchantList.Insert(0, new SelectListItem { Text = "Select...", Value = string.Empty });
            }

            return merchantList;
        }

        /// <summary>
        /// Merchant categories are fetched without a bank filter; a null lookup result yields an
        /// empty list.
        /// </summary>
        private List<SelectListItem> GetMerchantCategoryList()
        {
            List<SelectListItem> merchantCategoryList = new List<SelectListItem>();
            List<Lookup> lookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.MerchantCategory);

            if (lookup != null)
            {
                merchantCategoryList = lookup.ConvertSelectList();
            }

            return merchantCategoryList;
        }

        /// <summary>
        /// Soft-deletes a template: the stored record is fetched for the user's bank, marked
        /// IsDeleted, saved with an empty rule list, and the browser is then redirected to Index.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteId, string searchValues)
        {
            if (deleteId > 0)
            {
                FetchBankMDRTemplateReq myReq = new FetchBankMDRTemplateReq() { BankMDRTemplateId = deleteId, BankId = CurrentUser.Profile.BankId.GetValueOrDefault() };
                FetchBankMDRTemplateRes current = FetchBankMDRTemplate(myReq);

                // A template not found for this bank is rejected as not authorized rather than
                // ignored.
                if (current.BankMDRTemplate == null)
                {
                    throw new SOLRANEXNotAuthorizedException("");
                }

                if (current != null && current.BankMDRTemplate != null)
                {
                    BankMDRTemplate newTemplate = current.BankMDRTemplate;
                    newTemplate.IsDeleted = true;
                    SaveBankMDRTemplateReq tmpReq = new SaveBankMDRTemplateReq() { BankMDRTemplate = newTemplate, MDRTemplate= new List<MDRTemplate>() };
                    SaveBankMDRTemplateRes response = SaveBankMDRTemplate(tmpReq);
                }

            }

            // An id of 0 or below skips the delete and only redirects.
            return RedirectToAction("Index");

        }
        #endregion
    }
}
