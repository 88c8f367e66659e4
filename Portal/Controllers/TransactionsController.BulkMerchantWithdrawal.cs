/*
 * Drives a bulk withdrawal of merchant stored balances for a bank user, plus a merchant search
 * lookup and a status image helper. The GET BulkMerchantWithdrawal action loads each merchant's
 * available withdrawal balance for the user's bank and parks that list in TempData under
 * "WithdrawalAmount". UpdateWithdrawalAmount AJAX calls then flip IsWithdrawal flags on the same
 * TempData list and return the selected total. The POST action reads the list back and submits the
 * flagged total with the whole list. Because TempData is the only carrier of the selection, the
 * GET must run first and each earlier step calls Keep so the entry survives into the next request.
 */
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.TransactionMessages;

using CommunicationHelper;
using CTMS.Constants;

using CTMS.Helper.HtmlHelpers;


using Portal.Base;
using Portal.Models;
using Portal.Resources;
using Portal.ViewModels;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;


using Newtonsoft.Json;
using System.Web.UI.WebControls;
using Common.Constants;



using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Security.Principal;
using Framework.Definitions;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows;

using System.Drawing.Text;

using System.ComponentModel.DataAnnotations;


namespace Portal.Controllers
{
    [AuthorizeRoles(RolesNames.Merchant, RolesNames.AggregatorMerchantAdmin, RolesNames.AggregatorAccountAdmin, RolesNames.Bank, RolesNames.Terminal, RolesNames.MerchantBranch, RolesNames.MerchantSupervisor, RolesNames.BankHelpDesk, RolesNames.BankAuditor, RolesNames.AccountingAdmin, RolesNames.BankFinancial, RolesNames.Admin)]
    public partial class TransactionsController : BaseController
    {
        #region Action Methods

