/*
 * Serves the pages for viewing and saving the configuration profile of a terminal or of a terminal
 * template, for uploading and editing the files attached to that profile, and for the change
 * history of a profile with CSV export; it also generates random digit PINs. Each action first
 * resolves the target by node id for a terminal or by template id for a template, then checks
 * ownership through CheckDataAuth, CheckAggregatorAuth or CheckTerminalAuth before calling
 * TerminalManagementHelper through SecureExecute. Any save whose response holds configuration
 * content and a serial number writes that content to an XML file and a compressed file under the
 * terminal configuration path. Error text passes across redirects in TempData, keyed by the
 * controller's type name, and Index and TemplateConfig copy it into ViewBag.Error.
 */
#region Using
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.TerminalMessages;
using CommunicationHelper;
using CTMS.Constants;
using Framework.Definitions;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Portal.Areas.TerminalManagement.Models;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using PWMS.QRParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using AdvancedAuditing.Models;
using System.Web;
using System.Web.Helpers;
using Newtonsoft.Json;
using System.Data.SqlTypes;
using System.Security.Cryptography;


#endregion

namespace Portal.Areas.TerminalManagement.Controllers
{
    /// <summary>
    /// These roles apply to every action; ConfigurationChanges narrows them further by leaving out
    /// Merchant.
    /// </summary>
    [AuthorizeRoles(SystemRole.Admin, SystemRole.BankAdmin, SystemRole.BankMerchantsAdministrator, SystemRole.Merchant, SystemRole.AggregatorMerchantAdmin, SystemRole.AggregatorAccountAdmin)]
    public class TerminalConfigController : BaseController
    {
        #region Actions

        [Audit(AuditingLevel = 2)]
        public ActionResult Index( int nodeId = -1)
        {
            // The key is the controller's full type name, the same key the upload and update
            // actions write before they redirect here, so their message shows once on this page.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[this.GetType().ToString()])))
            {
                ViewBag.Error = TempData[this.GetType().ToString()];
            }
            if (nodeId!=- 1)
            {
                var req = new FetchTerminalReq() { IncludeAllowedMerchants = true, NodeId = nodeId };
                var res = this.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal, req);
                var t = res.Terminal;
                var bankId = res.BankId;


                // Bank, merchant and aggregator users are checked against their merchant reference
                // as well as the bank, and must also pass the aggregator check; all other user
                // types are checked by bank only.
                if (CurrentUser.UserType == SystemUserType.BankUser || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.AggregatorUser)
                {
                    CheckDataAuth(bankId, CurrentUser.Profile.MerchantRefId);
                    CheckAggregatorAuth();
                }
                else
                {
                    CheckDataAuth(bankId);
                }
                // The terminal must have a profile id, because .Value throws
                // InvalidOperationException when it is null.
                int configID = t.ConfigurationProfile_Id.Value;
                // Passing true asks the helper for the terminal form of the profile rather than
                // the template form.
                var model = BuildTerminalConfigurationModel(configID, true, bankId);
                var configurationModel = new TerminalConfigurationViewModel();
                if (t != null && model != null)
                {
                    model.TerminalId = t.NodeId;
                    configurationModel.TerminalId = t.TerminalId;
                    configurationModel.NodeId = t.NodeId;//For Breadcrumb Link
                    // Replaces the default schedule from BuildTerminalConfigurationModel, which is
                    // always "update now", with the schedule stored on the terminal.
                    model.TerminalScheduledUpdate = new TerminalScheduleUpdate();
                    if (t.IsUpdateNow != null)
                    {
                        model.TerminalScheduledUpdate.IsUpdateNow = Convert.ToBoolean(t.IsUpdateNow);
                    }
                    else
                    {
                        // A terminal with no stored flag is shown as updating immediately.
                        model.TerminalScheduledUpdate.IsUpdateNow = true;
                    }

                    if (t.UpdateStartDate != null)
                    {
                        model.TerminalScheduledUpdate.UpdateStartDate = Convert.ToDateTime(t.UpdateStartDate);
                    }
                    if (t.UpdateTimeFrom != null)
                    {
                        // The window bounds are stored as times of day, so they are added to
                        // today's midnight to get a DateTime the view can bind; a stored 02:30
                        // becomes 02:30 today.
                        var temp = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
                        model.TerminalScheduledUpdate.TimeFrom = (temp + (TimeSpan)t.UpdateTimeFrom);
                    }
                    if (t.UpdateTimeTo != null)
                    {
                        var temp = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
                        model.TerminalScheduledUpdate.TimeTo = (temp + (TimeSpan)t.UpdateTimeTo);
                    }

                }
                configurationModel.TerminalConfigurationProfile = model;
                return View(configurationModel);
            }
            else
            {
                return new HttpNotFoundResult();
            }
        }

