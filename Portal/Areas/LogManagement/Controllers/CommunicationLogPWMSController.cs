/*
 * Serves an admin-only page that searches PWMS communication logs by date range, terminal and
 * TahweelMID. It shows the results as a paged grid, or instead streams every matching row as a CSV
 * download. Index defaults the dates, builds a CommunicationLogSearchPWMSReq and runs the search
 * through SecureExecute. It passes the four message fields of each returned log through
 * RC5DataEncryption.DecryptData, then calls FillLookups to fill the model's terminal, merchant and
 * TahweelMID lists, which it wraps as ViewBag combo boxes. ExceptionDetails separately loads the
 * exception logs tied to one communication log id into a partial view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.CommnuicationLogMessages;
using Common.Message.ExecptionLogMessages;
using Common.Message.LookupMessages;
using CommunicationHelper;
using Framework.Definitions;
using Portal.Areas.LogManagement.ViewModels;
using Portal.Base;
using Portal.Helpers;
using Portal.Models;
using SOLRANEX.Utilities;
using SOLRANEX.Security;
using Common.Message.TahweelMessages;
using CTMS.Constants;

namespace Portal.Areas.LogManagement.Controllers
{
    /// <summary>
    /// PWMS Communication Log Info Controller
    /// </summary>
    [Authorize(Roles = "Admin")]
    public class CommunicationLogPWMSController : BaseController
    {
        /// <summary>
        /// Get Communication Log Page
        /// </summary>
        /// <param name="model"> Communication Log View Model </param>
        /// <returns> View Result </returns>
        public ActionResult Index(CommunicationLogViewModelPWMS model)
        {


            // Check if dates are not selected yet, set it to default dates (last day)
            if (!model.DateFrom.HasValue)
            {
                // With no dates chosen the search covers the last 24 hours; opened at 10:00 it
                // spans yesterday 10:00 to today 10:00.
                model.DateFrom = DateTime.Now.AddDays(-1);
            }
            // The request below widens DateTo by one minute minus one second, so a chosen 14:30
            // becomes 14:30:59 and the whole minute is included. DisplayStart is the zero-based
            // row offset of the page, e.g. length 10 on page 3 gives 10*3-10 = 20.
            if (!model.DateTo.HasValue)
                model.DateTo = DateTime.Now;

            // Construct Search request
            CommunicationLogSearchPWMSReq request = new CommunicationLogSearchPWMSReq
            {
                DisplayLength = model.DispalyLength,
                DisplayStart = model.DispalyLength * model.grid_page - model.DispalyLength,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                DateFrom = model.DateFrom,
                CurrentPage = model.grid_page,
                ClientId = model.ClientId,
                TahweelMID = model.TahweelMID,
                Scheme = model.Scheme,
                DateTo = model.DateTo.Value.AddMinutes(1).AddSeconds(-1),
            };

            // The terminal filter is sent only when non-blank, so an empty selection searches all
            // terminals.
            if (!string.IsNullOrWhiteSpace(model.TerminalId))
            {
                request.TerminalId = model.TerminalId;
            }

            if (!string.IsNullOrWhiteSpace(model.TahweelMID))
            {
                // The TahweelMID value, already set on the request as TahweelMID, is also copied
                // into MerchantId when it is non-blank.
                request.MerchantId = model.TahweelMID;
            }

            if (model.IsForExport)
            {
                // Export asks for every matching row in one page from offset 0, so the CSV is not
                // limited to the page on screen.
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            // The response may be null; the branches below treat a null response or a null log
            // list as no results.
            var response = SecureExecute(LogManagementHelper.Instance.CommunicationLogSearchPWMS, request);

            if (response != null && response.Logs != null)
            {
                model.Logs = response.Logs;
                if (response.Logs != null && response.Logs.Count() > 0)
                {
                    foreach (var trans in response.Logs)
                    {
                        if (!string.IsNullOrWhiteSpace(trans.InternalRequest))
                        {
                            // Each non-blank message field is replaced in place by the result of
                            // RC5DataEncryption.DecryptData, so the grid and the CSV both show
                            // that result; blank fields are left unchanged.
                            trans.InternalRequest = RC5DataEncryption.DecryptData(trans.InternalRequest);
                        }
                        if (!string.IsNullOrWhiteSpace(trans.InternalResponse))
                        {
                            trans.InternalResponse = RC5DataEncryption.DecryptData(trans.InternalResponse);
                        }
                        if (!string.IsNullOrWhiteSpace(trans.ExternalRequest))
                        {
                            trans.ExternalRequest = RC5DataEncryption.DecryptData(trans.ExternalRequest);
                        }
                        if (!string.IsNullOrWhiteSpace(trans.ExternalResponse))
                        {
                            trans.ExternalResponse = RC5DataEncryption.DecryptData(trans.ExternalResponse);
                        }
                    }
                }
            }
            else
            {
                // An empty list lets the view and the export enumerate Logs without null checks;
                // ItemsCount falls to 0 only when the response itself is null.
                model.Logs = new List<CommunicationLogPwmsSearch>();
            }
            // Assignements
            model.ItemsCount = response != null ? response.TotalCount : 0;
            model.CurrentPage = model.grid_page;
            // grid_column is reset to "Id" after the request was built, so it only changes what
            // the view renders back, not the sort of this search.
            model.grid_column = "Id";

            // FillLookups must run before the region below, because the combo boxes read the lists
            // it stores on the model.
            FillLookups(model);

            #region Lookups

            var Terminallookup = new ComboBoxModel();
            var Merchantlookup = new ComboBoxModel();
            var TahweelMIdlookup = new ComboBoxModel();

            var Terminals = model.TerminalList;

            var Merchants = model.MerchantList;

            var TahweelMIds = model.TahweelMIDList;

            Terminallookup = new ComboBoxModel();
            Terminallookup.ControlId = ControlPropertyConstants.TerminalId;
            Terminallookup.Label = ControlPropertyConstants.TerminalNodeLabel;
            Terminallookup.PlaceHolder = ControlPropertyConstants.TerminalNodelacehoder;
            Terminallookup.Items = Terminals;
            // Each ComboBoxModel pairs a list with its control id, label and placeholder; the view
            // reads them from ViewBag.Terminals, ViewBag.Merchants and ViewBag.TahweelMIDList.
            ViewBag.Terminals = Terminallookup;

            Merchantlookup = new ComboBoxModel();
            Merchantlookup.ControlId = ControlPropertyConstants.merchantRefId;
            Merchantlookup.Label = ControlPropertyConstants.MerchantNameLabel;
            Merchantlookup.PlaceHolder = ControlPropertyConstants.MerchantIdPlacehoder;
            Merchantlookup.Items = Merchants;
            ViewBag.Merchants = Merchantlookup;

            TahweelMIdlookup = new ComboBoxModel();
            TahweelMIdlookup.ControlId = ControlPropertyConstants.TahweelMID;
            TahweelMIdlookup.Label = ControlPropertyConstants.TahweelMIDLabel;
            TahweelMIdlookup.PlaceHolder = ControlPropertyConstants.TahweelMIDPlacehoder;
            TahweelMIdlookup.Items = TahweelMIds;
            ViewBag.TahweelMIDList = TahweelMIdlookup;

            #endregion

            if (model.IsForExport)
            {
                // Commas inside message fields become "&" so they cannot split CSV columns, and a
                // blank field is written as a lone "&". The request fields also pass through
                // GlobalExtensions.UnicodeSpecialCharacters, while the response fields do not.
                var transactions = model.Logs.Select(c => new
                {
                    c.InsertionDate,
                    Internal_Request = string.IsNullOrWhiteSpace(GlobalExtensions.UnicodeSpecialCharacters(c.InternalRequest))? "&" :GlobalExtensions.UnicodeSpecialCharacters(c.InternalRequest.Replace(",", "&")),
                    Internal_Response = string.IsNullOrWhiteSpace(c.InternalResponse)? "&" :c.InternalResponse.Replace(",", "&"),
                    External_Request = string.IsNullOrWhiteSpace(GlobalExtensions.UnicodeSpecialCharacters(c.ExternalRequest)) ? "&" : GlobalExtensions.UnicodeSpecialCharacters(c.ExternalRequest.Replace(",", "&")),
                    External_Response = string.IsNullOrWhiteSpace(c.ExternalResponse) ? "&" : c.ExternalResponse.Replace(",", "&"),
                    c.TransactionLogId,
                    c.TerminalID,
                    c.MerchantID
                });

                var csv = new StringBuilder();
                // The header's column order must match the placeholders of the format string
                // below, one for one.
                csv.AppendLine("Insertion_Date,Internal_Request,Internal_Response,External_Request,External_Response,Transaction_Log_ID,Terminal_ID,Merchant_ID");
                if (transactions.Any())
                {
                    if (transactions.ToList().Count > 0)
                    {
                        foreach (var item in transactions)
                        {
                            csv.AppendLine(string.Format(
                                "{0},{1},{2},{3},{4},{5},{6},{7}",
                                item.InsertionDate,
                                item.Internal_Request,
                                item.Internal_Response,
                                item.External_Request,
                                item.External_Response,
                                item.TransactionLogId,
                                item.TerminalID,
                                item.MerchantID));
                        }
                    }
                }

                // GetBytes does not emit a byte order mark, so the mark (U+FEFF) is prepended as a
                // character and encoded with the text, which makes the file start with the UTF-8
                // BOM. The second constructor argument makes encoding throw on invalid characters.
                UTF8Encoding utf8WithBom = new UTF8Encoding(true, true);
                var preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

                // The CSV text passes through AddUnicodeDisclaimer(true) before encoding and is
                // returned as a text/csv download instead of a view.
                return File(utf8WithBom.GetBytes(preamble + csv.AddUnicodeDisclaimer(true)), "text/csv; charset=UTF-8", $" CommunicationLog.csv");
            }
            else if (Request.IsAjaxRequest())
                return PartialView("_ViewAllRecords", model);
            else
                return View(model);

        }

        /// <summary>
        /// Fill Lookups Method
        /// </summary>
        /// <param name="model"> Communication Log View Model </param>
        private void FillLookups(CommunicationLogViewModelPWMS model)
        {
            //Get All Terminals
            var fetchReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Tahweeltids
            };
            // Each of the three lookups falls back to an empty list when its response is null.
            var fetchRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchReq);
            List<Lookup> lstTerminal = new List<Lookup>();
            if (fetchRes != null)
            {
                lstTerminal = fetchRes.Lookup;
            }

            model.TerminalList = new List<SelectListItem>();
            // Terminal entries show "DisplayName-Value", so DisplayName "Gate" with value "T01"
            // shows "Gate-T01". They keep the order the lookup returned.
            model.TerminalList.AddRange(lstTerminal.ConvertAll(x =>
                new SelectListItem
                {
                    Text = $"{x.DisplayName}-{x.Value}",
                    Value = x.Value
                }));

            // Get All Merchants
            var fetchMerchantsReq = new FetchLookupReq()
            {
                Entity = LookupEntities.Tahweelmerchants
            };
            var fetchMerchantsRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, fetchMerchantsReq);
            List<Lookup> lstMerchants = new List<Lookup>();
            if (fetchMerchantsRes != null)
            {
                lstMerchants = fetchMerchantsRes.Lookup;
            }

            // Merchant items take Value as the option value and DisplayName as its text, then are
            // sorted alphabetically by text.
            var drodrownList = new SelectList(lstMerchants, "Value", "DisplayName").ToList();
            drodrownList = drodrownList.OrderBy(b => b.Text).ToList();
            model.MerchantList = drodrownList;

            //Get All TahweelMID'cs
            var tahweeltotids = new FetchLookupReq()
            {
                Entity = LookupEntities.TidStatusReport
            };
            var TahweelMIDRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, tahweeltotids);
            List<Lookup> TahweelMID = new List<Lookup>();
            if (TahweelMIDRes != null)
            {
                TahweelMID = TahweelMIDRes.Lookup;
            }
            // TahweelMID options come from the TidStatusReport lookup and are mapped and sorted
            // the same way as the merchants.
            List<SelectListItem> TahweelMIDDrpDwn = new SelectList(TahweelMID, "Value", "DisplayName").ToList();
            TahweelMIDDrpDwn = TahweelMIDDrpDwn.OrderBy(b => b.Text).ToList();

            model.TahweelMIDList = TahweelMIDDrpDwn;

        }

        /// <summary>
        /// Get Exception Details of a Communication Log
        /// </summary>
        /// <param name="logId"> Communication Log Id </param>
        /// <returns> Partial View Result </returns>
        public ActionResult ExceptionDetails(long logId)
        {
            // A non-positive id skips the lookup entirely.
            if (logId > 0)
            {
                var fetchReq = new FetchAllExceptionLogReq()
                {
                    CommunicationogId = logId
                };
                var fetchRes = SecureExecute(LogManagementHelper.Instance.GetAllExceptionLog, fetchReq);
                var model = new ExceptionLogViewModel();
                if (fetchRes != null)
                {
                    model.ExceptionLogs = fetchRes.ExceptionLogs;
                }
                // When logId is not positive, the response is null or it has no exception log
                // list, this falls through to the partial without a model, so that view must
                // handle a null model.
                if (model.ExceptionLogs != null)
                {
                    return PartialView("_ExceptionDetails", model);
                }
            }
            return PartialView("_ExceptionDetails");
        }
    }
}