        #region GetBankMerchantsSVA
        /// <summary>
        /// Get BankMerchants
        /// </summary>
        /// <param name="searchTxt">Search text</param>
        /// <returns>List Of BankMerchants</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(RolesNames.BankFinancial)]
        public ActionResult GetBankMerchantsSVA(string searchTxt)
        {
            List<Lookup> merchantList = new List<Lookup>();
            LookupEntitiesWithSearch eMF;
            // The environment name is compared case-insensitively through ToUpper, so "ctms" or
            // "Ctms" also pick the CTMS variant of the bank-aggregated lookup; any other value
            // uses the default variant.
            if (PortalResource.Environment.ToUpper().Equals("CTMS"))
                eMF = LookupEntitiesWithSearch.AggregatedByBankCTMS;
            else
                eMF = LookupEntitiesWithSearch.AggregatedByBank;
            // A user without a bank id is looked up with bank 0 rather than failing; the search
            // text narrows the list on the lookup side.
            merchantList = LookupManagementHelper.Instance.GetLookupWithSerach(eMF, CurrentUser.Profile.BankId ?? 0, true, false, "Select...", searchTxt: searchTxt);
            var MerchantSelectList = merchantList.Select(x => new SelectListItem
            {
                Text = x.DisplayName,
                Value = x.Value.ToString()
            }).ToList();
            var JSONObject = new { result = true, data = MerchantSelectList };
            // The anonymous object is serialised to a string first and that string becomes the
            // JsonResult data, so the client receives a JSON string that must be parsed a second
            // time; MaxJsonLength lifts the serializer's default size limit for long merchant
            // lists.
            return new JsonResult { Data = JsonConvert.SerializeObject(JSONObject), MaxJsonLength = Int32.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }

        #endregion GetBankMerchantsSVA

        #region BulkMerchantWithdrawal
        #region ActionMethods
        [AuthorizeRoles(RolesNames.AccountingAdmin, RolesNames.BankFinancial)]
        public ActionResult BulkMerchantWithdrawal()
        {
            BulkMerchantWithdrawalViewModel model = new BulkMerchantWithdrawalViewModel();
            long? bankId = CurrentUser.Profile.BankId;
            model.BankId = bankId;
            // The nullable bank id is passed through as is, so the merchant dropdown is built from
            // whatever the lookup returns for a missing bank.
            List<Lookup> match = LookupManagementHelper.Instance.GetLookup(LookupEntities.MerchantsByBankId, bankId, true, false, "Select...");


            model.MerchantList = new ComboBoxModel
            {
                ControlId = ControlPropertyConstants.merchantRefId,
                Label = ControlPropertyConstants.Merchant,
                Items = DropDownListHelper.ConvertSelectList(match),
                IsRequired = true,
                optionLabel = "Select...",

            };


            List<Common.DbPropertyLayer.MerchantAMSBalance> WithdrawalAmount = new List<Common.DbPropertyLayer.MerchantAMSBalance>();
            MerchantsAvailableWithdrawalBalanceReq reqBase = new MerchantsAvailableWithdrawalBalanceReq()
            {
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault()
            };
            // The response supplies both the per-merchant balance list (Merchant) and the
            // DecimalFraction used by the view to format amounts.
            var merchantBalance = SecureExecute(TransactionManagementHelper.Instance.FetchMerchantAvailableWithdrawalBalance, reqBase);
            // This TempData entry is the shared state that UpdateWithdrawalAmount edits and the
            // POST action submits; replacing it here resets every earlier selection.
            TempData["WithdrawalAmount"] = merchantBalance.Merchant;
            // Reading the list back from TempData marks the entry for removal at the end of the
            // request, which is why Keep is called below.
            model.MerchantAMSBalance = (List<Common.DbPropertyLayer.MerchantAMSBalance>)TempData["WithdrawalAmount"];
            model.DecimalFraction = merchantBalance.DecimalFraction;
            // ItemsCount lets the view know how many balance rows it is rendering.
            model.ItemsCount = model.MerchantAMSBalance.Count();
            // Without Keep the entry read above would be discarded, and the following AJAX toggles
            // and the submit would start from an empty list.
            TempData.Keep();
            // AJAX reloads get only the grid partial; a normal navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllBulkMerchantWithdrawal", model);
            }
            return View("BulkMerchantWithdrawal", model);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(RolesNames.AccountingAdmin, RolesNames.BankFinancial)]
        public ActionResult BulkMerchantWithdrawal(BulkMerchantWithdrawalViewModel model)
        {
            // Starting from an empty list means an expired or never-created TempData entry leads
            // to a request with zero amount and no merchants rather than an exception.
            List<Common.DbPropertyLayer.MerchantAMSBalance> TempWithdrawalAmount = new List<Common.DbPropertyLayer.MerchantAMSBalance>();
            if (TempData["WithdrawalAmount"] != null)
                TempWithdrawalAmount = (List<Common.DbPropertyLayer.MerchantAMSBalance>)TempData["WithdrawalAmount"];
            var response = TransactionManagementHelper.Instance.BulkMerchantSVAWithdrawal(new BulkMerchantWithdrawalAMSReq()
            {
                BankId = CurrentUser.Profile.BankId??0,
                WithdrawalAmount = TempWithdrawalAmount.Where(x => x.IsWithdrawal).Sum(x => x.Amount??0),
                MerchantAMSBalance = TempWithdrawalAmount
            });
            // Any status other than Success shows the error view with a generic model error; the
            // response detail is not passed to that view.
            if (response.Success != MessageStatusCode.Success)
            {
                ModelState.AddModelError("Error", "Invalid Request");
                return View("MerchantWithdrawalError");
            }
            // No Keep is called in this action, so the list read above is dropped after this
            // request and a new bulk withdrawal starts again from the GET action.
            return View("MerchantWithdrawalSuccess", response);

        }
        #endregion ActionMethods
        #endregion BulkMerchantWithdrawal
        #region UpdateWithdrawalAmount
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(RolesNames.Merchant, RolesNames.AggregatorMerchantAdmin, RolesNames.AggregatorAccountAdmin, RolesNames.Bank, RolesNames.Terminal, RolesNames.MerchantBranch, RolesNames.MerchantSupervisor, RolesNames.BankHelpDesk, RolesNames.BankAuditor, RolesNames.AccountingAdmin, RolesNames.BankFinancial)]
        public ActionResult UpdateWithdrawalAmount(long? amount, bool? isChecked, long? merchantRefID)
        {
            // Works on the same "WithdrawalAmount" list the GET action stored; if that entry is
            // gone the list is empty and the returned total is 0.
            List<Common.DbPropertyLayer.MerchantAMSBalance> TempWithdrawalAmount = new List<Common.DbPropertyLayer.MerchantAMSBalance>();
            decimal sum = 0;
            if (TempData["WithdrawalAmount"] != null)
                TempWithdrawalAmount = (List<Common.DbPropertyLayer.MerchantAMSBalance>)TempData["WithdrawalAmount"];
            // The amount argument only acts as a presence check together with merchantRefID: with
            // both present, only rows of that merchant change (every row sharing the id),
            // otherwise every row is set, which serves a select-all or clear-all checkbox.
            if (amount.HasValue && merchantRefID.HasValue)
                TempWithdrawalAmount.Where(x => x.MerchantRefID == merchantRefID).ToList().ForEach(s => s.IsWithdrawal = isChecked ?? false);
            else
                TempWithdrawalAmount.ToList().ForEach(s => s.IsWithdrawal = isChecked ?? false);

            // The total is recomputed from all flagged rows rather than adjusted by the one
            // toggled row; for flagged amounts 1500 and 2500 the sum is 4000, and null amounts add
            // 0.
            sum = TempWithdrawalAmount.Where(x => x.IsWithdrawal).Sum(x => x.Amount ?? 0);
            // Writing the list back and calling Keep carries the updated flags forward to the next
            // toggle and to the submit.
            TempData["WithdrawalAmount"] = TempWithdrawalAmount;
            TempData.Keep();
            // The raw sum is converted with the bank's currency code for display only; the stored
            // amounts stay unconverted for the POST action.
            return Json(new { result = true, SelectedAmount = AmountConverter.ConvertFromPiaster(sum, Convert.ToInt32(CurrentUser.BankCurrency)) },
                        JsonRequestBehavior.AllowGet);
        }
        #endregion UpdateWithdrawalAmount
        #endregion Action Methods