        #endregion

        #region Config Template

        /// <summary>
        /// Builds the configuration page of a template; the default TemplateId of -1, or any id the
        /// helper cannot find, ends in 404.
        /// </summary>
        public ActionResult TemplateConfig(int TemplateId = -1)
        {
            if (!string.IsNullOrWhiteSpace(Convert.ToString(TempData[this.GetType().ToString()])))
            {
                ViewBag.Error = TempData[this.GetType().ToString()];
            }

            var model = new TemplateConfigurationViewModel();
            var req = new FetchTerminalTemplateReq() { TemplateId = TemplateId };
            var res = this.SecureExecute<FetchTerminalTemplateReq, FetchTerminalTemplateRes>(TerminalManagementHelper.Instance.FetchTerminalTemplate, req);
            if (res.Template != null)
            {
                var template = res.Template;
                var bankId = template.BankId;
                if (CurrentUser.UserType == SystemUserType.BankUser || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.AggregatorUser)
                {
                    CheckDataAuth(bankId, CurrentUser.Profile.MerchantRefId);
                    CheckAggregatorAuth();
                }
                else
                {
                    CheckDataAuth(bankId);
                }
                // Passing false asks the helper for the template form of the profile.
                var confingModel = BuildTerminalConfigurationModel(template.ConfigurationProfile_Id, false, bankId);
                model.TemplateConfigurationProfile = confingModel;
                model.Template = res.Template;
                // SaveTerminalConfig reads TemplateId from the posted model in the template branch
                // to find the template it must check.
                model.TemplateConfigurationProfile.TemplateId = template.Id;

                return View(model);
            }
            else
            {
                return new HttpNotFoundResult();

            }
        }
        #endregion

