/*
 * Handles bulk merchant onboarding. The upload action takes one CSV and validates it. It saves the
 * file under the site's BulkMerchantFiles folder, scans it and parses it into a DataTable, then
 * rejects injection, structural, empty-row, duplicate-name and over-size problems. Valid rows are
 * serialized to JSON and sent with the bank id to a validation service; on success the user is
 * redirected to the search action. That search action builds status and bank dropdowns, turns grid
 * paging into a start offset, queries the bulk upload masters and returns a JSON export, a grid
 * partial or the full view. Users whose profile has a bank are pinned to it; others pick one from
 * a lookup list.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using CommunicationHelper;
using CTMS.Constants;
using CTMS.Helper;
using Framework.Definitions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AntiVirus;
using System.Runtime.Serialization.Json;
using Portal.Base;
using Common.Message;
using Common.DbPropertyLayer;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.ViewModels;
using Portal.Utility;
using System.Data.SqlClient;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
    
        #region Bulk Merchant


        /// <summary>
        /// Needs the bank merchants administrator role and an anti-forgery token. model carries the
        /// bank choice for users without a profile bank, and attachments is the uploaded CSV.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(Roles: CtmsConstants.ASPNetRoles_BankMerchantsAdministrator)]

        public ActionResult BulkMerchantUpload(BulkMerchantUploadViewModel model, HttpPostedFileBase attachments)
        {
            // Stays 0 unless the validation branch runs; 0 means no bank was chosen and is
            // rejected below.
            long bankId = 0;
            if (attachments != null)
            {
                var attachmentsForVal = new List<HttpPostedFileBase>();
                attachmentsForVal.Add(attachments);
                // A failure here throws instead of redisplaying the form, so a rejected file ends
                // the request with an exception.
                if (!base.IsValidFile(attachmentsForVal, 5, new List<string> { ".csv" }, true))
                {
                    throw new SOLRANEXSystemException($"Invalid File");
                }
            }

            // The bank list is rebuilt on every post for users without a profile bank, so any form
            // view returned below can still show the dropdown.
            if (!this.CurrentUser.Profile.BankId.HasValue)
            {
                var lookupRequest = new FetchLookupReq() { Entity = Framework.Definitions.LookupEntities.Banks };
                var lookUpResponse = (FetchLookupRes)this.SecureExecute(LookupManagementHelper.Instance.GetLookup, lookupRequest);
                model.BankList = new SelectList(lookUpResponse.Lookup, "Value", "DisplayName").ToList();

                model.BankList.Insert(0, new SelectListItem { Text = "Select...", Value = "0", Selected = true });
                // Sorting runs after the placeholder insert, so "Select..." takes its alphabetical
                // place among the bank names rather than staying first.
                model.BankList = model.BankList.OrderBy(b => b.Text).ToList();
            }

            //Validation
            if (ModelState.IsValid && attachments != null)
            {
                // A profile bank always wins. For example, a profile BankId of 7 gives 7 whatever
                // was posted, while a user without one who left "Select..." chosen gets 0 and is
                // stopped below.
                bankId = this.CurrentUser.Profile.BankId.HasValue ?
                                                this.CurrentUser.Profile.BankId.Value : model.BankId;
                if (bankId <= 0)
                {
                    ViewBag.Error = PortalConstants.ErrorInBankSelect;
                    // This early exit returns the full view, while the checks further down return
                    // partials.
                    return View("_FileUpload", model);
                }

                var extension = System.IO.Path.GetExtension(attachments.FileName);
                // Plain == on the extension is case-sensitive, so "data.CSV" yields ".CSV" and
                // falls to the not-CSV branch.
                if (extension == ".csv")
                {
                    // The disk name is a new GUID plus the extension, so uploads get distinct
                    // names; the client's name is kept only in the request's FileName.
                    var fileName = $"{Guid.NewGuid().ToString()}{System.IO.Path.GetExtension(attachments.FileName)}";
                    // Despite its name this is a physical path, built the same way as
                    // pathWithFile. It is what the CSV parser reads and what the request stores.
                    var virtualPath = $"{Server.MapPath("~/BulkMerchantFiles/")}{fileName}";
                    String path;
                    string pathWithFile = string.Empty;
                    byte[] bytes = null;

                    bytes = new byte[attachments.InputStream.Length];

                    path = System.IO.Path.Combine(Server.MapPath("~/BulkMerchantFiles"));
                    pathWithFile = System.IO.Path.Combine(path, fileName);
                    attachments.InputStream.Read(bytes, 0, Convert.ToInt32(attachments.InputStream.Length));
                    // The folder must exist before SaveAs writes into it.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    attachments.SaveAs(pathWithFile);

                    try
                    {
                        var scanner = new Scanner();
                        // The scan is given the folder rather than the single file. If it throws,
                        // the just-saved file is deleted and the request fails with the same
                        // exception type as the file check above.
                        var result = scanner.ScanAndClean(path);
                    }
                    catch (Exception)
                    {
                        System.IO.File.Delete(pathWithFile);
                        throw new SOLRANEXSystemException($"Invalid File");
                    }

                    List<string> headerCols = new List<string>();
                    bool IsEmptyRow;
                    bool isTruncated;
                    bool haveCSVInjection;

                    // The parser returns the header names and three flags. The checks below run in
                    // a fixed order: injection, structure, empty row, then no rows. The first one
                    // that fails sets ViewBag.Error and returns the partial.
                    var merchantsDataTable = CSVHandler.DataTableFromCSV(virtualPath, out headerCols,
                        out IsEmptyRow, out isTruncated, out haveCSVInjection);

                    if (haveCSVInjection)
                    {
                        ViewBag.Error = "File conatains CSV injection script.";
                        return PartialView("_FileUpload", model);
                    }
                    // A file with no header line shows up as zero header columns and is reported
                    // as a structure error.
                    if (isTruncated || headerCols.Count == 0 ||
                        !CSVHandler.ValidateBulkMerchantCols(headerCols))
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_FileUpload", model);
                    }
                    if (IsEmptyRow)
                    {
                        ViewBag.Error = "Empty row is not valid.";
                        return PartialView("_FileUpload", model);
                    }

                    // A header with no data lines reaches this check and is rejected.
                    if (merchantsDataTable == null || merchantsDataTable.Rows.Count < 1)
                    {
                        ViewBag.Error = "No data in file to save.";
                        return PartialView("_FileUpload", model);
                    }

                    //Check Dublicate Merchant Name
                    var dublicateMerchantNames = merchantsDataTable.AsEnumerable()
                                                .GroupBy(r => r["MerchantName"])
                                                .Where(gr => gr.Count() > 1);

                    var dublicateTahweelMobile = merchantsDataTable.AsEnumerable()
                                                .GroupBy(r => r["TahweelMobile"])
                                                .Where(gr => gr.Count() > 1);

                    // Rows are grouped by the MerchantName cell, using the default equality of the
                    // cell values, so string names must match exactly and case-sensitively. Two
                    // rows both named "Cafe A" stop the upload here. The grouping is lazy and only
                    // runs when Any() is called.
                    if (dublicateMerchantNames.Any())
                    {
                        ViewBag.Error = "Dublicate Merchant Name in file.";
                        return PartialView("_FileUpload", model);
                    }

                    // The duplicate check runs first, so a 2500-row file that also has a repeated
                    // name reports the duplicate rather than the size limit.
                    if (merchantsDataTable.Rows.Count > 2000)
                    {
                        ViewBag.Error = "Maximum 2000 Merchant Per File";
                        return PartialView("_FileUpload", model);
                    }

                    //Converting datatable to json 
                    string merchantJson = string.Empty;
                    try
                    {
                        // Each row becomes a dictionary from column name to cell value, so the
                        // JSON keeps the CSV headers as keys.
                        var allColumns = merchantsDataTable.Columns.Cast<System.Data.DataColumn>();
                        var rows = merchantsDataTable.AsEnumerable()
                            .Select(r => allColumns
                                .Select(c => new KeyValuePair<string, object>(c.ColumnName, r[c.Ordinal])).ToDictionary(z => z.Key, z => z.Value)).ToList();

                        // By default DataContractJsonSerializer writes each dictionary as an array
                        // of Key/Value objects, not as a plain JSON object. Whatever consumes
                        // Merchants sees that shape.
                        DataContractJsonSerializer ser = new DataContractJsonSerializer(rows.GetType());
                        MemoryStream stream = new MemoryStream();
                        ser.WriteObject(stream, rows);
                        // StreamToString turns the written stream into the JSON text. Any
                        // exception while building or serializing the rows is reported as a
                        // structure error.
                        merchantJson = StreamToString(stream);
                    }
                    catch (Exception)
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_FileUpload", model);
                    }

                    // The service receives the user, the client's file name, the stored path, the
                    // row JSON, the resolved bank and the row count.
                    var request = new ValidateBulkMerchantReq()
                    {
                        CurrentUserId = this.CurrentUser.Profile.UserId,
                        FileName = attachments.FileName,
                        FilePath = virtualPath,
                        Merchants = merchantJson,
                        BankId = bankId,
                        MerchantCount = merchantsDataTable.Rows.Count
                    };
                    var response = (ValidateBulkMerchantRes)this.SecureExecute(MerchantManagementHelper.Instance.ValidateBulkMerchant, request);
                    // On success the user is sent to the search grid. On failure the partial is
                    // returned without an error message being set here.
                    if (response.Success == SuccessEnum.Successful)
                    {
                        return RedirectToAction("BulkMerchantMasterSearch");
                    }
                    else return PartialView("_FileUpload", model);



                }
                else
                {
                    // Reached when the extension is anything other than exactly ".csv".
                    ViewBag.Error = PortalConstants.FileUpoadFileNotCsv;
                    return PartialView("_FileUpload", model);

                }


            }
            // Reached when model state is invalid or no file was posted, and returns the full
            // view.
            ViewBag.Error = PortalConstants.ErrorInBulkUpload;
            return View("_FileUpload", model);
        }



        /// <summary>
        /// Carries only the role check, with no verb attribute, so it also serves GET requests and
        /// the redirect from the upload action.
        /// </summary>
        [AuthorizeRoles(Roles: CtmsConstants.ASPNetRoles_BankMerchantsAdministrator)]
        public ActionResult BulkMerchantMasterSearch(BulkMerchantMasterSearchModel model)
        {
            // Saved search values in TempData replace the bound model entirely, not field by
            // field.
            if (TempData["SearchValues"] != null)
            {
                model = (BulkMerchantMasterSearchModel)TempData["SearchValues"];
            }
            // searchModel and model are the same object, so the StatusList set through searchModel
            // is the list extended for bank users below.
            var searchModel = model;
            List<SelectListItem> listItems = new List<SelectListItem>
            {

			new SelectListItem
            {
                Text = "Select...",
                Value = ""

            }
            };

            // The two "saved" statuses keep their values but read "Sent" for users with a profile
            // bank and "Saved" otherwise.
            listItems.Add(new SelectListItem() { Text = CurrentUser.Profile.BankId.HasValue ? "Sent" : "Saved", Value = ((int)BulkMerchantMasterStatusEnum.Saved).ToString() });
            listItems.Add(new SelectListItem { Text = CurrentUser.Profile.BankId.HasValue ? "Sent with Error" : "Saved with Error", Value = ((int)BulkMerchantMasterStatusEnum.SavedWithError).ToString() });

            listItems.Add(new SelectListItem() { Text = "Invalid", Value = ((int)BulkMerchantMasterStatusEnum.Invalid).ToString() });
            listItems.Add(new SelectListItem { Text = "Valid", Value = ((int)BulkMerchantMasterStatusEnum.Valid).ToString() });
            listItems.Add(new SelectListItem() { Text = "Uploading", Value = ((int)BulkMerchantMasterStatusEnum.Uploading).ToString() });
            listItems.Add(new SelectListItem() { Text = "Error", Value = ((int)BulkMerchantMasterStatusEnum.Error).ToString() });

            searchModel.StatusList = listItems;
            // Only bank users can filter on the stopped-execution status.
            if (CurrentUser.UserType == SystemUserType.BankUser)
                model.StatusList.Add(new SelectListItem() { Text = "Excecution Stoped", Value = ((long)BulkMerchantMasterStatusEnum.ExcecutionStop).ToString() });
            if (!CurrentUser.Profile.BankId.HasValue)
            {
                var lookupRequest = new FetchLookupReq() { Entity = Framework.Definitions.LookupEntities.Banks };
                var lookUpResponse = (FetchLookupRes)this.SecureExecute(LookupManagementHelper.Instance.GetLookup, lookupRequest);
                model.BankList = new SelectList(lookUpResponse.Lookup, "Value", "DisplayName").ToList();
                // Here the list is sorted before the placeholder is inserted, so "Select..." stays
                // first.
                model.BankList = model.BankList.OrderBy(b => b.Text).ToList();

                model.BankList.Insert(0, new SelectListItem { Text = "Select...", Value = "0", Selected = true });
            }

            if (model != null)
            {
                var searchRequest = new SearchBulkMerchantMasterReq()
                {
                    Id = model.Id.GetValueOrDefault(),
                    BankId = this.CurrentUser.Profile.BankId.HasValue ?
                                                this.CurrentUser.Profile.BankId.Value : model.BankId.GetValueOrDefault(),
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = (PortalConstants.GridDisplayLength * model.grid_page) - (PortalConstants.GridDisplayLength),
                    SortCol = model.grid_column,
                    SortDir = model.grid_dir.ToString(),
                    Status = model.Status

                };
                // An export asks for every row from the start in one request.
                if (model.IsForExport)
                {
                    searchRequest.DisplayLength = int.MaxValue;
                    searchRequest.DisplayStart = 0;
                }

                int currentPageNo = 0;

                // A CurrentPageIndex overrides grid_page unless exporting, and is copied back into
                // grid_page so CurrentPage reports it. For example, index 2 with length 10 starts
                // at 10.
                if (model.CurrentPageIndex != null && !model.IsForExport)
                {

                    searchRequest.DisplayStart = PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault() - PortalConstants.GridDisplayLength;
                    currentPageNo = (int)model.CurrentPageIndex;
                    model.grid_page = currentPageNo;

                }
                else
                {
                    currentPageNo = model.grid_page;
                }


                var searchResp = (SearchBulkMerchantMasterRes)this.SecureExecute(MerchantManagementHelper.Instance.SearchBulkMerchantMaster, searchRequest);

                // With no response, the list and counts stay as they were bound.
                if (searchResp != null)
                {
                    model.BulkMerchantMasters = searchResp.BulkMerchantMasters;
                    model.ItemsCount = searchResp.TotalCount;
                    model.CurrentPage = model.grid_page;
                }


            }

            if (Request.IsAjaxRequest())
            {
                // Export is honoured only on AJAX requests; a normal request with IsForExport set
                // still gets the full view.
                if (model.IsForExport)
                {
                    // Only four fields are exported. If no list was loaded, the ?. yields null and
                    // the JSON body is null.
                    var exportModel = model.BulkMerchantMasters?.Select(b => new
                    {
                        b.FileName,
                        b.CreateDate,
                        b.UpdateDate,
                        b.Status
                    });
                    // AllowGet is needed because this action is reachable by GET.
                    return Json(exportModel, JsonRequestBehavior.AllowGet);
                }
                else
                { return PartialView("_ViewAllRecordsBulkMerchant", model); }
            }
            return View(model);

        }

        #endregion
    }
}