        #region Helper Method
        /// <summary>
        /// Returns one of two embedded PNG data URIs for use directly as an image source: the first
        /// for a response code of 0, the second for null or any non-zero code.
        /// </summary>
        private string GetTxnStatusImg(int? responseCode)
        {
            string resultImageThumbnail = string.Empty;
            // A null code fails this test and so falls into the second image.
            if (responseCode != null && responseCode == 0)
            {
                resultImageThumbnail = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAMgAAADHCAYAAABcDhxLAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAACmNJREFUeNrs3ctxG0cQxvFdlO9GBoYiEJ2ACUYg8ugTwasvIiOQGAGli68ETz6KjECgEhAUgaAIDGfgHbOhgik8dhfz6J75f1UoSGWJBrDzU3fvC1VFCCGEEEI8p+YjCJs/Pv0+bJ6O5Ldjef6leYzW/tj6n9mUhTxWWTaPL/Lrufx+8edvfy34xAGiHcJ4DcA4wUuZC6Yv8us5cACSAsQKw7HAGCl+uUvB8tg8Zg2YGVsQIL5BOACnAmIsbZHlzATMfQNmzhYGSN8qcS4wRhm/VVdh7pvHQ4Plni0PEFCABSAdB+xJ83hdKIpdWKbN432pg35dOIyxVIsJFlrNLHcNlClA8oexqhZHrPvOcZXkrnm8a7AsAZIfjDe0Ud7ar/euBcu5/aoLgXEpMIas6yBxbddVjhWlzhwGFSN+Rcmq9aozheGG71tgJINy3SB5BxB9MEYCY8w6VTHMX1g/raXOCMdbaaeIrtwLlCVAaKdIZm1XbRjGUCrGJevPTGZSTRYACYvDHeD7QNUwW02urByRrw3iYNZgNgHIlpbKVY0xayubuFbrTPP1KLURHK6l+lhxJDzXXGhtuQYGcEyap8/gyDq3zXa+pYJ0x+E+tAnrp5i4VutE01xSK4XBvMFcMgfIdhxu3uBajXKzFCQzZpAfh/Gv4Cg+//0jKfMnFWQNB3uqyPMk3cNVg4OARDEQcBDNSGpwEJAoBAIOYgFJDQ4CEkVA5DiHO3VkxHYmB+QkxnGSQQIcH8FBPOSDdCL5AKmeLo3lICDxkaEgGWYBpHkjN9XTHdMJ8ZWRdCS2gcgpA1w7TkLkKOSp8nUEHOyxIjESZM9WHRgHe6xIzPzq+zT50C0W96siMeN9aA8GRO6ozlBOYg/tXueROhAO5g6SxTwSqoLcgoMkzI3cyFwfELmxGwcDScoMfbVatWccDsZntg9RkqtDb5jtu4LcsE2Iorw5dK+WNyCy12rMNiE5tVq1JxzuhXxlMCdK0/vUeF8V5AYcRHF6V5GDgchgPmEbEMUZyQiQpIIwmJNsB/aDgMj3AzKYEysD+2VUIBXf9ERs5XXXKtIbCNWDGK0iN1GAUD2I0Uy6VJFeQKgeZEsu5KE9l0GBUD3IJhzuFHM5zVw7ktazSGcgVA+yDcfqNwaQtN6j1aeCnLMeyDYchpCcewciF6FMWBNkFw4jSEZtvsGqawUBB2mFwwiSc99AaK9IaxwGkIz3XZrbGkjzg9wdSkasDXD0uSGCYiSvfVWQV6wNcBxytxClSHaODa0umJJ9xn+zPsDh4wfJcHyr6L2572S/P6SCcAM4cEx9/TCFleTVoS0W7RU4vEYZktPeQKS9ooKAo8oYyVB2QvWqIOAAR1UAkld9gdBegSN0jrW2WW2AjFkv4AgV+XaoiZI266gTEDlzl9v5gCN3HFuryL4KQvUARyk4NrZ6g65/gYAjUxwbCwIVhIDjx7FiP5Dnf5CAI3ccm4rCgOoBDnBsHyt2AXnJGgJHYThcjtoC4WvUwFEaDpfh+kVUgy1vyh37GLGWwFEYjh+Kw4DqAQ5wAAQc4OiSl/uA/MKaAkehOKr18YIKAg5w9GixGNDBUSqO1fsZAQQc4NjTZg02vFlObwdH6ThchtsqCPMHOErH8d3BgDUFDnBsz4D5Axzg2JiXJQCZgQMcvmeQnBbOSfM8BQc4fLZYWS2c5vkiUyTgSATk59wWToZIwBE+o21AjnJcOBkhAUdiINkunAyQgIMZJOzCMYwEHACJs3AMIgEHQOIuHENIwAGQNAvHABJwACTtwlGMBBxKgTyW1nIoRAKO9JlbrCDBFo4iJODQkaU1IMEXjgIk4GAG6ZVprIWTEAk4jACZK3ydE/ny+SpTJODQl8U2IEulL/g2UyTg0JlvFof03JCAw1qL1WywGUiiIAGH7swsVpBckIDD8JCudVDPBQk4bGTngcKlkTdhDQk4jKTZTjsPFD4aei9WkIDD2PyxC8iCmcQrEnDYyiI3IJqRgMNevu0EYmBXrxUk4Mi0xfo+xYOkNxJw2M08ZyAakIDD8Pyx2oO1D8gX4280FRJwZFI9XH5q04cZR1JFPlW+Aofp/O8Qx2DHxnaSlpkgyW4RgSP8gL6vxcqlimSHBBzBspTC0BrIY0ZvPgsk4IhXPUqqIFkgAUfc+WMvECk3C5CAo5Dcd60gOVYRc0jAESXu+MeiD5CHTD8QE0jAka56tALSqHJ/cQkScGSeu15AdukCCTgyaq/mhwB5yPwDUoUEHDraq9ZAMm+zVCEBh572qksFcZkW8EElRQKOJJlva6+6Arkr5ANLggQc+qpHJyCibA4ScGSWqRcgkvcFfXBRkIAjLY71i6N8AClhWI+GBBy626vOQETbtLAPMQgScKgYzmdegRTYZgVBAg4VabWOOwORE7qmIAGH4SzaXobd9+7u14V+sAchAYeatF6/vYAUXEV6IwGHvepxSAUpuYp0RgIOm9XjICCFV5HWSMBht3ocWkFKryJ7kYDDdvU4GAhVZDsScNivHj4qiMtVVdbR9b1IwKEyve56Wfv4PzcL4rJ5umEb/LcRjsGhLrOmepwkAyJIvjZPI7YFUZgXm+5YEqvFOqiEERJ6MO+Lw2sFofcmSgfzF4f8gIHnF8TATswP5sGAyOnwtFpEQ975+K5N3xVkdQeUe7YPSdlaVZ4OYg8CvcCLKr+bXhM7Odt3KW1SILRaJGGud93GR0sFWX3X+jXbi0SMOyD41ucPHIR8tfJiZ2w3EiGuaznz/UMHEV74GfMIiZATX3NHVCDyos8qjo+QcLnwOXfEriCruzJesR1JgEz7nMbeNnXMd/LHp9/dTPKGbUo8DuUnIf8Hg5jvRob2KduVeMg8xFCetIKsVZKPzdOYbUx6xs2zL0IM5UkryFrOqnLuFE/84ziJgSNZBZEqMmyeXCU5YpuTjjii/eNap3y3ICGacSQHAhKiGYcKICAhWnGoAQISohGHy0DLJyF7JdxBnxnrglRP5+8lxaGqgjyrJtz8oezMq4i7ck1UkGfVxF1sxbUkZeZeCw61FWStkrgq4u7YOGTdFBF3owVVJ7XW2j+xBokb2j9U3LUx92H8KuRZudkCESRDQTJmLWU5jJ+lHsZNA1mD8rbidPnc5o0LLfOGeSCCxFWRW1ou8y2Vu/vIO+0vtLb46UrL5ZCcstbMZV4FvEQWIP+HcipQ2MtlI9e+b8sDkHbVxO0KnrD+1GZWPe2lMncNUJ3LFmA2YdYASDso7uvg3tB2Jc9Uqobp2z3VOW4Z2i7aKYC0gzKSagKUODCufXwnB0CAAgyAAAUYALEM5bVAYZjvPnzf5Q6jaCDPhvlTwcKlvtuzcCiqp/vgLkp64zXb/jsWB+ScqvJDtXiQ750sMgDZjMVVlVdSXUrD4jA8uGfrxzAAEhfLuMrzKP1SBm5QAMRLG+agHMuz1eriQDxWT18fMGPLAiQ0mJcy5Gsc9N1Q7Y5qfwEEQDSgWbViI6k0VRXnUuG5tEvu+Zs8z2mZAGINTyWt2fNqc7xn8f/zrCosVv8NBISQJPlXgAEAHJoqJw9GeccAAAAASUVORK5CYII=";
            }
            else
            {
                resultImageThumbnail = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAMgAAADICAYAAACtWK6eAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAADA1JREFUeNrsnbtyG0cWhmdQ3sDlKht2sBuwZIOxA0NPQDBSKDJwTOAJRDwBxSeg+ASiYgemQkUEn8Bw4FiwVEo28NKucm2wLnvnUGd2IRK3GXTPdJ/+/qrx0LREoy8f/3P6mmfIi97s7PSLV7d4Bvqtr4qnp1/L9/sVf+S0eG7061nx/KxfT+T7X757N6XW3SunCpyA0NfOv6fvXksfZ6bPtb6ngAMgTcJQOsKeQjGI5KNP1IEEnEkBzQ2tCSCuoDhQIAY1wqJQNVVoXhawTGhlAKnqEgLFY4Wia7zINyUsxXOJuwDIOigOEq+OS2ABkBIMcYgjhaLLr4p7ziKwvEg5DMsThEJAGBbPk6y90abYNCue8+K5SM1V8oTAEBhOcAsnrnJagDIDEBtg9NUthvRvp7pIIfzKDYMxUMcY0Je9aqKOMgGQeEKps4zRqKYlodfYWuiVGwKjq2AQSrUfeo2tJPO5ETieap5B8h1OMn9eQPIUQNrPM55nDNeGKgm3RjHnJ3mkYHQVDPKMePKTUYxhVx4hHAcKB+FUfGGXQHIJILgGMuImeSRwSK7xPa5hyk0OY8hNOhHAIUO3V8BhStKWV9q2OEhNMHrqGn36k2lN1U1mAEJIhSILuToBwjEkpEo25BriIKvhkFGqIf0lacmekxGAfAhGV0OqAf0DZe9XCB+GMBScBwLHFck4WpC877cNSadlOASKH4ADLdBt39A+kp6DaMFJxtE63aiTTJMBBDhQLJDkwIGAJBBAgAPFBkkOHAhIWgZEh3JltKpH+yIHmhXPwyaGgDsNwXEFHMihpC9dad+KG5CMFbnIj/rat+IFRNdWDWhL5EkD7WPxAVJ88OOMhYfIv4ba1+JJ0nU/xxVthxrUvo/9JLkHOCSBkhErhnNRk5IRrYeudyb6CLHYCYjaUNdH0u4UEN2Ez4gVakt91wdB5A7hOMgaGHZDaAMdujqgLncEh9jba0IrFFA+sutipt1ViMVRoCi0fMTJ/MjWgOgYNMeBotB04GJ+JN8SDkIrZDrU2tZBCK2Q6VCrNiA6akVohWIItWr307wmHOzvQDFpltXcP1LXQY6BA0WknvZZ/w7CWisUccJeea1WHQc5AQ4UacJ+4jXE0mXsQ8u1+NGDB8n2oATKPtQ+7M1BTizX3hdnZ9k/Xr3K/vb118nBIWWWsksdGNeJF0CUvIFlOD759tus8+mn2d+/+y4pSKSsUmYpu9SBcUgGVVyk44u8GOH4X6UkBMk8HKUSgOTEKSCW3eMuHClBsgiORCDZ2EU6romzAEcKkKyCIxFINurTa+dBdN7jdWpwzOvP337L/ln82f/89FMycMzr9+LP/jIeW4Rkd928SMcVaVbhsOYkVeEw7iRr+3a+xj1kcuVfKcNhyUnqwJGAk3y+ao3WOgc5Bg4bTrItHIad5HibEOsIOOKHxAUchiE5qgWIrqHvAUfckLiEwygkvVX7RTrW3cM1HDFB4gMOo5AcVUrSrSTnvuCIIXH3CYfRxH1hsr7MQQ6AI14naQoOY05yUCXEegIccULSJBzGIHmyESA6cx7t+bqyp+HjR48a//+GAEkbcJSSOo98P0lf+/5aB4k6vPrj7dvbnEByg5QgaROOMg+TurcWZi0CZC/2UkrCnBIkIcBhZJ3avb6f3wmvTC0tSaHjAIdzfTCadddBBpZKat1JgMOLBqtCrMfWSmsVEuDwpserABlYLLE1SICjBQfRIa6e1VJbgQQ4vKs3P9zbse4eliABjuZdZB6QvRRKHiskwNGo9hYBkszttLFBAhyNq/8BIDr/kdT1zbFAAhwBAJIlerd56JAAR3sqz81KGpCQIQGOMFykBOSblGsiNEiAIwh9Mw9IL/XaCAUS4AhGt0zkGm/9RX2E8du7BAY42teX797lucXD4WKGpA0Bx1J93kk5QQ8x3AKOsBL1DvlHupAAx/o8BEAShQQ4NgfkM+ohLUiAY2N9Rg6SGCTAUT0HQYlAAhzVJYB0qQb7kABHLXUJsRKABDgIsYAEOLyFWMgoJMABIEACHAACJMABIEACHAACJMABIAgBCPpQIewhifkedwABDiABEOAIolGBBECAA0gABDiABECAA0jCBmRKNdiEA0i21lQAuaEe7MIBJFvphhArATiAhBALOIDEW4j1K/WQBhxAUlm/CiAz6iEdOICkkmYAkiAcQFINEHKQBOEAks1yEK4/CAgOrj8IS3L9QTnMO6E6wrjZKeZ73I3plokSkBlwhHGzU6z3uFvMP+YB+RE4wrn2DEiC0I/zgEyBI6y4H0jaT9DlH3n5bykm6jFcmMmlnu0l6PMOkpyLxNLxcJL23CNZQGL7rQwkYQByDRzhhixA0qiuFwEyAY6w43kgaUyTe4AUScksMzwfYiXZBRLvmikL9xzErItYGwkCkmbcYxEgL4EjbDiAxLtergJkAhzhwwEkLTlIEXvJAQ6XwBE+HEDiRZfKwFIHEV0DRxxwAIlz3ev7iwCJ2kE+evAgyaUZIUAidR+7g6wFRIe4op1V/+Pt2+zfr14lBUcIkEidS91HrOn88O4qBxGdx1zSX8bj7PfiN1pKcLQJidS11HnkWtjnO5taDZCED0cbkBiBY2mfXwiIldEs35CEvBy8CUgswXF39Gqdg4heWCi5L0hi2CvhExJDcKzs6/mqv/VmZ+d18epZqIEvzs6yT4rOkgoc83I97G0MDll7tbvsP3bqkpWqk8S4y86lkxiDY20fXwfIM0s1sS0kMW9BdQGJQTjW9vGVgGjicgEkNvZnbwOJUTguliXnmzqI6NRarVSFxNLhBXUgMQrHRn17LSA6uzhJFRKLJ3tUgcQwHJNFM+d1HMSki2wCieVjbzaBxDAcG/fpjQApSJtkRncbLoMkhTOhVkFiHI6J9mk3gFh2kUWQpHRg2iJIjMNRqS/nVX7qm52dq+I1sFprMpn48aNHSZ4mWE4myqpc43CIe+z7AkTguLJce7KnIfJl25R9tfY3Da8qA6KQPC9ewwyh+CTzHqMqf6HOPekSv91Q1ygy3dTJoysDomPH59Q3ikznm8x7uHAQkaxfmVHnKBLNsprrCmsBoutXxtQ7ikTjdWuuXDuIQCI7Di+pexS4LrWvZo0CohqRsKPAE/PRNj9gK0DUtk5pBxSoTuuGVqVyF5/izc7O98XrgPZAgYVWh9v+kI6jD0OohUyFVk4BURsb0S4oEI22Da1cO0g5qvWMtkEt69k2o1ZecpA7+cgPxatPO6EWJOfrPnT5AzsePuQh+QhqKe84dP1DnQOi610OaS/UsA7rrLVqw0HKLbosRUFNaVxlj0erOcidfIS9I8i3Ku/xCAYQhcT0Nl3Uqiptnw0mxFqQtE9pS+RY0yZy3byJkhQu0i1eMvzbo12RA0ky/tDVZGDbDlLOtDP8i1zoti81AUdjDjLnJDKBKDlJl3ZGNeGQU0kaC9nzpksIJCgWOFoBBEhQLHC0BgiQoBjgaCxJX5K4S4H3M05HQcs1axOOVh1kzkm66iSsAEbzmiocrY58dtquBa0AcZIJfQKpJiHAEYSD3HET1m4hr2urogZEIRFAntNPkpRslb0I6QPlIdaSXrMgJ6UwwpWGytnx4MLsPNQaKyDpKSQk7yTjALIClLPidUw/Mik5YCHojXV5DLVIyEVI1ZY6MdSmVuRuxmHZFiRtuBsDHNE4yB03kSNOn+MmUbrGyOWZVQCyHJKuQsJ5wPG4xijURNwcIHdyEwGlRx8MUjMFYxJrAXILrVCA8rR4PSHsCiqckjsBn8ZekNxKi2jYJUPCQ/pnq7rItrjyDED8g9JTUMhPms8zxj5ONwQQf/nJScaZXL4l+cVpzHlGkoDMgdLX/ITQy30odd7mZiYAcR96nWjoRTJfP/m+VMeYpVDgPLUW1mR+qK7So89vJIHhPHu/VyOps83ylFtd85QjXGWlW7ywml8ASDVXEUgeZ4x+CRQvs/e3xCZ/EiaArIZlkICzCAQToACQbcKwEhYrm7emJRQph08A4sddBJQ9hWUQyUefKBTX2fs7NXAJAGkMmr7C0lNwell7o2Mzfa71PbU+TwEgcYPTnXOZr+bA6dYI16bZ/6+PkM7/85w73ACCH/1XgAEAYrUYecqE0N4AAAAASUVORK5CYII=";
            }
            // The result is never empty, because both branches assign a data URI.
            return resultImageThumbnail;
        }
        #endregion Helper Method
    }
}
