/*
 * Lets administrators search, export, edit, soft-delete and assign terminal templates, and view
 * which terminals have taken a template's update. Every action sends a request object through
 * SecureExecute to TerminalManagementHelper or LookupManagementHelper and renders the response as
 * a view, a partial view or a CSV file. Actions that touch an existing template first fetch it and
 * pass its bank to CheckDataAuth before changing anything. The write actions redirect to Index.
 * They pass the grid's search state as route values or through TempData["SearchValues"], and a
 * failed save's error through TempData under this controller's type name.
 */
using AdvancedAuditing.Models;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.LookupMessages;
using Common.Message.TerminalMessages;
using CommunicationHelper;
using CTMS.Constants;
using Framework.Definitions;
using SOLRANEX.Utilities;
using Portal.Areas.AppVersionManagement.ViewModels;
using Portal.Areas.TerminalManagement.Models;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Portal.Areas.TerminalManagement.Controllers
{
    [AuthorizeRoles(UserTypes.Admin, UserTypes.BankAdmin, UserTypes.BankMerchantsAdministrator, UserTypes.Merchant, UserTypes.AggregatorMerchantAdmin, UserTypes.AggregatorAccountAdmin)]
    public class TerminalTemplatesController : BaseController
    {
        #region Actions Methods

        /// <summary>
        /// Serves three outputs from one search: a full page, a grid partial for AJAX paging, or a
        /// CSV file when IsForExport is set.
        /// </summary>
        [Audit(AuditingLevel = AuditingLevel.HighRisk)]
        [AuthorizeRoles(UserTypes.Admin, UserTypes.BankAdmin, UserTypes.BankMerchantsAdministrator)]
        public ActionResult Index(TerminalTemplatesViewModel model)
        {

            // A redirect from DeleteRecord leaves the previous search here. When present, it
            // replaces the bound model entirely, so the grid comes back on the same page and
            // filters.
            if (TempData["SearchValues"] != null)
            {
                model = (TerminalTemplatesViewModel)TempData["SearchValues"];
            }

            // UpdateTerminalTemplate stores a failed save's error under this key. Reading it here
            // shows the message after the redirect.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[this.GetType().ToString()])))
            {
                ViewBag.Error = TempData[this.GetType().ToString()];
            }

            // Turns the 1-based grid page into a row offset. For example, page 3 with 10 rows per
            // page gives 10 * 3 - 10 = 20, so rows 21 to 30 are requested.
            SearchTerminalTemplateReq req = new SearchTerminalTemplateReq
            {
                DisplayLength = model.DispalyLength,
                DisplayStart = model.DispalyLength * model.grid_page - model.DispalyLength,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString()
            };

            // Zero means no filter here. This matches the "Select..." item with value "0" that
            // FillModelData puts first in each dropdown.
            if (model.TerminalTypeId > 0)
            {
                req.TerminalTypeId = model.TerminalTypeId;
            }

            if (model.BankId.GetValueOrDefault() > 0)
            {
                req.BankId = model.BankId;
            }

            // Bank-level users are always limited to their own bank. This overrides any bank
            // chosen in the filter.
            if (CurrentUser.UserType == SystemUserType.BankAdmin || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                req.BankId = CurrentUser.Profile.BankId;
            }

            // Merchant and aggregator users are limited to their own merchant reference, and only
            // when their profile has one.
            if ((CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ) && 
                CurrentUser.Profile.MerchantRefId != null)
            {
                req.AggregatorId = CurrentUser.Profile.MerchantRefId;
            }

            // The export ignores paging. It asks for every matching row, starting at offset 0,
            // using int.MaxValue as the page length.
            if (model.IsForExport)
            {
                req.DisplayLength = int.MaxValue;
                req.DisplayStart = 0;
            }

            SearchTerminalTemplateRes data = SecureExecute(TerminalManagementHelper.Instance.SearchTerminalTemplate, req);
            model.TerminalTemplates = data.TerminalTemplates;
            model.ItemsCount = data.TotalCount;
            model.CurrentPage = model.grid_page;

            if (model.IsForExport)
            {
                // Builds the two CSV columns. Template names pass through UnicodeSpecialCharacters
                // before being written into the comma-separated line.
                var types = data.TerminalTemplates.Select(t => new
                {
                    Template_Name = t.TemplateName.UnicodeSpecialCharacters() ,
                    Assigned_Terminals = t.TerminalsCount
                });
                StringBuilder variableExport;
                variableExport = new StringBuilder();
                variableExport.AppendLine("Template_Name,Assigned_Terminals");
                if (types != null && types.Any())
                {
                    if (types.ToList().Count > 0)
                    {
                        int indexTypes = 0;

                        foreach (var item in types)
                        {
                            // Add a row to grid list.
                            indexTypes++;

                            variableExport.AppendLine($"{item.Template_Name.UnicodeSpecialCharacters()},{item.Assigned_Terminals}");
                        }
                    }
                }

                // The second argument makes the encoder throw on invalid characters. GetBytes does
                // not add a byte order mark by itself, so the preamble is decoded to a string and
                // prepended, which makes the file start with the UTF-8 BOM.
                UTF8Encoding encoding = new UTF8Encoding(true, true);
                string preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                return File(encoding.GetBytes(preamble + variableExport.AddUnicodeDisclaimer(true)), "text/csv; charset=UTF-8", " Terminal Template Report.csv");
            }

            // AJAX paging and sorting only need the grid rows. The dropdown lookups are loaded
            // only for a full page render.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecords", model);
            }
            else
            {
                this.FillModelData(model);
                return View(model);
            }
        }

        /// <summary>
        /// Fills the bank and terminal-type dropdowns for the Index search form. The first list
        /// comes from a SecureExecute lookup and the second from a direct lookup call.
        /// </summary>
        public void FillModelData(TerminalTemplatesViewModel model)
        {
            //Lookups               
            List<Lookup> banklookup = new List<Lookup>();
            var request = new FetchLookupReq { Entity = LookupEntities.Banks };
            var response = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, request);

            // When the lookup returns no response, the bank list stays empty and the dropdown
            // shows only the placeholder.
            if (response != null)
            {
                banklookup = response.Lookup;
            }

            //Load banks list
            List<SelectListItem> banksList = new SelectList(banklookup, "Value", "DisplayName").ToList();
            // Banks are sorted by display text before the placeholder is inserted, so "Select..."
            // stays first. Its value "0" is treated as "no bank filter" in Index.
            banksList = banksList.OrderBy(b => b.Text).ToList();
            banksList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            model.BankList = banksList;

            //Load template types 
            var templateTypeslookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalTypes, null, true, true, "Select...", "0", null, true);

            model.TemplateTypes = new List<SelectListItem>();
            model.TemplateTypes.AddRange(templateTypeslookup.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value }));
        }

        // GET: /TerminalTemplates/EditRecord/5
        public ActionResult EditRecord(int editID)
        {
            TerminalTemplateViewModel model = new TerminalTemplateViewModel();
            model.Template = new TerminalTemplate();

            // Any id of zero or more loads that template and checks the user may access its bank.
            // A negative id, such as -1, opens an empty template for creation.
            if (editID > -1)
            {
                var req = new FetchTerminalTemplateReq() { TemplateId = editID };
                var response = this.SecureExecute(TerminalManagementHelper.Instance.FetchTerminalTemplate, req);
                this.CheckDataAuth(response.Template.BankId);
                model.TerminalTypeName = response.TerminalTypeName;
                model.Template = response.Template;
            }

            //Load banks list
            var bankslookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.Banks, isforsearchexpression: true);
            var banksList = bankslookup.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
            model.BanksList = banksList;

            //Load template types 

            var templateTypeslookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalTypes, enabled: true, isforsearchexpression: true);

            model.TemplateTypes = new List<SelectListItem>();
            model.TemplateTypes.AddRange(templateTypeslookup.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value }));

            // Resolves the template's bank id to a display name by matching it against the bank
            // list's string values. If no bank matches, BankName stays unset.
            if (model.Template != null && model.Template.BankId != null)
            {
                var bankValueItem = banksList.FirstOrDefault(b => b.Value == model.Template.BankId.ToString());
                if (bankValueItem != null)
                {
                    model.BankName = bankValueItem.Text;
                }
            }

            return PartialView("_Update", model);
        }

        /// <summary>
        /// Saves a new or edited template, then redirects to Index with the deserialized search
        /// state as route values so the grid keeps its page and filters.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateTerminalTemplate(TerminalTemplateViewModel model, string searchValues)
        {
            var jsonSearchValuesSerializer = new JavaScriptSerializer();
            TerminalTemplatesViewModel oSearch = jsonSearchValuesSerializer.Deserialize<TerminalTemplatesViewModel>(searchValues);

            // For an existing template, access is checked against the bank stored in the database,
            // not only the bank in the posted form. This is done before any of the posted values
            // are used.
            if (model.Template.Id > 0)
            {
                var getReq = new FetchTerminalTemplateReq() { TemplateId = model.Template.Id };
                var getRes = this.SecureExecute(TerminalManagementHelper.Instance.FetchTerminalTemplate, getReq);
                this.CheckDataAuth(getRes.Template.BankId);
            }

            // Bank-level users cannot move a template to another bank: the posted bank is replaced
            // with their own. Other users must pass CheckDataAuth on the bank they submitted.
            if (CurrentUser.UserType == SystemUserType.BankAdmin || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                model.Template.BankId = CurrentUser.Profile.BankId;
            }
            else
            {
                this.CheckDataAuth(model.Template.BankId);
            }

            // The terminal type from the form's separate field is copied onto the template only
            // when one was chosen (greater than zero).
            if (model.Template != null && model.TerminalTypeId > 0)
            {
                model.Template.TerminalType_Id = model.TerminalTypeId;
            }

            SaveTerminalTemplateReq req = new SaveTerminalTemplateReq { Template = model.Template };

            // The template is passed through ConvertToSafeHtmlFragment, typed as TerminalTemplate,
            // before it is sent to be saved.
            if (req.Template != null)
                ConvertToSafeHtmlFragment(typeof(TerminalTemplate), req.Template);
            SaveTerminalTemplateRes res = this.SecureExecute(TerminalManagementHelper.Instance.SaveTerminalTemplate, req);

            // On failure, whatever ViewBag.Error holds at this point is moved into TempData. This
            // is needed because ViewBag does not survive the redirect, and Index reads it back.
            if (res.Success != SuccessEnum.Success)
                TempData[this.GetType().ToString()] = ViewBag.Error;

            // Clears posted values so they do not repopulate the next view.
            this.ModelState.Clear();
            return RedirectToAction("Index", oSearch);
        }

        /// <summary>
        /// Soft-deletes a template by fetching it, setting IsDeleted and saving it back through the
        /// same save call used for edits.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteID, string searchValues)
        {
            var jsonSearchValuesSerializer = new JavaScriptSerializer();
            TerminalTemplatesViewModel oSearch = jsonSearchValuesSerializer.Deserialize<TerminalTemplatesViewModel>(searchValues);

            // The search state goes into TempData instead of the route. Index picks it up from
            // there after the parameterless redirect below.
            TempData["SearchValues"] = oSearch;

            var request = new FetchTerminalTemplateReq() { TemplateId = deleteID };
            var response = this.SecureExecute(TerminalManagementHelper.Instance.FetchTerminalTemplate, request);

            // If no template is found for the id, the result is a 404 and nothing is saved.
            if (response != null && response.Template != null)
            {
                this.CheckDataAuth(response.Template.BankId);
                response.Template.IsDeleted = true;

                SaveTerminalTemplateReq data = new SaveTerminalTemplateReq();
                data.Template = response.Template;

                var saveResponse = this.SecureExecute(TerminalManagementHelper.Instance.SaveTerminalTemplate, data);
                return RedirectToAction("Index");
            }
            else
            {
                return new HttpNotFoundResult();
            }
        }

        // GET: /TerminalTemplates/EditAssignedTerminals/id
        public ActionResult EditAssignedTerminals(int editID)
        {
            EditAssignedTerminalsViewModel model = new EditAssignedTerminalsViewModel();

            var request = new FetchTerminalTemplateReq() { TemplateId = editID, IncludeAssignedTerminals = true };
            var response = this.SecureExecute(TerminalManagementHelper.Instance.FetchTerminalTemplate, request);

            if (response != null && response.Template != null)
            {
                this.CheckDataAuth(response.Template.BankId);
                model.Template = response.Template;
                // A missing list is replaced with an empty one so the projection below runs, and
                // the tree then opens with nothing checked.
                if (response.AssignedTerminals == null)
                {
                    response.AssignedTerminals = new List<TerminalAssignedTemplate>();
                }

                List<int> assigned = response.AssignedTerminals.Select(m => m.TerminalNodeId).ToList();
                // The tree receives the assigned terminal node ids and the template's bank, which
                // it uses to decide which nodes to show.
                model.TerminalsTree = new TerminalsTreeViewModel(assigned, response.Template.BankId);

                return PartialView("_UpdateTerminals", model);
            }
            else
            {
                return new HttpNotFoundResult();
            }
        }

        /// <summary>
        /// Replaces the template's terminal assignment with the checked tree nodes and schedules or
        /// triggers the update. It then writes fresh configuration files for every terminal the
        /// service reports as updated.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        // POST: /TerminalTemplates/AssignTerminalsToTemplate
        public ActionResult AssignTerminalsToTemplate(TerminalTemplate template, List<Telerik.Web.Mvc.UI.TreeViewItem> TreeView_checkedNodes,
            bool IsUpdateNow,
            DateTime? UpdateStartDate, DateTime? UpdateTimeFrom, DateTime? UpdateTimeTo
            )
        {
            // Access is checked twice: once on the posted bank, and again below on the bank stored
            // for the template.
            CheckDataAuth(template.BankId);

            // current bank can edit this profile .. check
            if (template != null && template.Id > 0)
            {
                var request = new FetchTerminalTemplateReq() { TemplateId = template.Id, IncludeAssignedTerminals = true };
                var response = this.SecureExecute(TerminalManagementHelper.Instance.FetchTerminalTemplate, request);

                if (response != null && response.Template != null)
                {
                    this.CheckDataAuth(response.Template.BankId);
                }
            }

            List<int> assignedTerminals = new List<int>();
            if (TreeView_checkedNodes != null && TreeView_checkedNodes.Count > 0)
            {
                foreach (var item in TreeView_checkedNodes)
                {
                    if (item != null && item.Checked)
                    {
                        // Only nodes whose value starts with "t-" are terminals; other checked
                        // nodes in the tree are skipped. For example, "t-42" becomes terminal id
                        // 42. A non-numeric suffix makes int.Parse throw a FormatException.
                        if (item.Value.StartsWith("t-"))
                        {
                            int ItemID = int.Parse(item.Value.Replace("t-", ""));
                            assignedTerminals.Add(ItemID);
                        }
                    }
                }
            }


            // Audit details (session, IP address, user id and name) travel with the request, next
            // to the template id and the new terminal list.
            AssignTerminalsToTemplateReq req = new AssignTerminalsToTemplateReq
            {
                TemplateId = template.Id,
                AssignedTerminals = assignedTerminals,
                SessionIdentifier = AuditSessionId,
                IPAddress = IpAddress,
                UserId = CurrentUser.Profile.UserId,
                UserName = CurrentUser.Profile.UserName
            };

            req.IsUpdateNow = IsUpdateNow;
            // The start date and time window are sent only for a scheduled update. For an
            // immediate update they are left unset, even if the form posted them.
            if (!req.IsUpdateNow)
            {
                req.UpdateStartDate = UpdateStartDate;
                req.TimeFrom = UpdateTimeFrom;
                req.TimeTo = UpdateTimeTo;
            }

            AssignTerminalsToTemplateRes res = this.SecureExecute(TerminalManagementHelper.Instance.AssignTerminalsToTemplate, req);
            if (res.UpdatedTerminals != null && res.UpdatedTerminals.Any())
            {
                foreach (TerminalNodesModel terminal in res.UpdatedTerminals)
                {
                    // Each updated terminal gets a file pair named by its serial number under the
                    // mapped configuration folder. For example, serial "ABC1" gives ABC1.xml and
                    // ABC1.gz.
                    string configPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + terminal.SerialNumber + ".xml");
                    string configGZPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + terminal.SerialNumber + ".gz");

                    // Terminals that come back with no configuration content are skipped, so their
                    // existing files are left in place.
                    if (!string.IsNullOrWhiteSpace(terminal.ConfigurationContent))
                    {
                        TerminalConfigurationHelper.SaveTerminalXMLFile(configPath, configGZPath, terminal.ConfigurationContent);
                    }
                }
            }

            ModelState.Clear();
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Lists the terminals assigned to a template, filtered by IsUpdated, and returns the
        /// updated and not-updated counts for display or CSV export.
        /// </summary>
        [AuthorizeRoles(UserTypes.Admin, UserTypes.BankAdmin, UserTypes.BankMerchantsAdministrator)]
        public ActionResult UpdateTerminalState(TemplateUpdateStateViewModel model)
        {
            FetchTerminalTemplateReq fetchTemplateReq = new FetchTerminalTemplateReq() { TemplateId = model.TemplateId };
            FetchTerminalTemplateRes fetchTemplateRes = this.SecureExecute(TerminalManagementHelper.Instance.FetchTerminalTemplate, fetchTemplateReq);

            // The template is fetched only to check bank access. A missing template returns a 404
            // before any search runs.
            if (fetchTemplateRes.Template != null)
            {
                this.CheckDataAuth(fetchTemplateRes.Template.BankId);
            }
            else
            {
                return new HttpNotFoundResult();
            }

            // Paging uses the same page-to-offset formula as Index. For example, page 2 with 25
            // rows per page gives an offset of 25.
            SearchUpdateTerminalStateReq req = new SearchUpdateTerminalStateReq
            {
                IsUpdated = model.IsUpdated,
                TerminalTemplateId = model.TemplateId,
                DisplayLength = model.DispalyLength,
                DisplayStart = model.DispalyLength * model.grid_page - model.DispalyLength,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString()
            };

            SearchUpdateTerminalStateRes data = this.SecureExecute(TerminalManagementHelper.Instance.SearchUpdateTerminalState, req);

            model.TerminalList = data.Terminals;
            model.ItemsCount = data.TotalCount;
            model.CurrentPage = model.grid_page;
            model.NotUpdatedCount = data.NotUpdatedCount;
            model.UpdatedCount = data.UpdatedCount;

            if (model.IsForExport)
            {
                var terminalList = data.Terminals;
                StringBuilder variableExport = new StringBuilder();
                variableExport.AppendLine("Node#,Term_ID,Term_Serial,Last_Update");
                if (terminalList.Any())
                {
                    if (terminalList.ToList().Count > 0)
                    {
                        int indexTypes = 0;

                        foreach (var item in terminalList)
                        {
                            // Add a row to grid list.
                            indexTypes++;
                            variableExport.AppendLine($"{item.NodeId},{item.TerminalId},{item.SerialNumber},{item.LastUpdate}");
                        }
                    }
                }

                // Same byte order mark handling as the template export in Index.
                UTF8Encoding encoding = new UTF8Encoding(true, true);
                string preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                return File(encoding.GetBytes(preamble + variableExport.AddUnicodeDisclaimer(true)), "text/csv; charset=UTF-8", " Terminal Status.csv");
            }
            else
            {
                return View(model);
            }
        }

        #endregion
    }
}
