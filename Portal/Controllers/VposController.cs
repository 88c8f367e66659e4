/*
 * Serves a card-not-present payment page for PayLink merchants and terminals. Index builds the
 * form, DorreNoCard sends the payment to the PayLink service, and Check3DSecure checks and shows
 * the result of a 3-D Secure challenge. Each action first finds the merchant reference, either
 * straight from a merchant or aggregator user or through the logged-in terminal's primary
 * merchant, and then loads the merchant record. FillVposLookups rebuilds the terminal and
 * notification dropdowns every time the form is shown again. When a challenge is needed,
 * DorreNoCard stores the display amount, masked card and payer name in Session, and Check3DSecure,
 * reached through the ReturnURL, reads them back into the receipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Common.Constants;
using Common.Message.BankMessages;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.TerminalMessages;
using Framework.Definitions;

using Portal.ViewModels;

using CommunicationHelper;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Common.Exceptions;
using Portal.Base;
using Portal.Resources;

namespace Portal.Controllers
{
    /// <summary>
    /// Terminal users take the else branches below, where the merchant comes from the terminal
    /// record rather than from the user's own MerchantRefID.
    /// </summary>
    [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Terminal")]
    public class VposController : BaseController
    {
        /// <summary>
        /// Builds the payment form after checking that both the merchant and its bank allow PayLink
        /// e-commerce; any failed check redirects to Home instead of showing an error.
        /// </summary>
        public ActionResult Index()
        {
            DorreNoCardViewModel model = new DorreNoCardViewModel();
            int merchantRefId = 0;
            int terminalNodeId = 0;
            if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                // A null MerchantRefID becomes 0, which is then sent as the merchant lookup key.
                merchantRefId = CurrentUser.MerchantRefID ?? default(int);
            }
            else
            {
                terminalNodeId = CurrentUser.Profile.TerminalNodeId ?? default(int);
                var terminalRequest = new FetchTerminalReq
                {
                    NodeId = terminalNodeId,
                    IncludeAllowedMerchants = true
                };

                // The terminal is fetched with its allowed merchants so that the primary one can
                // be picked below; only PayLink-type terminals may use this page.
                var terminalResponse = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, terminalRequest);
                if(terminalResponse.Terminal.TerminalTypeId != (int)TerminalType.PayLink)
                {
                    return RedirectToAction("Index", "Home");
                }

                model.TerminalId = terminalResponse.Terminal.TerminalId.ToString("0");
                // The form is bound to the merchant flagged IsPrimary among the terminal's
                // merchants, not to any other allowed merchant.
                merchantRefId = terminalResponse.TerminalMerchants.FirstOrDefault(x => x.IsPrimary).MerchantRefId;
            }

            var request = new FetchMerchantReq { MerchantRefId = merchantRefId };
            var merchantResponse = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, request);

            var fetchBankReq = new FetchBankReq { BankId = merchantResponse.Merchant.BankId.Value };
            var fetchBankRes = SecureExecute(BankManagementHelper.Instance.GetBank, fetchBankReq);

            // The page needs a bank configuration with IsEcommerce, a merchant that is both
            // IsInvoiceCloud and IsPayLink, and PortalResource.Environment equal to Production
            // (case-insensitive); otherwise it redirects to Home.
            if (!(fetchBankRes.BankConfiguration != null
                && fetchBankRes.BankConfiguration.IsEcommerce && merchantResponse.Merchant.IsInvoiceCloud && merchantResponse.Merchant.IsPayLink) ||
                !PortalResource.Environment.Equals(Common.Constants.EnvironmentName.Production.ToString(), StringComparison.InvariantCultureIgnoreCase)
                )
            { return RedirectToAction("Index", "Home"); }

            model.MerchantName = merchantResponse.Merchant.MerchantName;
            
            model.ShowDRAVOLINLogo = merchantResponse.Merchant.IsDRAVOLIN;
            // Going through ToString and ToLower accepts the setting in any letter case, such as
            // "True" or "TRUE".
            model.EnableCVV = PortalResource.EnableCVV.ToString().ToLower() == "true";

            model.MerchantId = merchantResponse.Merchant.MerchantId.ToString("0");
            model.CurrencyCode = merchantResponse.MerchantSettlementAccount.SettCurrency;

            if (!string.IsNullOrWhiteSpace(model.CurrencyCode))
            {
                FetchLookupReq codeReq = new FetchLookupReq { Entity = LookupEntities.Currency };
                FetchLookupRes codeResponse = LookupManagementHelper.Instance.GetLookup(codeReq);
                if (codeResponse != null && codeResponse.Lookup != null && codeResponse.Lookup.Any())
                {
                    // The symbol is the DisplayName of the currency lookup entry whose Value
                    // equals the settlement currency code; it is skipped when the code is blank or
                    // the lookup returns nothing.
                    model.CurrSymbol = codeResponse.Lookup.First(x => x.Value == model.CurrencyCode).DisplayName;
                }
            }

            // Fills the dropdowns, may preselect the only terminal, and copies the merchant name
            // and id into ViewBag.
            FillVposLookups(model);

            return View(model);
        }

        /// <summary>
        /// Handles the posted form; every validation failure returns the _DorreNoCard partial with
        /// refilled lookups, so the client can swap the form in place.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DorreNoCard(DorreNoCardViewModel model)
        {
            // Since the check is Amount < 1, an amount of exactly 1 is accepted.
            var minAmount = 1;
            if (model.Amount < minAmount)
            {
                FillVposLookups(model);
                ModelState.AddModelError("", $"Amount must be > {minAmount}");
                return PartialView("_DorreNoCard", model);
            }

            int merchantRefId = 0;
            int terminalNodeId = 0;
            if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                merchantRefId = CurrentUser.MerchantRefID ?? default(int);

                // A merchant user may pick a terminal, and the posted TerminalId has to match the
                // DisplayName of one of the merchant's terminals; an empty TerminalId skips this
                // check.
                if (!string.IsNullOrWhiteSpace(model.TerminalId))
                {
                    FetchLookupReq terminalsLookUpReq = new FetchLookupReq
                    {
                        MerchantRefId = merchantRefId,
                        Entity = LookupEntities.MerchantsTerminals
                    };
                    FetchLookupRes terminalsResponse = LookupManagementHelper.Instance.GetLookup(terminalsLookUpReq);
                    if (terminalsResponse == null || terminalsResponse.Lookup == null
                        || !terminalsResponse.Lookup.Any(x => x.DisplayName == model.TerminalId))
                    {
                        FillVposLookups(model);
                        ModelState.AddModelError("", "Invalid terminal");
                        return PartialView("_DorreNoCard", model);
                    }
                }
            }
            else
            {
                terminalNodeId = CurrentUser.Profile.TerminalNodeId ?? default(int);
                var terminalRequest = new FetchTerminalReq
                {
                    NodeId = terminalNodeId,
                    IncludeAllowedMerchants = true
                };
                var terminalResponse = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, terminalRequest);
                if (terminalResponse.Terminal.TerminalTypeId != (int)TerminalType.PayLink)
                {
                    return RedirectToAction("Index", "Home");
                }

                // For terminal users any posted TerminalId is replaced by the logged-in terminal's
                // own id.
                model.TerminalId = terminalResponse.Terminal.TerminalId.ToString("0");
                merchantRefId = terminalResponse.TerminalMerchants.FirstOrDefault(x => x.IsPrimary).MerchantRefId;
            }

            var request = new FetchMerchantReq { MerchantRefId = merchantRefId };
            var merchantResponse = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, request);

            var cardExpiration = model.Expiration;
            // Swaps the two parts of the expiry field: characters 5–6 come first, then characters
            // 0–1, so "08 / 26" becomes "2608"; the field must have at least 7 characters or
            // Substring throws.
            cardExpiration = cardExpiration.Substring(5, 2) + cardExpiration.Substring(0, 2);

            // Spaces are removed from the PAN, the amount is converted with BankCurrency and cast
            // to long, and each request gets a fresh GUID as MerchantReference.
            DorreNoCardReq req = new DorreNoCardReq
            {
                PAN = model.CardNumber.Trim().Replace(" ", ""),
                AmountTrxn = (long)AmountConverter.ConvertToPiaster(model.Amount, Convert.ToInt32(CurrentUser.BankCurrency)),
                CardHolderName = model.PayerName,
                CurrencyCodeTrxn = model.CurrencyCode,
                cvv2 = model.CVV,
                DateExpiration = cardExpiration,
                 TerminalId = model.TerminalId,
                 MerchantId = merchantResponse.Merchant.MerchantId.ToString("0"),
                IsWebRequest = true,
                EComIp = RequestHelpers.GetClientIpAddress(Request),
                ReturnURL = Url.Action("Check3DSecure", null, null, Request.Url.Scheme),
                IsNotify = true,
                MerchantReference = Guid.NewGuid().ToString()
            };
            // NotificationId matches the dropdown values set in FillVposLookups: "0" (Email) sends
            // the email address, and any other value sends the phone number for SMS.
            if (model.NotificationId == 0)
            {
                req.email = model.Email;
            }
            else
            {
                // Replace removes every "+2" or "+218" in the number, not only a leading one.
                if (PortalResource.IsLibya.ToLower() == "false")
                    req.MobileNo = model.PhoneNumber.Replace("+2", "");
                else
                    req.MobileNo = model.PhoneNumber.Replace("+218", "");

            }
            var secureKey = RC4DataEncryption.DecryptData(merchantResponse.Merchant.MerchantSecureKey);
            // The hash is generated after every request field, including email or MobileNo, has
            // been set, and before Send, so that the signed data matches what is sent.
            PayLinkServicesHelper.GenerateRequestSecureHash(req, null, secureKey);
            var res = PayLinkServicesHelper.Send<DorreNoCardReq, DorreNoCardRes>(req);
            // A null response counts as a transport failure and shows the form again; a response
            // with Success false shows a failed receipt carrying the service's message.
            if (res == null)
            {
                FillVposLookups(model);
                ModelState.AddModelError("", "An error occurred while processing payment order");
                return PartialView("_DorreNoCard", model);
            }
            else
            {
                if (!res.Success)
                {
                    return PartialView("Receipt",new ReceiptViewModel {
                        Success =false,
                        Message=res.Message
                    });
                }
                else if (res.ChallengeRequired)
                {
                    // Stored for Check3DSecure, which builds its receipt from these Session values
                    // because the 3DS callback does not carry them; the N format uses BankCurrency
                    // as the number of decimals, so "2" gives two decimal places.
                    Session["Amount"] = string.Format("{0} {1:N" + CurrentUser.BankCurrency + "}", model.CurrSymbol, model.Amount);
                    Session["PayerAccount"] = MaskCard(model.CardNumber);
                    Session["PayerName"] = model.PayerName;

                    return PartialView("_3ds", new DorreNoCardThreeDsViewModel
                    {
                        ThreeDsUrl = res.ThreeDSUrl
                    });
                }
                else
                {
                    // Success with no challenge: the receipt is built at once, and TxnDate is the
                    // server's local time, not a time returned by the service.
                    var receiptModel = new ReceiptViewModel
                    {
                        Success = true,
                        Message = res.Message,
 
                        ReferenceNumber = res.NetworkReference,

                        TxnDate = DateTime.Now.ToString("dd-MMM-yyyy hh:mm tt"),
                        SystemReference = Convert.ToString(res.SystemReference),
                        NetworkReference = res.NetworkReference,
                        MerchantReference = res.MerchantReference,
                        Amount = string.Format("{0} {1:N" + CurrentUser.BankCurrency + "}", model.CurrSymbol, model.Amount),
                        PayerAccount = MaskCard(model.CardNumber),
                        PayerName = model.PayerName
                    };

                    return PartialView("Receipt", receiptModel);
                }
            }
        }

        /// <summary>
        /// Target of the ReturnURL built in DorreNoCard. It resolves the merchant in the same way
        /// so it can use that merchant's decrypted secure key to check the callback's hash.
        /// </summary>
        public ActionResult Check3DSecure(CheckThreeDsViewModel model)
        {
            int merchantRefId = 0;
            int terminalNodeId = 0;
            if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                merchantRefId = CurrentUser.MerchantRefID ?? default(int);
            }
            else
            {
                terminalNodeId = CurrentUser.Profile.TerminalNodeId ?? default(int);
                var terminalRequest = new FetchTerminalReq
                {
                    NodeId = terminalNodeId,
                    IncludeAllowedMerchants = true
                };
                var terminalResponse = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, terminalRequest);
                if (terminalResponse.Terminal.TerminalTypeId != (int)TerminalType.PayLink)
                {
                    return RedirectToAction("Index", "Home");
                }
                merchantRefId = terminalResponse.TerminalMerchants.FirstOrDefault(x => x.IsPrimary).MerchantRefId;

            }
            var request = new FetchMerchantReq { MerchantRefId = merchantRefId };
            var merchantResponse = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, request);
            
            var secureKey =RC4DataEncryption.DecryptData( merchantResponse.Merchant.MerchantSecureKey);
            
            var dic = new Dictionary<string, string>();
            string requestSecureHash = "";
            // Every query-string parameter except SecureHash goes into the signed data, so any
            // extra parameter added to the callback URL changes the computed hash.
            foreach (string key in Request.QueryString)
            {
                if (key == "SecureHash")
                {
                    requestSecureHash = Request.QueryString[key];
                }
                else
                {
                    dic.Add(key, Request.QueryString[key]);
                }
            }

            var responseSecurehash = SecureHash.GenerateSecureHash(SecureHashGenerator.ComposeData(dic), secureKey);
            // A mismatch, compared without regard to case, throws instead of showing a receipt, so
            // no result is shown from an unverified callback.
            if(!responseSecurehash.Equals(requestSecureHash,StringComparison.InvariantCultureIgnoreCase))
            {
                throw new SOLRANEXSystemException("Invalid 3DS response Hash");
            }
            // Success is true only when the Success parameter reads "true" in any letter case;
            // Amount, PayerAccount and PayerName come from the Session entries written when the
            // challenge started.
            var model3ds = new ReceiptViewModel
            {
                Success = Boolean.TrueString.Equals(model.Success, StringComparison.InvariantCultureIgnoreCase),
                Message = model.Message,
                 
                ReferenceNumber = model.NetworkReference,

                TxnDate = DateTime.Now.ToString("dd-MMM-yyyy hh:mm tt"),
                SystemReference = Convert.ToString(model.SystemReference),
                NetworkReference = model.NetworkReference,
                MerchantReference = model.MerchantReference,
                Amount = (string)Session["Amount"],
                PayerAccount = (string)Session["PayerAccount"],
                PayerName = (string)Session["PayerName"]
            };
            model3ds.MerchantName = merchantResponse.Merchant.MerchantName;
            model3ds.MerchantId = merchantResponse.Merchant.MerchantId.ToString("0");
            return View("_3dsResult", model3ds);
        }

        /// <summary>
        /// Renders whatever receipt data is bound from the request into the Receipt partial, with
        /// no lookups or checks.
        /// </summary>
        public ActionResult LoadReceipt(ReceiptViewModel model)
        {
            return PartialView("Receipt", model);
        }
        /// <summary>
        /// Called before each render of the form so the dropdowns, which are not posted back, are
        /// rebuilt.
        /// </summary>
        private void FillVposLookups(DorreNoCardViewModel model)
        {
            if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                var merchantId = CurrentUser.MerchantRefID ?? default(int);

                FetchLookupReq terminalsLookUpReq = new FetchLookupReq
                {
                    MerchantRefId = merchantId,
                    Entity = LookupEntities.MerchantsTerminals
                };

                FetchLookupRes terminalsResponse = LookupManagementHelper.Instance.GetLookup(terminalsLookUpReq);
                model.PayLinkTerminalsModelList = new List<SelectListItem>();
                // Each terminal's DisplayName is used as both text and value, which is why
                // DorreNoCard checks the posted TerminalId against DisplayName.
                if (terminalsResponse.Lookup != null && terminalsResponse.Lookup.Any())
                {
                    model.PayLinkTerminalsModelList.AddRange(terminalsResponse.Lookup.ConvertAll(x => new SelectListItem
                    {
                        Text = x.DisplayName,
                        Value = x.DisplayName
                    }));

                    // With two or more terminals an empty-valued placeholder comes first; with
                    // exactly one it is preselected so the user does not have to choose.
                    if (model.PayLinkTerminalsModelList.Count > 1)
                    {
                        SelectListItem item = new SelectListItem
                        {
                            Text = "Select Terminal...",
                            Value = "",
                        };
                        model.PayLinkTerminalsModelList.Insert(0, item);
                    }
                    else
                    {
                        model.TerminalId = model.PayLinkTerminalsModelList.First().Value;
                    }
                }
            }
            else
            {
                // Terminal users see only their own terminal, taken from model.TerminalId, which
                // must already be set.
                model.PayLinkTerminalsModelList = new List<SelectListItem>() { new SelectListItem() { Text = model.TerminalId, Value = model.TerminalId } };
            }
            // The values "0" and "1" are what DorreNoCard reads as NotificationId.
            model.NotificationMethods = new List<SelectListItem>() { new SelectListItem() { Text = "Email", Value = "0" }, new SelectListItem() { Text = "SMS", Value = "1" } };

            ViewBag.MerchantName = model.MerchantName;
            ViewBag.MerchantId = model.MerchantId;
        }
        /// <summary>
        /// Keeps the first 6 and last 4 digits and replaces the rest with X after removing spaces,
        /// so "4111 1111 1111 1111" becomes "411111XXXXXX1111".
        /// </summary>
        public static string MaskCard(string cardNumber)
        {
            if (!string.IsNullOrWhiteSpace(cardNumber))
            {
                cardNumber = cardNumber.Trim().Replace(" ", "");
                var Begin_Length = 6;
                var End_Length = 4;
                var Mask_Length = cardNumber.Length - (Begin_Length + End_Length);
                string mask = string.Empty.PadLeft(Mask_Length, 'X');
                return cardNumber.Remove(Begin_Length, Mask_Length).Insert(Begin_Length, mask);
            }
            // Null, empty or whitespace-only input is returned unchanged.
            return cardNumber;
        }
    }
}
