/*
 * Admin-only MVC controller that lists, shows, edits and saves host records, with every service
 * call made through SecureExecute. Index builds a paged search from the grid model, or from
 * TempData, and returns one of three things: a JSON export link, a grid partial for AJAX calls, or
 * the full page with dropdowns from FillModelData. EditRecord loads an existing host or reserves a
 * new host id and renders the Edit form, which posts to SaveHost. SaveHost merges any uploaded
 * certificate, rewrites bank host-order strings on the fetched bank configurations, and saves the
 * host with its BIN list. FillEditLookups refills the Edit dropdowns each time that view is
 * rendered, including after a failed save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AdvancedAuditing.Models;
using CommunicationHelper;
using CTMS.Helper;
using Common.Constants;
using Newtonsoft.Json;
using Portal.Areas.HostManagement.ViewModels;
using Portal.Base;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.HostMessages;
using Common.Message.LookupMessages;
using Common.Message.BankMessages;

namespace Portal.Areas.HostManagement.Controllers
{
    /// <summary>
    /// The role rule sits on the class, so every action here needs the Admin role.
    /// </summary>
    [Authorize(Roles = "Admin")]
    public class HostsController : BaseController
    {
        /// <summary>
        /// Searches are audited as read operations at level 2.
        /// </summary>
        [Audit(AuditingLevel = 2, OperationType = AuditingOperationTypes.Read)]
        public ActionResult Index(HostListViewModel model, int editId = -1)
        {
            // When another action has stored search values in TempData, they replace the bound
            // model completely, so filters and paging survive a redirect back to the list.
            if (TempData["SearchValues"] != null)
            {
                model = (HostListViewModel)TempData["SearchValues"];
            }

            SearchHostReq req = new SearchHostReq();
            req.DisplayLength = model.DispalyLength;
            // DisplayStart is a zero-based row offset: with DispalyLength 10 and grid_page 3 it is
            // 30 - 10 = 20, and page 1 gives 0.
            req.DisplayStart = (req.DisplayLength * model.grid_page) - req.DisplayLength;
            req.SortCol = model.grid_column;
            req.SortDir = model.grid_dir.ToString();

            if (model.IsForExport)
            {
                // An export ignores paging, so the service receives every matching row for the
                // file.
                req.DisplayStart = 0;
                req.DisplayLength = int.MaxValue;
            }

            // HostType 1 means gateway (true) and 2 means host (false); null, 0 or any other value
            // leaves IsGetway null, which applies no type filter.
            bool? IsGetway = null;
            if (model.HostType != null)
            {
                if (model.HostType == 1)
                    IsGetway = true;
                else if (model.HostType == 2)
                    IsGetway = false;
            }
            // A BankId of 0 or less, such as the "Select..." entry with value "0", leaves the bank
            // filter unset.
            if (model.BankId != null && model.BankId > 0)
                req.BankId = model.BankId;
            req.IsGetway = IsGetway;
            req.IsForExport = model.IsForExport;

            // If resp is null, Hosts and the counts keep whatever values the model already had.
            SearchHostRes resp = SecureExecute<SearchHostReq, SearchHostRes>(HostManagementHelper.Instance.SearchHosts, req);
            if (resp != null)
            {
                model.Hosts = resp.Hosts;

                model.ItemsCount = resp.TotalCount;
                model.CurrentPage = model.grid_page;
            }

            if (model.IsForExport)
            {
                // The export counts as a success only when Success is 0 and the service returned a
                // file URL, which GetExportFileUrl turns into the link sent to the client.
                if (resp != null && resp.Success == 0 && !string.IsNullOrWhiteSpace(resp.ExportFileUrl))
                    return Json(new { FileUrl = GetExportFileUrl(resp.ExportFileUrl), HasFile = true }, JsonRequestBehavior.AllowGet);
                else
                    return Json(new { HasFile = false }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // AJAX grid requests, such as paging or sorting, get only the records partial and
                // skip the lookup calls.
                if (Request.IsAjaxRequest())
                    return PartialView("_ViewAllRecords", model);
                else
                {
                    // Only the full page needs the dropdown lists.
                    FillModelData(model);
                    return View(model);
                }
            }
        }

        /// <summary>
        /// Builds the search-form dropdowns. Banks come from the LOV_Bank lookup, sorted by text,
        /// with "Select..." (value "0") at the top. Host types are fixed values that match the 1/2
        /// mapping in Index. Versions come from the SMS version enum.
        /// </summary>
        public void FillModelData(HostListViewModel model)
        {
            List<Common.DbPropertyLayer.Lookup> Lookup = new List<Common.DbPropertyLayer.Lookup>();
            FetchLookupReq Req = new FetchLookupReq { Entity = Framework.Definitions.LookupEntities.LOV_Bank };
            FetchLookupRes Resp = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, Req);

            if (Resp != null)
                Lookup = Resp.Lookup;

            // Despite its name, rolesList holds the bank entries.
            List<SelectListItem> rolesList = new SelectList(Lookup, "Value", "DisplayName").ToList();
            rolesList = rolesList.OrderBy(b => b.Text).ToList();
            rolesList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            model.BankList = rolesList;

            List<Common.DbPropertyLayer.Lookup> Lookup1 = new List<Common.DbPropertyLayer.Lookup>();
            // Lookup1 is empty, so this SelectList contributes no items and the list is built only
            // from the inserts below.
            List<SelectListItem> hostTypeList = new SelectList(Lookup1, "Value", "DisplayName").ToList();
            hostTypeList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            hostTypeList.Insert(1, new SelectListItem() { Text = "Getway", Value = "1" });
            hostTypeList.Insert(2, new SelectListItem() { Text = "Host", Value = "2" });
            model.HostTypeList = hostTypeList;

            List<Common.DbPropertyLayer.Lookup> Lookup2 = new List<Common.DbPropertyLayer.Lookup>();
            List<SelectListItem> versionList = new SelectList(Lookup2, "Value", "DisplayName").ToList();
            versionList = versionList.OrderBy(b => b.Text).ToList();
            versionList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            // Each insert goes to index 0 and pushes the earlier entries down, so the final order
            // is Version2, Version1, then "Select...".
            versionList.Insert(0, new SelectListItem() { Text = MOMOPayNotificationConstants.MOMOPaySMSVersion.Version1.ToString(), Value = ((int)MOMOPayNotificationConstants.MOMOPaySMSVersion.Version1).ToString() });
            versionList.Insert(0, new SelectListItem() { Text = MOMOPayNotificationConstants.MOMOPaySMSVersion.Version2.ToString(), Value = ((int)MOMOPayNotificationConstants.MOMOPaySMSVersion.Version2).ToString() });
            model.VersionList = versionList;
        }


        /// <summary>
        /// ValidateInput(false) lets markup through model binding, and the anti-forgery token is
        /// required. On the update path, host text fields are later passed through
        /// ConvertToSafeHtmlFragment.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        [ValidateAntiForgeryToken]
        public ActionResult SaveHost(HostViewModel hostObj, IEnumerable<HttpPostedFileBase> attachments)
        {
            // Timeouts left null by the form are stored as 0.
            if (hostObj != null)
            {
                //Check Timeout
                hostObj.Host.ConnectionTimeout = hostObj.Host.ConnectionTimeout ?? 0;
                hostObj.Host.WriteTimeout = hostObj.Host.WriteTimeout ?? 0;
                hostObj.Host.ReadTimeout = hostObj.Host.ReadTimeout ?? 0;
            }

            if (attachments != null)
            {
                if (attachments.Count() > 0)
                {
                    // The upload is checked by IsValidFile against the certificate extensions
                    // listed. A failure throws a system exception instead of returning to the
                    // form.
                    if (!IsValidFile(attachments.ToList(), 5, new List<string>
                        {
                            ".pfx",
                            ".crt",
                            ".csr",
                            ".cer",
                            ".p12",
                            ".pem"
                        },true))
                    {
                        throw new Common.Exceptions.SOLRANEXSystemException("Invalid File");
                    }
                    // Only the first attachment is used. Its full contents and file name are
                    // copied onto the host.
                    Stream fileStream = attachments.First().InputStream;
                    Byte[] CertFileBinary = new Byte[fileStream.Length];
                    // The buffer is sized to the stream length, and a single Read is asked to fill
                    // it.
                    fileStream.Read(CertFileBinary, 0, (int)fileStream.Length);
                    hostObj.Host.SslCertContent = CertFileBinary;
                    hostObj.Host.SslCertFile = attachments.First().FileName;
                }
            }
            // The existing host is looked up by HostRefId. If one is found, the update branch
            // runs; otherwise the else branch treats the post as a new host.
            FetchHostReq hostReq = new FetchHostReq { HostRefId = hostObj.Host.HostRefId };
            FetchHostRes hostResp = SecureExecute<FetchHostReq, FetchHostRes>(HostManagementHelper.Instance.GetHost, hostReq);
          
            if (hostObj != null && hostResp.Host != null)
            {
                Common.DbPropertyLayer.Host OldHost = hostResp.Host;

                // If no new certificate was uploaded, the stored certificate bytes and file name
                // are kept.
                if (hostObj.Host.SslCertContent == null)
                {
                    hostObj.Host.SslCertContent = OldHost.SslCertContent;
                    hostObj.Host.SslCertFile = OldHost.SslCertFile;
                }
             
                // When the bank changes, this host's HostId is appended to the new bank's host
                // order and removed from the old bank's host order. The changes are made on the
                // fetched BankConfiguration objects.
                if (hostObj.Host.BankId != OldHost.BankId)//Old Bank Binding Change
                {
                    // A null BankId is looked up as bank 0.
                    long bankId = 0;
                    if (hostObj.Host.BankId != null)
                        bankId = Convert.ToInt64(hostObj.Host.BankId);

                    FetchBankReq req = new FetchBankReq() { BankId = bankId };
                    FetchBankRes res = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, req);
                    Common.DbPropertyLayer.Bank bank = res.Bank;
                    if (bank != null)
                    {
                        string POSHostOrder = (res.BankConfiguration != null) ? res.BankConfiguration.POS_HostOrder : string.Empty;
                        if (POSHostOrder != null && res.BankConfiguration != null)
                        {
                            // Example: an order of "3|7" with HostId 9 becomes "3|7|9". An empty
                            // order becomes "|9", and the final Trim turns that into "9".
                            POSHostOrder = POSHostOrder.Trim('|');
                            POSHostOrder = POSHostOrder + "|" + hostObj.Host.HostId.ToString();
                            res.BankConfiguration.POS_HostOrder = POSHostOrder.Trim('|');
                            // The e-commerce order is set to the same string as the POS order.
                            res.BankConfiguration.Ecommerce_HostOrder = POSHostOrder.Trim('|');
                        }
                    }
                    //Removing from OldBank
                    long oldBankId = 0;
                    if (OldHost.BankId != null)
                        oldBankId = Convert.ToInt64(OldHost.BankId);

                    FetchBankReq Oldreq = new FetchBankReq() { BankId = oldBankId };
                    FetchBankRes Oldres = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, Oldreq);
                    Common.DbPropertyLayer.Bank oldBank = Oldres.Bank;
                    if (oldBank != null)
                    {
                        string oldBankPOSHostOrder = (Oldres.BankConfiguration != null) ? Oldres.BankConfiguration.POS_HostOrder : string.Empty;
                        if (!string.IsNullOrWhiteSpace(oldBankPOSHostOrder))
                        {
                            oldBankPOSHostOrder = oldBankPOSHostOrder.Trim('|');
                            // Example: removing 9 from "3|9|7" gives "3||7", the "||" collapses to
                            // "3|7", and the Trim removes any leading or trailing bar left when
                            // the id was at either end.
                            oldBankPOSHostOrder = oldBankPOSHostOrder.Replace(hostObj.Host.HostId.ToString(), string.Empty).Replace("||", "|");
                            Oldres.BankConfiguration.POS_HostOrder = oldBankPOSHostOrder.Trim('|');
                            Oldres.BankConfiguration.Ecommerce_HostOrder = oldBankPOSHostOrder.Trim('|');
                        }
                    }
                }

                // HostBINs defaults to an empty list. The posted BIN JSON is read only when the
                // configured environment is the test server, and malformed JSON falls back to an
                // empty list so the save still goes ahead.
                SaveHostReq Req = new SaveHostReq() { Host = hostObj.Host, HostBINs = new List<HostBINs>() };
                if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.TestServer.ToString().ToUpper())
                {
                    if (hostObj.BINsListData != null)
                    {
                        try
                        {
                            Req.HostBINs = JsonConvert.DeserializeObject<List<HostBINs>>(hostObj.BINsListData);
                        }
                        catch (Exception)
                        {
                            Req.HostBINs = new List<HostBINs>();
                        }
                    }
                }
                // Host text properties are converted to safe HTML fragments before saving.
                if (Req.Host != null) ConvertToSafeHtmlFragment(typeof(Common.DbPropertyLayer.Host), Req.Host);
                SaveHostRes Res = SecureExecute<SaveHostReq, SaveHostRes>(HostManagementHelper.Instance.DoSaveHost, Req);
                // A non-zero Success means the save failed: the dropdowns are refilled, the first
                // error goes to ViewBag, and the Edit view is shown again with the posted data.
                if (Res.Success != 0)
                {
                    FillEditLookups(hostObj);//Filling Lookups Data
                    ViewBag.Error = Res.Errors.FirstOrDefault();
                    return View("Edit", hostObj);
                }
            }
            else
            {
                // A new host is saved only if it carries a HostId, which EditRecord supplies from
                // the service.
                if (hostObj != null && hostObj.Host.HostId != null)
                {
                    //Adding to NewBank Host Order
                    long bankId = 0;
                    if (hostObj.Host.BankId != null)
                        bankId = Convert.ToInt64(hostObj.Host.BankId);

                    FetchBankReq req = new FetchBankReq() { BankId = bankId };
                    FetchBankRes res = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank, req);
                    Common.DbPropertyLayer.Bank bank = res.Bank;
                    if (bank != null && res.BankConfiguration != null)
                    {
                        // A null configuration or a blank POS order both start from an empty
                        // string, so the result is just the new HostId.
                        string POSHostOrder = (res.BankConfiguration != null) ? !string.IsNullOrWhiteSpace(res.BankConfiguration.POS_HostOrder) ? res.BankConfiguration.POS_HostOrder : string.Empty : string.Empty;
                        POSHostOrder = POSHostOrder.Trim('|');
                        POSHostOrder = POSHostOrder + "|" + hostObj.Host.HostId.ToString();
                        res.BankConfiguration.POS_HostOrder = POSHostOrder.Trim('|');
                        res.BankConfiguration.Ecommerce_HostOrder = POSHostOrder.Trim('|');
                    }

                    // The BIN list is handled the same way as on the update path.
                    SaveHostReq Req = new SaveHostReq() { Host = hostObj.Host, HostBINs = new List<HostBINs>() };
                    if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.TestServer.ToString().ToUpper())
                    {
                        if (hostObj.BINsListData != null)
                        {
                            try
                            {
                                Req.HostBINs = JsonConvert.DeserializeObject<List<HostBINs>>(hostObj.BINsListData);
                            }
                            catch (Exception)
                            {
                                Req.HostBINs = new List<HostBINs>();
                            }
                        }
                    }
                    SaveHostRes Res = SecureExecute<SaveHostReq, SaveHostRes>(HostManagementHelper.Instance.DoSaveHost, Req);
                    if (Res.Success != 0)
                    {
                        FillEditLookups(hostObj);//Filling Lookups Data
                        ViewBag.Error = Res.Errors.FirstOrDefault();
                        return View("Edit", hostObj);
                    }
                }
            }
            // Model state is cleared before redirecting to the list.
            ModelState.Clear();
            return RedirectToAction("Index");
        }

        /// <summary>
        /// With a negative editID, the details partial receives a model whose Host is null.
        /// </summary>
        public ActionResult DetailsRecord(int editID)
        {
            HostViewModel host = new HostViewModel();

            if (editID > -1)
            {
                FetchHostReq Req = new FetchHostReq { HostRefId = editID };
                FetchHostRes Resp = SecureExecute<FetchHostReq, FetchHostRes>(HostManagementHelper.Instance.GetHost, Req);
                host.Host = Resp.Host;
            }
            return PartialView("_Details", host);
        }

        public ActionResult EditRecord(int editID)
        {
            HostViewModel host = new HostViewModel();
            host.Host = new Common.DbPropertyLayer.Host();
            // Lookups are filled first, so the form has them whether the host is being added or
            // edited.
            FillEditLookups(host);

            if (editID > -1)// Edit
            {
                FetchHostReq Req = new FetchHostReq { HostRefId = editID };
                FetchHostRes Resp = SecureExecute<FetchHostReq, FetchHostRes>(HostManagementHelper.Instance.GetHost, Req);
                if (Resp != null)
                {
                    host.Host = Resp.Host;
                    List<HostBINs> hostBinList = Resp.HostBINsList;
                    if (hostBinList != null)
                    {
                        // The BIN list travels as JSON in the form and comes back to SaveHost as
                        // BINsListData. A missing list becomes "[]".
                        host.BINsListData = JsonConvert.SerializeObject(hostBinList);
                    }
                    else
                    {
                        host.BINsListData = JsonConvert.SerializeObject(new List<HostBINs>());
                    }
                }
            }
            else//Add
            {
                // A new host gets the next available HostId from the service, and all three
                // timeouts default to 60.
                GetNewHostIdReq Req = new GetNewHostIdReq();
                GetNewHostIdRes Resp = SecureExecute<GetNewHostIdReq, GetNewHostIdRes>(HostManagementHelper.Instance.GetAvailableHostId, Req);

                host.Host = new Common.DbPropertyLayer.Host(); 
                host.Host.HostId = Resp.HostId;
                host.Host.ConnectionTimeout = 60;
                host.Host.ReadTimeout = 60;
                host.Host.WriteTimeout = 60;
            }
            // Master hosts are given no BIN data in the form.
            if (host.Host.IsMaster)
            {
                host.BINsListData = string.Empty;
            }
            return View("Edit", host);
        }

        /// <summary>
        /// Fills the Edit view dropdowns: Acquirer lookups become ViewBag.CommunicationFormats,
        /// LOV_Bank lookups become model.Banks sorted by name, and SMS versions become
        /// model.Versions.
        /// </summary>
        private void FillEditLookups(HostViewModel model)
        {
            List<Common.DbPropertyLayer.Lookup> Lookup = new List<Common.DbPropertyLayer.Lookup>();
            FetchLookupReq Req = new FetchLookupReq { Entity = Framework.Definitions.LookupEntities.Acquirer };
            FetchLookupRes Resp = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, Req);

            if (Resp.Lookup != null)
            {
                // The communication-format list gets a "Select..." entry with a null value, and
                // only when the lookup returned data.
                Resp.Lookup.Insert(0, new Common.DbPropertyLayer.Lookup { DisplayName = "Select...", Value = null });
                Lookup = Resp.Lookup;
            }

            List<Common.DbPropertyLayer.Lookup> BankLookups = new List<Common.DbPropertyLayer.Lookup>();
            FetchLookupReq FetchBankReq = new FetchLookupReq { Entity = Framework.Definitions.LookupEntities.LOV_Bank };
            FetchLookupRes FetchBankResp = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, FetchBankReq);

            if (FetchBankResp.Lookup != null)
                BankLookups = FetchBankResp.Lookup.OrderBy(l => l.DisplayName).ToList();

            // The bank list always gets a "Select..." entry with value "", even when the lookup
            // returned nothing.
            BankLookups.Insert(0, new Common.DbPropertyLayer.Lookup { DisplayName = "Select...", Value = "" });
            model.Banks = new SelectList(BankLookups, "Value", "DisplayName").ToList();

            List<Common.DbPropertyLayer.Lookup> Lookup1 = new List<Common.DbPropertyLayer.Lookup>();
            List<SelectListItem> versionList = new SelectList(Lookup1, "Value", "DisplayName").ToList();
            versionList = versionList.OrderBy(b => b.Text).ToList();
            // Unlike FillModelData, fixed positions keep the order "Select...", Version1,
            // Version2.
            versionList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            versionList.Insert(1, new SelectListItem() { Text = MOMOPayNotificationConstants.MOMOPaySMSVersion.Version1.ToString(), Value = ((int)MOMOPayNotificationConstants.MOMOPaySMSVersion.Version1).ToString() });
            versionList.Insert(2, new SelectListItem() { Text = MOMOPayNotificationConstants.MOMOPaySMSVersion.Version2.ToString(), Value = ((int)MOMOPayNotificationConstants.MOMOPaySMSVersion.Version2).ToString() });
            model.Versions = versionList;
            ViewBag.CommunicationFormats = new SelectList(Lookup, "Value", "DisplayName");
        }

        /// <summary>
        /// Remote check on the HostId field. The id is invalid only if a host with that HostId
        /// exists and has a different HostRefId, so a host that keeps its own id while being edited
        /// still passes. A missing response or an unknown id counts as valid.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckHostID(int hostId, int hostRefId)
        {
            FetchHostReq Req = new FetchHostReq { HostId = hostId };
            FetchHostRes Resp = SecureExecute<FetchHostReq, FetchHostRes>(HostManagementHelper.Instance.GetHost, Req);
            if (Resp != null && Resp.Host != null && Resp.Host.HostRefId != hostRefId)
            {
                return Json(new { valid = false });
            }
            return Json(new { valid = true });
        }

    }
}