        /// <summary>
        /// Asks the helper to build the tabbed parameter list for a profile, scoped by bank id and
        /// by the terminal or template flag, and wraps it in a view model. The schedule here is
        /// always "update now"; Index overwrites it with the terminal's stored values.
        /// </summary>
        private TerminalConfigurationProfileViewModel BuildTerminalConfigurationModel(int configID, bool isTerminal, long? bankId)
        {
            var req = new BuildConfigurationProfileReq() { BankId = bankId, ConfigProfileId = configID, IsTerminal = isTerminal };
            var res = this.SecureExecute<BuildConfigurationProfileReq, BuildConfigurationProfileRes>(TerminalManagementHelper.Instance.BuildConfigurationProfile, req);
      
            var returnModel = new TerminalConfigurationProfileViewModel();

            returnModel.TabParameterList = res.TabParameterList;
            returnModel.ConfigurationProfileId = configID;

            returnModel.TerminalScheduledUpdate = new TerminalScheduleUpdate();
            returnModel.TerminalScheduledUpdate.IsUpdateNow = true;


            return returnModel;
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveTerminalConfig(string postedForm, TerminalConfigurationProfileViewModel model)
        {
            // The JSON must hold the profile id and terminal id keys; a missing key throws
            // KeyNotFoundException, and a value that is not an integer makes int.Parse throw.
            Dictionary<string, object> parseRectBox = JsonConvert.DeserializeObject<Dictionary<string, object>>(postedForm);

            int ConfigurationProfileId = int.Parse(parseRectBox[TerminalConstants.ConfigurationProfileId].ToString());
            int TerminalId = int.Parse(parseRectBox[TerminalConstants.TerminalId].ToString());
            bool isTerminal = false;

            // A positive terminal id selects the terminal branch; zero or less means the form
            // belongs to a template named by model.TemplateId.
            if (TerminalId > 0)
            {
                isTerminal = true;
                var resAgent = new FetchTerminalReq() { IncludeAllowedMerchants = true, NodeId = TerminalId };
                var terminalRes = this.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal, resAgent);
                // The posted profile id must be the terminal's own, so a request for a terminal
                // the user may see cannot write into another profile.
                if (terminalRes.Terminal == null || terminalRes.Terminal.ConfigurationProfile_Id != ConfigurationProfileId)
                {
                    throw new DataAuthException();
                }
                if (CurrentUser.UserType == SystemUserType.BankUser || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.AggregatorUser)
                {
                    CheckDataAuth(terminalRes.BankId, CurrentUser.Profile.MerchantRefId);
                    CheckAggregatorAuth();
                }
                else
                {
                    // Users outside the three user types go through CheckTerminalAuth, which adds
                    // a merchant membership check to the bank check.
                    CheckTerminalAuth(terminalRes);
                }
            }
            else
            {
                // check template ownership correcct.
                var reTemp = new FetchTerminalTemplateReq() { TemplateId = model.TemplateId };
                var tempRes = this.SecureExecute<FetchTerminalTemplateReq, FetchTerminalTemplateRes>(TerminalManagementHelper.Instance.FetchTerminalTemplate, reTemp);
                if (CurrentUser.UserType == SystemUserType.BankUser || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.AggregatorUser)
                {
                    CheckDataAuth(tempRes.Template.BankId, CurrentUser.Profile.MerchantRefId);
                    CheckAggregatorAuth();
                }
                else
                {
                    CheckDataAuth(tempRes.Template.BankId);
                }
                // Same rule for templates: the posted profile id must equal the template's profile
                // id.
                if (tempRes.Template.ConfigurationProfile_Id != ConfigurationProfileId)
                {
                    throw new DataAuthException();
                }
            }

            // The whole JSON form goes to the helper unchanged, with the session, IP and user
            // details for auditing.
            var req = new SaveConfigurationProfileReq()
            {
                FormData = postedForm,
                SessionIdentifier = AuditSessionId,
                IPAddress = IpAddress,
                UserId = CurrentUser.Profile.UserId,
                UserName = CurrentUser.Profile.UserName
            };

            // Schedule fields are sent only for terminals. The start date and time window are
            // copied only when the update is deferred; with "update now" they stay unset.
            if (isTerminal && model.TerminalScheduledUpdate != null)
            {
                req.IsUpdateNow = model.TerminalScheduledUpdate.IsUpdateNow;
                if (req.IsUpdateNow == false)
                {
                    req.UpdateStartDate = new DateTime?(model.TerminalScheduledUpdate.UpdateStartDate) ;
                    req.TimeFrom = model.TerminalScheduledUpdate.TimeFrom;
                    req.TimeTo = model.TerminalScheduledUpdate.TimeTo;
                }
            }

            var res = this.SecureExecute<SaveConfigurationProfileReq, SaveConfigurationProfileRes>(TerminalManagementHelper.Instance.SaveConfigurationProfile, req);

            if (isTerminal)
            {
                // For a serial S the content is written as S.xml and S.gz under the configuration
                // path; nothing is written when either value is blank.
                if (!string.IsNullOrWhiteSpace(res.ConfigurationContent) && !string.IsNullOrWhiteSpace(res.SerialNumber))
                {
                    string xmlPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + res.SerialNumber + ".xml");
                    string compressedPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + res.SerialNumber + ".gz");
                    var filePath = TerminalConfigurationHelper.SaveTerminalXMLFile(xmlPath, compressedPath, res.ConfigurationContent);
                }
            }

            // Clears ModelState before redirecting to the terminal or template list.
            ModelState.Clear();
            if (!isTerminal)
                return RedirectToAction("Index", "TerminalTemplates");
            else
                return RedirectToAction("Index", "Terminals");
        }

        #region Upload Config File to Remote Server

        /// <summary>
        /// Prepares the upload form with the ids that lead back to the terminal or template page.
        /// Hex input is the default, and the file categories come from the terminal file category
        /// lookup.
        /// </summary>
        public ActionResult uploadFileToConfigration(int configId, int NodeId, int TemplateId)
        {
            var model = new UploadFileToConfigrationViewModel();
            model.ConfigId = configId;
            model.NodeId = NodeId;
            model.TemplateId = TemplateId;
            model.IsHex = true;

            var FileCategoryList = CommunicationHelper.LookupManagementHelper.Instance.GetLookup(Framework.Definitions.LookupEntities.TerminalFileCategory);
            model.FileCategories = new List<SelectListItem>();
            model.FileCategories.AddRange(FileCategoryList.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value }));

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveTerminalFilesToConfigration(List<HttpPostedFileBase> attachments, UploadFileToConfigrationViewModel model)
        {
            bool isTerminal = false;
            if (model.NodeId > 0)
            {
                isTerminal = true;
                // check node ownership correcct.
                var resAgent = new FetchTerminalReq() { IncludeAllowedMerchants = true, NodeId = model.NodeId };
                var terminalRes = this.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal, resAgent);
                if (CurrentUser.UserType == SystemUserType.BankUser || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.AggregatorUser)
                {
                    CheckDataAuth(terminalRes.BankId, CurrentUser.Profile.MerchantRefId);
                    CheckAggregatorAuth();
                }
                else
                {
                    CheckTerminalAuth(terminalRes);
                }
            }
            else
            {
                // check template ownership correcct.
                var reTemp = new FetchTerminalTemplateReq() { TemplateId = model.TemplateId };
                var tempRes = this.SecureExecute<FetchTerminalTemplateReq, FetchTerminalTemplateRes>(TerminalManagementHelper.Instance.FetchTerminalTemplate, reTemp);
                if (CurrentUser.UserType == SystemUserType.BankUser || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.AggregatorUser)
                {
                    CheckDataAuth(tempRes.Template.BankId, CurrentUser.Profile.MerchantRefId);
                    CheckAggregatorAuth();
                }
                else
                {
                    CheckDataAuth(tempRes.Template.BankId);
                }
            }

           
            byte[] fileData = null;
                var fileList = new List<TerminalFile>();
                TerminalFile terminalFile = null;

                // A null or empty list stores the bulk upload error message and redirects back to
                // the page the form came from.
                if (attachments != null && attachments.Count > 0)
                {
                    // Files failing IsValidFile with the allowed extensions .dat, .da0, .ch0 and
                    // .hex and the other arguments throw, which ends the request without a
                    // redirect.
                    if (!IsValidFile(attachments, 5, new List<string>() { ".dat", ".da0", ".ch0", ".hex" }, true))
                    {
                    throw new SOLRANEXSystemException("Invalid File");
                    }

                foreach (var file in attachments)
                    {
                        terminalFile = new TerminalFile();
                        terminalFile.FileName = file.FileName;
                        // The buffer is sized to the full stream length and filled by one Read
                        // call.
                        fileData = new byte[file.InputStream.Length];
                        file.InputStream.Read(fileData, 0, (int)file.InputStream.Length);
                        // In hex mode the bytes are read as ASCII text and turned back into binary
                        // by HexConverter.StringToByteArray.
                        if (model.IsHex)
                        {
                            var tempStr = System.Text.Encoding.ASCII.GetString(fileData);
                            try
                            {
                                fileData = HexConverter.StringToByteArray(tempStr);
                            }
                            catch (Exception)
                            {
                                // One file that fails conversion cancels the whole upload: the
                                // files collected so far are dropped, because the save request has
                                // not been sent yet.
                                TempData[this.GetType().ToString()] = PortalConstants.HexFileError;
                                if (isTerminal)
                                {
                                    return RedirectToAction("Index", new { nodeId = model.NodeId });
                                }
                                return RedirectToAction("TemplateConfig", new { TemplateId = model.TemplateId });
                            }
                        }
                        terminalFile.FileContent = fileData;
                        terminalFile.UploadDate = DateTime.Now.CorrectNow();
                        terminalFile.TerminalFileCategoryId = model.TerminalFileCategoryId;
                        fileList.Add(terminalFile);
                    }
                }
                else
                {
                    TempData[this.GetType().ToString()] = PortalConstants.ErrorInBulkUpload;
                    if (isTerminal)
                    {
                        return RedirectToAction("Index", new { nodeId = model.NodeId });
                    }
                    return RedirectToAction("TemplateConfig", new { TemplateId = model.TemplateId });
                }
                // A single request carries every file, along with the profile, node and template
                // ids and the audit details.
                var req = new SaveTerminalFileReq()
                {
                    Files = fileList,
                    ConfigurationProfileId = model.ConfigId,
                    NodeId = model.NodeId,
                    TemplateId = model.TemplateId,
                    SessionIdentifier = AuditSessionId,
                    IPAddress = IpAddress,
                    UserId = CurrentUser.Profile.UserId,
                    UserName = CurrentUser.Profile.UserName
                };
                var res = this.SecureExecute<SaveTerminalFileReq, SaveTerminalFileRes>(TerminalManagementHelper.Instance.SaveTerminalFile, req);

                // On failure the user goes back to the terminal or template page, and that page
                // shows whatever was put in TempData.
                if (res.Success == SuccessEnum.Failed)
                {
                    TempData[this.GetType().ToString()] = this.ViewBag.Error;
                    if (isTerminal)
                    {
                        return RedirectToAction("Index", new { nodeId = model.NodeId });
                    }
                    return RedirectToAction("TemplateConfig", new { TemplateId = model.TemplateId });
                }
                else
                {
                    // On success, configuration content returned for a terminal is written out as
                    // XML and compressed files, as in SaveTerminalConfig.
                    if (!string.IsNullOrWhiteSpace(res.ConfigurationContent) && !string.IsNullOrWhiteSpace(res.SerialNumber))
                    {
                        string xmlPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + res.SerialNumber + ".xml");
                        string compressedPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + res.SerialNumber + ".gz");
                        var filePath = TerminalConfigurationHelper.SaveTerminalXMLFile(xmlPath, compressedPath, res.ConfigurationContent);
                    }

                    ModelState.Clear();
                    if (isTerminal)
                    {
                        return RedirectToAction("Index", new { nodeId = model.NodeId });
                    }
                    else
                    {
                        return RedirectToAction("TemplateConfig", new { TemplateId = model.TemplateId });
                    }
                    
                }
        }

        #endregion

        #region Edit File

        /// <summary>
        /// Returns the _EditFile partial for one file. A terminal is checked with CheckTerminalAuth
        /// whatever the user type, and a template by its bank only. The file itself is fetched by
        /// file, profile, node and template id together.
        /// </summary>
        public ActionResult EditFile(int fileId, int nodeId, int configId, int TemplateId)
        {
            var model = new UpdateTerminalFileViewModel();
            model.NodeId = nodeId;
            model.TemplateId = TemplateId;
            model.ConfigId = configId;
            if (model.NodeId > 0)
            {
                // check node ownership correcct.
                var resAgent = new FetchTerminalReq() { IncludeAllowedMerchants = true, NodeId = model.NodeId };
                var terminalRes = this.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal, resAgent);
                CheckTerminalAuth(terminalRes);

            }
            else
            {
                // check template ownership correcct.
                var reTemp = new FetchTerminalTemplateReq() { TemplateId = model.TemplateId };
                var tempRes = this.SecureExecute<FetchTerminalTemplateReq, FetchTerminalTemplateRes>(TerminalManagementHelper.Instance.FetchTerminalTemplate, reTemp);
                CheckDataAuth(tempRes.Template.BankId);
            }
            var req = new FetchTerminalFileReq()
            {
                FileId = fileId,
                ConfigId = configId,
                NodeId = nodeId,
                TemplateId = TemplateId
            };
            var res = this.SecureExecute<FetchTerminalFileReq, FetchTerminalFileRes>(TerminalManagementHelper.Instance.FetchTerminalFile, req);
            model.File = res.File;

            var FileCategoryList = CommunicationHelper.LookupManagementHelper.Instance.GetLookup(Framework.Definitions.LookupEntities.TerminalFileCategory);
            model.FileCategories = new List<SelectListItem>();
            model.FileCategories.AddRange(FileCategoryList.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value }));

            // The dropdown values are the integer values of InputType, which UpdateFileContent
            // compares with StringType to choose how to decode the edited content.
            var InputTypesList = new List<SelectListItem>();
            InputTypesList.Add(new SelectListItem() { Text = PortalConstants.Text, Value = ((int)InputType.Text).ToString() });
            InputTypesList.Add(new SelectListItem() { Text = PortalConstants.HEX, Value = ((int)InputType.HEX).ToString() });
            model.InputStringTypes = InputTypesList;
            return PartialView("_EditFile", model);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateFileContent(UpdateTerminalFileViewModel model)
        {
            bool isTerminal = false;
            if (model.NodeId > 0)
            {
                isTerminal = true;
                // check node ownership correcct.
                var resAgent = new FetchTerminalReq() { IncludeAllowedMerchants = true, NodeId = model.NodeId };
                var terminalRes = this.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal, resAgent);
                CheckTerminalAuth(terminalRes);

            }
            else
            {
                // check template ownership correcct.
                var reTemp = new FetchTerminalTemplateReq() { TemplateId = model.TemplateId };
                var tempRes = this.SecureExecute<FetchTerminalTemplateReq, FetchTerminalTemplateRes>(TerminalManagementHelper.Instance.FetchTerminalTemplate, reTemp);
                CheckDataAuth(tempRes.Template.BankId);
            }
            if (model.StringType == ((int)InputType.Text))
            {
                // In Text mode the string is stored as ASCII bytes, and ASCII encoding replaces
                // any non-ASCII character with '?'.
                model.File.FileContent = System.Text.Encoding.ASCII.GetBytes(model.FileContent);
            }
            else
            {

                // Every StringType other than Text is treated as hex, and a malformed hex string
                // throws from this call.
                model.File.FileContent = HexConverter.StringToByteArray(model.FileContent);
            }
            var req = new SaveTerminalFileReq()
            {
                ConfigurationProfileId = model.ConfigId,
                NodeId = model.NodeId,
                TemplateId = model.TemplateId,
                SessionIdentifier = AuditSessionId,
                IPAddress = IpAddress,
                UserId = CurrentUser.Profile.UserId,
                UserName = CurrentUser.Profile.UserName
            };
            // A list holding only the edited file, so the save path is the same as for an upload.
            req.Files = new List<TerminalFile>();
            req.Files.Add(model.File);
            var res = this.SecureExecute<SaveTerminalFileReq, SaveTerminalFileRes>(TerminalManagementHelper.Instance.SaveTerminalFile, req);

            if (res.Success == SuccessEnum.Failed)
            {
                TempData[this.GetType().ToString()] = this.ViewBag.Error;
                if (isTerminal)
                {
                    return RedirectToAction("Index", new { nodeId = model.NodeId });
                }
                return RedirectToAction("TemplateConfig", new { TemplateId = model.TemplateId });
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(res.ConfigurationContent) && !string.IsNullOrWhiteSpace(res.SerialNumber))
                {
                    string xmlPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + res.SerialNumber + ".xml");
                    string compressedPath = Server.MapPath(PortalConstants.TerminalConfigurationPath + res.SerialNumber + ".gz");
                    var filePath = TerminalConfigurationHelper.SaveTerminalXMLFile(xmlPath, compressedPath, res.ConfigurationContent);
                }

                if (isTerminal)
                {
                    return RedirectToAction("Index", new { nodeId = model.NodeId });
                }
                else
                {
                    return RedirectToAction("TemplateConfig", new { TemplateId = model.TemplateId });
                }
                
            }


        }

        #endregion

        #region Auditing

        /// <summary>
        /// Shows or exports the change history of a profile. Merchant is left out of the roles
        /// here, and each branch ties the requested profile id to a terminal or template the user
        /// may see.
        /// </summary>
        [AuthorizeRoles(SystemRole.Admin, SystemRole.BankAdmin, SystemRole.BankMerchantsAdministrator,  SystemRole.AggregatorMerchantAdmin, SystemRole.AggregatorAccountAdmin)]
        public ActionResult ConfigurationChanges(ConfigurationChangesViewModel model)
        {
            if (model.TerminalId > 0)
            {
                var terminalReq = new FetchTerminalReq() { NodeId = model.TerminalId, IncludeAllowedMerchants = true };
                var terminalRes = this.SecureExecute<FetchTerminalReq, FetchTerminalRes>(TerminalManagementHelper.Instance.FetchTerminal, terminalReq);

                var terminal = terminalRes.Terminal;
                // The profile id must belong to the requested terminal, otherwise the request is
                // refused.
                if (terminal.ConfigurationProfile_Id != model.ConfigId)
                {
                    throw new DataAuthException();
                }
                if (terminal != null)
                {
                    CheckDataAuth(terminalRes.BankId, nodeId: terminal.NodeId);
                }
                ViewBag.itemName = PortalConstants.TerminalNo + terminal.TerminalId.ToString();
            }
            else if (model.TemplateId > 0)
            {
                var templateReq = new FetchTerminalTemplateReq() { TemplateId = model.TemplateId };
                var templateRes = this.SecureExecute<FetchTerminalTemplateReq, FetchTerminalTemplateRes>(TerminalManagementHelper.Instance.FetchTerminalTemplate, templateReq);
                if (templateRes.Template == null || templateRes.Template.ConfigurationProfile_Id != model.ConfigId)
                {
                    throw new DataAuthException();
                }
                if (templateRes.Template != null)
                {
                    CheckDataAuth(templateRes.Template.BankId);
                    ViewBag.itemName = PortalConstants.TerminalTemplate + templateRes.Template.TemplateName.ToString();

                }
            }
            else if (!CurrentUser.IsSystemAdmin)
            {
                throw new DataAuthException();
            }

            var req = new SearchConfigHistoryReq();
            req.DisplayLength = model.DispalyLength;
            // grid_page counts from 1, so the offset is one page less than page times length: page
            // 3 with length 10 starts at row 20, and page 1 starts at 0.
            req.DisplayStart = (req.DisplayLength * model.grid_page) - req.DisplayLength;
            req.SortCol = model.grid_column;
            req.SortDir = model.grid_dir.ToString();

            req.ConfigurationProfileId = model.ConfigId;

            // An export drops paging and asks for every row from the start.
            if (model.IsForExport)
            {
                req.DisplayLength = int.MaxValue;
                req.DisplayStart = 0;
            }

            var res = this.SecureExecute<SearchConfigHistoryReq, SearchConfigHistoryRes>(TerminalManagementHelper.Instance.SearchConfigHistory, req);

            model.ChangeActions = res.ChangeActions;
            model.ItemsCount = res.TotalCount;
            model.CurrentPage = model.grid_page;

            if (model.IsForExport)
            {
                // Projects each change action into the seven columns named in the header line
                // below, in the same order.
                var results = from c in model.ChangeActions
                              select new { c.AuditId, Parameter = c.Label, User_Name = c.UserName, Action_Date = c.ActionDate, Action_Name = c.ActionName, Old_Value = c.OldValue, New_Value = c.NewValue };
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("AuditId" + "," + "Parameter" + "," + "User_Name" + "," + "Action_Date" + "," + "Action_Name" + "," + "Old_Value" + "," + "New_Value");
                // Writes one comma-separated line for each change action, with the values in
                // header order.
                if (results.Any()) {  if (results.ToList().Count > 0) { int cou = 0; foreach (var row in results) {cou++;                    sb.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6}", row.AuditId, row.Parameter, row.User_Name, row.Action_Date, row.Action_Name, row.Old_Value, row.New_Value)); }}}

                // GetBytes does not emit a byte order mark, so the UTF-8 preamble is turned into a
                // string and placed in front of the text; this way the file starts with the mark
                // that lets spreadsheet tools detect UTF-8.
                UTF8Encoding encoding = new UTF8Encoding(true, true);
                string preamble = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
                return File(encoding.GetBytes(preamble + sb.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", string.Format(" {0}.csv", "ConfigurationChanges"));
            }

            return View(model);
        }

        #endregion

        [HttpGet]
        public string GeneratePin()
        {
            return RandomString(4);
        }
        /// <summary>
        /// Builds a string of length digits, each chosen on its own by NextIndex; length 4 gives a
        /// value such as "0371", and leading zeros are kept.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[NextIndex(s.Length)]).ToArray());
        }
        /// <summary>
        /// Returns a uniform index in 0..max-1 by rejection sampling. The limit is the largest
        /// multiple of max that fits in a uint: for max 10, uint.MaxValue is 4294967295, the
        /// remainder is 5, and the limit is 4294967290. Draws at or above the limit are repeated,
        /// so each remainder from 0 to 9 is equally likely. max must be positive, because zero
        /// makes the modulo throw.
        /// </summary>
        private static int NextIndex(int max)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)max);
        }
        /// <summary>
        /// One cryptographic generator created once and shared by every call to NextIndex.
        /// </summary>
        static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        #region Member

        /// <summary>A merchant's user (not an aggregator or parent) may only reach a terminal of his merchant.</summary>
        private void CheckTerminalAuth(FetchTerminalRes terminalRes)
        {
            // The bank check comes first. After it, users with no positive merchant reference,
            // aggregators and parents pass, while a merchant user also needs their merchant in the
            // terminal's merchant list; a null list is refused.
            CheckDataAuth(terminalRes.BankId);
            var merchantRefId = CurrentUser.Profile.MerchantRefId;
            if (merchantRefId > 0 && !CurrentUser.IsAggregator && !CurrentUser.IsParent
                && (terminalRes.TerminalMerchants == null || !terminalRes.TerminalMerchants.Any(m => m.MerchantRefId == merchantRefId)))
                throw new DataAuthException();
        }

        private void CheckAggregatorAuth()
        {
            // Refuses any user who has a positive merchant reference but is not an aggregator;
            // users without a merchant reference and aggregators pass.
            if (CurrentUser.Profile.MerchantRefId != null && CurrentUser.Profile.MerchantRefId > 0 && !CurrentUser.IsAggregator)
                throw new DataAuthException("Unauthorized");
        }

        #endregion
    }
}
