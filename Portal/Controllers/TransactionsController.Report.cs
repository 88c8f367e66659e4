/*
 * Builds the transaction report for the signed-in portal user and serves it as a paged grid or as
 * an export file link. The action first fills the dropdown lists the view binds to. It then
 * narrows the search by user type: bank users pick a bank, merchant-side users are pinned to their
 * own merchant or a verified child merchant, and supervisors to their branch. All filters gather
 * in one SearchTransactionReq, which goes either to the export call (JSON with a file URL) or to
 * the grid call (partial or full view). Grid totals from the first page are cached in TempData and
 * reused while paging.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using Common.Message.TerminalMessages;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using CTMS.Constants;
using CTMS.Helper;
using CTMS.Helper.HtmlHelpers;
using DataAnnotationsExtensions;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.Models;
using Portal.ViewModels;
using PWMS.QRParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Portal.Controllers
{
    public partial class TransactionsController : BaseController
    {
        #region actions

        /// <summary>
        /// Grid display and export share this action; model.IsForExport picks the branch at the
        /// end, and all filter building above it runs in both cases.
        /// </summary>
        [AuthorizeRolesAttribute(AllowRoles =
        new string[] { "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Bank", "Terminal", "MerchantBranch", "MerchantSupervisor", "BankHelpDesk", "BankAuditor", "AccountingAdmin", "BankFinancial" })]
        public ActionResult GetTransactionReport(TransactionGridModel model)
        {
            // Starts from the profile bank, or 0 when the profile has none. Only Bank users can
            // replace it below. Every search is sent with this value as BankId.
            long currentbank = CurrentUser.Profile.BankId.GetValueOrDefault();
            // a merchant's users (MerchantUser, MerchantManager) see the transactions as the merchant does: their merchant's
            bool asMerchant = CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.MerchantUser || CurrentUser.UserType == SystemUserType.MerchantManager;
            // Becomes true only when the requested sub-merchant's parent or aggregator id equals
            // the user's MerchantRefID. It later decides whether the search uses SubMerchantRefId
            // or the profile merchant.
            bool subMerchantVerified = false;

            #region fill DDLs

            // The lists are rebuilt on every call so the returned view always has them. The
            // leading entry with value 0 means no filter, which matches the > 0 check on
            // TransactionTypeId further down.
            model.TransactionTypeList = new List<SelectListItem>();
            model.TransactionTypeList.Add(new SelectListItem { Text = "Select...", Value = "0" });
            // Ordered by the dictionary key, which becomes the option text, while the dictionary
            // value becomes the option value.
            var sortedDict1 = from entry in TransactionTypeUtility.TransactionTypeLookupList() orderby entry.Key ascending select entry;
            foreach (var s in sortedDict1)
                model.TransactionTypeList.Add(new SelectListItem { Text = s.Key, Value = s.Value.ToString() });
            model.TransactionTypeList = model.TransactionTypeList;
            /// Tip fees added
            model.TipFeesAddedList = new List<SelectListItem>() {
              
               new SelectListItem
               {
                   // Value 0 means no filter. Values 1 and 2 are copied unchanged into
                   // TipfeesAdded further down, so the search side interprets them.
                   Text = "Select...",
                   Value = "0"
               },
               new SelectListItem
               {
                   Text = "Yes",
                   Value = "1"
               },
               new SelectListItem
               {
                   Text = "No",
                   Value = "2"
               }
           };
            //Bank Onus/Bin
            model.BankOnusBinList = new List<SelectListItem>() {
              
               new SelectListItem
               {
                   // This list has no placeholder. Only Bank and AccountingAdmin users use it: 1
                   // sets BinOnus, 2 sets BinOffus, and any other value sets neither.
                   Text = "Onus",
                   Value = "1"
               },
               new SelectListItem
               {
                   Text = "OffUs",
                   Value = "2"
               }
           };
            List<Lookup> listLookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalType);
            // Sorted by the lookup value as a string, so "10" comes before "2". The placeholder is
            // inserted after sorting so it stays first.
            listLookup = listLookup.OrderBy(l => l.Value).ToList();
            model.TerminalTypeList = new List<SelectListItem>();
            model.TerminalTypeList.AddRange(listLookup.ConvertAll
                            (x => new SelectListItem
                            {
                                Text = x.DisplayName,
                                Value = x.Value
                            })
                        );
            model.TerminalTypeList.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });

            // The selected merchant is taken from the posted model here, before the user-type
            // block below may overwrite model.MerchantRefID.
            var searchTranasCommand = new SearchTransactionReq();

            if (model.MerchantRefID > 0)
            {
                searchTranasCommand.SelectedMerchantRefId = model.MerchantRefID;
            }

            #region User Specific Fields


            // Bank-side user types. Only Bank users pick a bank. The others in this group keep the
            // profile bank, and only AccountingAdmin also gets the refund-user list.
            if (CurrentUser.UserType == SystemUserType.Bank || CurrentUser.UserType == SystemUserType.Terminal ||
                CurrentUser.UserType == SystemUserType.BankAuditor || CurrentUser.UserType == SystemUserType.AccountingAdmin || CurrentUser.UserType == SystemUserType.BankFinancial)
            {
                if (CurrentUser.UserType == SystemUserType.Bank)
                {
                    //Banks lookup 
                    var bankReq = new FetchLookupReq { Entity = LookupEntities.Bank };

                    var bankRes =
                        SecureExecute(LookupManagementHelper.Instance.GetLookup,
                            bankReq);

                    // Built from the lookup's Value and DisplayName, then sorted by text, so the
                    // fallback below is the alphabetically first bank.
                    model.BankList = (new SelectList(bankRes.Lookup, "Value", "DisplayName")).ToList();
                    model.BankList = model.BankList.OrderBy(b => b.Text).ToList();

                    // A posted BankId wins; otherwise the first listed bank is used. With an empty
                    // list, currentbank keeps the profile value.
                    if (model.BankId > 0)
                    {
                        currentbank = model.BankId;
                    }
                    else
                    {
                        SelectListItem item = model.BankList.FirstOrDefault();
                        if (item != null)
                        {
                            currentbank = Convert.ToInt64(item.Value);
                        }
                    }
                }

                if (CurrentUser.UserType == SystemUserType.AccountingAdmin)
                {
                    // Scoped by currentbank, which for AccountingAdmin is always the profile bank,
                    // because the bank-picking block above runs only for Bank users.
                    List<Lookup> userscanRefunditems = LookupManagementHelper.Instance.GetLookup(LookupEntities.UsersCanRefund, currentbank);
                    model.UsersCanRefundList = new ComboBoxModel();
                    model.UsersCanRefundList.ControlId = ControlPropertyConstants.UserIdCanReund;
                    model.UsersCanRefundList.Label = ControlPropertyConstants.UserName;
                    model.UsersCanRefundList.Items = DropDownListHelper.ConvertSelectList(userscanRefunditems);
                    model.UsersCanRefundList.optionLabel = "Users";
                }
            }
            else if (asMerchant ||
                     CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                     CurrentUser.UserType == SystemUserType.MerchantSupervisor || CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                // Parent or aggregator merchant-side users may view a child merchant and get the
                // child-merchant dropdown.
                if ((asMerchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) && (CurrentUser.IsParent || CurrentUser.IsAggregator))
                {
                    // The requested sub-merchant is fetched and accepted only if its
                    // MerchantParentId or AggregatorId equals the user's MerchantRefID. Otherwise
                    // model.MerchantRefID keeps its posted value and subMerchantVerified stays
                    // false.
                    if (model.SubMerchantRefId > 0)
                    {
                        ///retrieve it to know that it has parment or aggregator
                        var merchantReq = new FetchMerchantReq { MerchantRefId = model.SubMerchantRefId.GetValueOrDefault() };
                        var res = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, merchantReq);

                        if (res != null)
                        {
                            if (res.Merchant.MerchantParentId == CurrentUser.MerchantRefID
                            )
                            {
                                model.MerchantRefID = model.SubMerchantRefId;
                                subMerchantVerified = true;
                            }
                            else if (res.Merchant.AggregatorId == CurrentUser.MerchantRefID)
                            {
                                model.MerchantRefID = model.SubMerchantRefId;
                                subMerchantVerified = true;
                            }

                        }
                    }
                    else if (!CurrentUser.IsAggregator)
                    {
                        // A non-aggregator parent with no sub-merchant chosen is pinned to its own
                        // merchant. An aggregator with none chosen keeps the posted MerchantRefID.
                        model.MerchantRefID = CurrentUser.Profile.MerchantRefId.GetValueOrDefault();
                    }

                    if (CurrentUser.IsParent)
                    {
                        model.IsParentMerchant = true;
                    }
                    // Loaded for the merchant now in model.MerchantRefID, or 0 when it is unset.
                    // After a verified child is chosen, this list is therefore fetched for that
                    // child.
                    var merchantReq2 = new FetchLookupReq { Entity = LookupEntities.MerchantSelfChildMerchant, MerchantRefId = model.MerchantRefID.GetValueOrDefault() };
                    var merchantRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, merchantReq2);
                    var merchants = new List<Lookup>();
                    // A null lookup leaves an empty dropdown instead of failing in ConvertAll.
                    if (merchantRes.Lookup != null)
                    {
                        merchants = merchantRes.Lookup;
                    }
                    model.SubMerchants = new ComboBoxModel();
                    model.SubMerchants.ControlId = ControlPropertyConstants.ChildMerchantId;
                    model.SubMerchants.Items = merchants.ConvertAll
                        (x => new SelectListItem
                        {
                            Text = x.DisplayName,
                            Value = x.Value.ToString()
                        });
                }
                else if (asMerchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin ||
                          CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || CurrentUser.UserType == SystemUserType.BankHelpDesk)
                {
                    // Merchant-side users without the parent or aggregator flag are pinned to
                    // their profile merchant, and any posted MerchantRefID is replaced.
                    model.MerchantRefID = CurrentUser.Profile.MerchantRefId.GetValueOrDefault();
                }
                else if (CurrentUser.UserType == SystemUserType.MerchantSupervisor)
                {
                    // Supervisors are scoped by branch rather than by merchant.
                    model.MerchantBranchId = CurrentUser.Profile.MerchantBranchId.GetValueOrDefault();
                }
            }

            else if (CurrentUser.UserType == SystemUserType.Admin)
            {
                var terminalReq = new FetchTerminalReq();
                // The terminal is found by the profile's terminal node, or 0 when there is none.
                // If no terminal comes back, the posted TerminalID stays in place.
                terminalReq.NodeId = CurrentUser.Profile.TerminalNodeId ?? 0;
                var terminalRes = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, terminalReq);

                if (terminalRes.Terminal != null)
                {
                    model.TerminalID = terminalRes.Terminal.TerminalId;
                }

            }

            //Fill MerchantBranches lookups for UI
            model.MerchantBranchModel = new ComboBoxModel();
            // Branches are listed for the merchant decided above. The list stays empty when there
            // is no merchant or none is returned.
            model.MerchantBranchModel.ControlId = ControlPropertyConstants.MerchantBranchId;
            model.MerchantBranchModel.Label = ControlPropertyConstants.MerchantBranchLabel;

            model.MerchantBranchModel.Items = new List<SelectListItem>();

            if (model.MerchantRefID > 0)
            {
                var merchantBranchReq = new FetchAllMerchantBranchReq { MerchantRefId = model.MerchantRefID.GetValueOrDefault() };
                var merchantBranchesRes = SecureExecute(MerchantManagementHelper.Instance.GetAllMerchantBranches, merchantBranchReq);

                if (merchantBranchesRes.MerchantBranches != null && merchantBranchesRes.MerchantBranches.Any())
                {
                    model.MerchantBranchModel.Items = merchantBranchesRes.MerchantBranches.ConvertAll
                        (e =>
                            new SelectListItem { Text = e.Name, Value = e.Id.ToString() }
                        );
                }
            }


            #region TransactionsResponses Code

            // This dropdown's placeholder value is -1, not 0, because 0 is a real filter value in
            // the ResponseCode handling further down.
            FetchLookupReq transactionsResponseCodesreq = new FetchLookupReq { Entity = LookupEntities.TransactionsResponseCodes };
            FetchLookupRes transactionsResponseCodesres = SecureExecute(LookupManagementHelper.Instance.GetLookup, transactionsResponseCodesreq);
            List<Lookup> lkitemsTransactionsResponseCode = new List<Lookup>();

            if (transactionsResponseCodesres.Lookup != null)
            {
                lkitemsTransactionsResponseCode = transactionsResponseCodesres.Lookup;
            }

            model.TransactionsResponseCodes = lkitemsTransactionsResponseCode.ConvertAll(x => new SelectListItem
            {
                Value = x.Value.ToString(),
                Text = x.DisplayName.ToString()
            });
            // Inserted after conversion so the placeholder comes first.
            model.TransactionsResponseCodes.Insert(0, new SelectListItem { Text = "Select...", Value = "-1" });
            #endregion
            #endregion

            #region Fill Transaction Request

            searchTranasCommand.DisplayLength = PortalConstants.GridDisplayLength;
            // Pages are 1-based. With a display length of 10, page 1 starts at 0 and page 3 at
            // 10*3-10 = 20.
            searchTranasCommand.DisplayStart = ((searchTranasCommand.DisplayLength * (model.grid_page)) - searchTranasCommand.DisplayLength);
            searchTranasCommand.SortCol = model.grid_column;
            searchTranasCommand.SortDir = model.grid_dir.ToString();

            // Sent for every user type, including merchant-side users, whose value comes from
            // their profile.
            searchTranasCommand.BankId = currentbank;
            searchTranasCommand.TipfeesAdded = model.TipFeesAdded;
            var settlmentID = model.SettlmentID;
            if (settlmentID > 0)
                searchTranasCommand.SettlmentID = model.SettlmentID;
            // The aggregator and parent flags add scopes keyed by the user's own MerchantRefID.
            // Both can be set when both flags are true.
            if ((asMerchant ||
                    CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                    CurrentUser.UserType == SystemUserType.BankHelpDesk) && CurrentUser.IsAggregator)
                searchTranasCommand.AggregatorId = CurrentUser.MerchantRefID;
            if ((asMerchant
                || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                             CurrentUser.UserType == SystemUserType.BankHelpDesk) && CurrentUser.IsParent)
                searchTranasCommand.ParentId = CurrentUser.MerchantRefID;

            // With a profile merchant, the search uses the verified sub-merchant and clears
            // ParentId to 0; otherwise it uses the profile merchant. An unverified posted
            // SubMerchantRefId is not used here.
            if ((asMerchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                             CurrentUser.UserType == SystemUserType.BankHelpDesk) && CurrentUser.Profile.MerchantRefId.HasValue)
            {
                if (subMerchantVerified && model.SubMerchantRefId.HasValue && model.SubMerchantRefId > 0)
                {
                    searchTranasCommand.MerchantRefID = model.SubMerchantRefId;
                    searchTranasCommand.ParentId = 0;
                }
                else
                {
                    searchTranasCommand.MerchantRefID = CurrentUser.Profile.MerchantRefId;
                }
            }

            if (model.MerchantBranchId.HasValue)
                searchTranasCommand.MerchantBranchId = model.MerchantBranchId;

            if (model.HostRefID > 0)
                searchTranasCommand.HostRefID = model.HostRefID;

            if (model.BulkBatchID.HasValue)
                searchTranasCommand.BulkBatchID = model.BulkBatchID;

            if (!string.IsNullOrEmpty(model.MerchantAcquirerId))
                searchTranasCommand.MerchantAcquirerId = model.MerchantAcquirerId;

            if (model.BatchNumber > 0)
                searchTranasCommand.BatchNumber = model.BatchNumber;
            // A missing code becomes 0, and any value >= 0 is sent. So only the "Select..." entry
            // (-1) sends no response-code filter, while an unset value filters on 0.
            if (!model.ResponseCode.HasValue)
            {
                model.ResponseCode = 0;
            }
            if (model.ResponseCode.HasValue && model.ResponseCode >= 0)
                searchTranasCommand.ResponseCode = model.ResponseCode.GetValueOrDefault();
            if (model.TerminalID > 0)
                searchTranasCommand.TerminalID = model.TerminalID;

            // Amounts are converted to minor units by multiplying by 10 to the integer value of
            // BankCurrency. For example, with 2 an entered 12.5 becomes 1250.
            if (model.minAmount.HasValue)
                searchTranasCommand.minAmount = model.minAmount * Convert.ToDecimal(Math.Pow(10, Convert.ToInt32(CurrentUser.BankCurrency)));
            if (model.maxAmount.HasValue)
                searchTranasCommand.maxAmount = model.maxAmount * Convert.ToDecimal(Math.Pow(10, Convert.ToInt32(CurrentUser.BankCurrency)));

            if (!model.startDate.HasValue)
            {
                // The default is written back to the model, so the view shows it and the check
                // below always passes.
                model.startDate = DateTime.Today;
            }
            if (model.startDate.HasValue)
                searchTranasCommand.startDate = model.startDate;

            // The posted end time is pushed to the last millisecond of that second, so 23:59:59
            // becomes 23:59:59.999. With no end date, the range ends today at 23:59:59.
            if (model.endDate.HasValue)
                searchTranasCommand.endDate = model.endDate.GetValueOrDefault().AddSeconds(1).AddMilliseconds(-1);
            else
                searchTranasCommand.endDate = DateTime.Today.AddDays(1).AddSeconds(-1);

            // CardNumber and MerchantName are only null-checked, so empty strings are passed on.
            // The text filters below use IsNullOrWhiteSpace and drop blank input.
            if (model.CardNumber != null)
                searchTranasCommand.CardNumber = model.CardNumber;

            if (model.MerchantName != null)
                searchTranasCommand.MerchantName = model.MerchantName;

            if (!string.IsNullOrWhiteSpace(model.STAN))
                searchTranasCommand.STAN = model.STAN;

            if (!string.IsNullOrWhiteSpace(model.URN))
                searchTranasCommand.URN = model.URN;

            if (!string.IsNullOrWhiteSpace(model.OrderId))
                searchTranasCommand.OrderId = model.OrderId;

            if (!string.IsNullOrWhiteSpace(model.InvoiceNumber))
                searchTranasCommand.InvoiceNumber = model.InvoiceNumber;

            if (!string.IsNullOrWhiteSpace(model.InvoiceReference))
                searchTranasCommand.InvoiceReference = model.InvoiceReference;

            if (model.ReferenceNumber.HasValue)
                searchTranasCommand.TransId = (long)model.ReferenceNumber.GetValueOrDefault();

            if (!string.IsNullOrWhiteSpace(model.NetworkReferenceNumber))
                searchTranasCommand.NetworkReferenceNumber = model.NetworkReferenceNumber;

            // Copied every time, so false is sent explicitly when the box is not ticked.
            searchTranasCommand.HideCapturedAuthorize = model.HideCapturedAuthorize;

            if (!string.IsNullOrWhiteSpace(model.BillNumber))
                searchTranasCommand.BillNumber = model.BillNumber;

            // These filters apply only to Bank and AccountingAdmin users; the same posted values
            // from other users are ignored.
            if (CurrentUser.UserType == SystemUserType.Bank || CurrentUser.UserType == SystemUserType.AccountingAdmin)
            {
                if (model.BankOnusBin == 1)
                    searchTranasCommand.BinOnus = true;
                if (model.BankOnusBin == 2)
                    searchTranasCommand.BinOffus = true;
                if (model.UserIdCanReund.HasValue)
                    searchTranasCommand.UserIdCanReund = model.UserIdCanReund.Value;
            }
            if (model.TransactionTypeId > 0)
            {
                searchTranasCommand.TransactionTypeId = model.TransactionTypeId;
            }
            // Must come after the paging setup it overrides: an export asks for every row from
            // offset 0 instead of one page.
            if (model.IsForExport)
            {
                searchTranasCommand.DisplayLength = Int32.MaxValue;
                searchTranasCommand.DisplayStart = 0;
            }

            if (model.TerminalTypeId > 0)
            {
                searchTranasCommand.TerminalTypeID = (int)model.TerminalTypeId;
            }
            if (!string.IsNullOrWhiteSpace(model.Mobile))
            {
                searchTranasCommand.Mobile = model.Mobile;
                // Values of three characters or fewer are dropped entirely. Longer values have
                // every "+2" removed, so "+2012345" becomes "012345".
                if (searchTranasCommand.Mobile.Length > 3)
                {
                    searchTranasCommand.Mobile = searchTranasCommand.Mobile.Replace("+2", "");
                }
                else
                {
                    searchTranasCommand.Mobile = null;
                }
            }

            // On the first page (start 0) this is 0. Otherwise it is the count cached in TempData
            // by an earlier request, and Convert.ToInt32 turns a missing entry into 0.
            searchTranasCommand.TotalCountParam = searchTranasCommand.DisplayStart == 0 ? 0 : Convert.ToInt32(TempData["TotalCount"]);
            #endregion

            searchTranasCommand.IsForExport = model.IsForExport;

            #region returning transactions
            // Export counts as successful only when the call succeeds and returns a non-blank
            // ExportFileUrl. The client gets JSON with the converted URL, or Success false.
            // AllowGet lets GET requests receive the JSON.
            if (model.IsForExport)
            {
                var response =
                    SecureExecute(TransactionManagementHelper.Instance.SearchTransactions, searchTranasCommand);

                if (response != null && response.Success == SuccessEnum.Successful && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return Json(new { FileUrl = GetExportFileUrl(response.ExportFileUrl), Success = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                var response =
                    SecureExecute(TransactionManagementHelper.Instance.SearchTransactionsGrid, searchTranasCommand);

                List<SearchTransactionGrid> lkitems = new List<SearchTransactionGrid>();

                // A null list from the service yields an empty grid.
                if (response.TransactionlList != null)
                {
                    lkitems = response.TransactionlList;
                }
                model.TransactionQueryResult = lkitems;
                model.TransactionTypes = response.TransactionTypes;

                // ItemsCount always comes from this response, while TotalCount and TotalAmount may
                // come from the cache below.
                model.ItemsCount = response.TotalCount;

                model.CurrentPage = model.grid_page;
                // The first page, or a missing cache entry, takes the totals from the response.
                // Later pages reuse the cached totals, so the shown totals stay fixed while
                // paging.
                model.TotalCount = searchTranasCommand.DisplayStart == 0 || TempData["TotalCount"] == null ? response.TotalCount : Convert.ToInt32(TempData["TotalCount"]);
                model.DecimalFraction = response.DecimalFraction;

                model.TotalAmount = searchTranasCommand.DisplayStart == 0 || TempData["TotalAmount"] == null ? response.TotalAmount : Convert.ToDecimal(TempData["TotalAmount"]);

                // Written back on every grid request so the next page request can read them from
                // TempData.
                TempData["TotalCount"] = model.TotalCount;
                TempData["TotalAmount"] = model.TotalAmount;

                // Ajax calls from the grid get only the partial. Other requests get the full Index
                // view with the filled dropdowns.
                if (Request.IsAjaxRequest())
                {
                    return PartialView("_ViewAllTransactions", model);
                }
                else
                    return View("Index", model);
            }


            #endregion
            #endregion
        }

        [AuthorizeRolesAttribute(AllowRoles =
       new string[] { "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Bank", "Terminal", "MerchantBranch", "MerchantSupervisor", "BankHelpDesk", "BankAuditor", "AccountingAdmin", "BankFinancial" })]
        public AdditionalDataFieldTemplate GetAdditionalFieldData(string strReference1)
        {
            // Only strings starting with '#' are parsed; anything else, including null or blank,
            // returns null. TrimStart removes every leading '#', so "##AB" becomes "AB" before
            // ParseISO splits it and ComposeAdditionalDataFieldTemplate builds the result.
            if (string.IsNullOrWhiteSpace(strReference1) || !strReference1.StartsWith("#"))
                return null;
            strReference1 = strReference1.TrimStart('#');
            var list = Parser.ParseISO(strReference1);
            return Parser.ComposeAdditionalDataFieldTemplate(list);
        }
        #endregion
    }
}
