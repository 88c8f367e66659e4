/*
 * Backs the merchant-management screens with AJAX lookups and one state change: closing a terminal
 * merchant batch, filling dropdowns of merchants, aggregators, cities and offices, checking wallet
 * and mVisa account data, reporting which payment services a bank or aggregator may use, and
 * issuing a random token. Most actions are anti-forgery-checked POSTs that call the helper
 * singletons, usually through SecureExecute, and return JSON to the page script. Every action that
 * takes a bankId replaces it with the bank on the current user's profile when one is set, so a
 * bank-scoped user only reaches their own bank. Most dropdown actions sort by display name, map to
 * SelectListItem and report status as whether the lookup returned a list.
 */
#region

using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BankMessages;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using CommunicationHelper;
using Framework.Definitions;
using Newtonsoft.Json;
using Portal.Areas.MerchantManagement.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Telerik.Web.Mvc;
using System.Drawing.Imaging;
using Portal.Base;
using Portal.Utility;
using PWMS.QRParser;
using CTMS.Constants;
using Resources;

#endregion

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {

        #region Terminal Batch

        /// <summary>
        /// Closes one batch by record id, then sends the browser back to that merchant's batch list
        /// with the user's earlier search filters.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CloseBatch(long recordId, string searchValues)
        {
            var serializer = new JavaScriptSerializer();

            var viewModel = serializer.Deserialize<MerchantBatchesViewModel>(searchValues);

            // TempData lives until the next request reads it, which is the redirect below, so the
            // batch list can reopen with the same filters the user had.
            TempData["BatchSearchValues"] = viewModel;

            var merchantBatchReq = new FetchMerchantBatchReq
            {
                Id = recordId
            };
            // The stored batch is read first because the bank that owns it is only known from this
            // response.
            var merchantBatchRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBatch, merchantBatchReq);
            // Runs before the save, so a user without rights to the batch's bank is stopped before
            // anything is written.
            CheckDataAuth(merchantBatchRes.BankId);
            // A new entity is built rather than editing the fetched one: only Id, BatchId,
            // MerchantRefId and NodeId come from the stored batch, ClosedBy is the fixed text
            // "CTMS" and Status is set to Closed.
            var terminalMerchantsBatch = new Common.DbPropertyLayer.TerminalMerchantBatch
            {
                Id = recordId,
                BatchId = merchantBatchRes.TerminalMerchantBatch.BatchId,
                ClosedBy = "CTMS",
                MerchantRefId = merchantBatchRes.TerminalMerchantBatch.MerchantRefId,
                NodeId = merchantBatchRes.TerminalMerchantBatch.NodeId,
                Status = (int)Common.Constants.BatchStatus.Closed,
            };

            var req = new SaveMerchantBatchReq
            {
                MerchantBatch = terminalMerchantsBatch
            };

            var res = SecureExecute(MerchantManagementHelper.Instance.DoSaveMerchantBatch, req);

            // The merchant for the redirect comes from the stored batch, not from the posted
            // search values.
            return RedirectToAction("FetchMerchantBatchs", new { MerchantRefId = merchantBatchRes.TerminalMerchantBatch.MerchantRefId });
        }



        #endregion


        #region GetBankMerchants

        /// <summary>
        /// Returns a bank's merchants matching searchTxt, plus a freshly issued merchant id for
        /// that bank, as one JSON-encoded string.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(long bankId, string searchTxt)
        {
            if (CurrentUser.Profile.BankId != null)
            { bankId = (long)CurrentUser.Profile.BankId; }

            var bankMerchants = new List<SelectListItem>();
            var valuesAvailable = false;
            // Query for lookup list of bank merchants.
            var lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.BankMerchants, bankId, true, false, "Select...", null, null, null, SupportChannel.All, null, null, null, searchTxt);

            // Fetch lookup results from regular lookup query
            if (lookup != null)
            {
                // Sorted by display name before mapping, so the dropdown is alphabetical; Value is
                // the lookup value as text.
                bankMerchants = lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });

                valuesAvailable = true;

            }

            // A new merchant id is requested on every call, even when the lookup returned null,
            // and is sent back next to the list.
            var merchantRefIdResidReq = new GetNewMerchantIdReq
            {
                BankId = bankId,
            };


            var merchantRefIdResid = SecureExecute(MerchantManagementHelper.Instance.GetNewMerchantId, merchantRefIdResidReq);
            var MerchantId = merchantRefIdResid.MerchantId;

            var result = new
            {
                status = valuesAvailable,
                responseData = bankMerchants,
                MerchantId = MerchantId
            };

            // Data is already a JSON string, so JsonResult encodes it again as a string literal
            // and the client has to parse the result twice; MaxJsonLength is raised so long
            // merchant lists are not rejected.
            return new JsonResult()
            {
                Data = JsonConvert.SerializeObject(result),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        #endregion

        #region GetAllMerchants

        /// <summary>
        /// Merchant search whose scope depends on the caller's user type; status in the reply is
        /// always true.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAllMerchants(string searchTxt)
        {
            var entityItems = new List<SelectListItem>();
            var lookup = new List<Lookup>();

            // Merchant and bank user types search within the profile's bank, and 0 is passed when
            // the profile has no bank.
            if (CurrentUser.UserType == SystemUserType.MerchantAdmin ||
                CurrentUser.UserType == SystemUserType.MerchantUser ||
                CurrentUser.UserType == SystemUserType.BankMerchantReviewer ||
                CurrentUser.UserType == SystemUserType.Bank ||
                CurrentUser.UserType == SystemUserType.BankUser)
            {
                // Query for lookup list of merchants.
                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants, CurrentUser.Profile.BankId ?? 0, true, false, "Select...", null, null, null, SupportChannel.All, null, null, null, searchTxt);
            }
            else if (CurrentUser.UserType == SystemUserType.AggregatorAdmin ||
                    CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                    CurrentUser.UserType == SystemUserType.AggregatorAccountUser)
            {
                // Aggregator user types pass no bank but filter by the profile's merchant ref id,
                // again 0 when it is missing.
                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants,
                    null, true, false, "Select...", null, null, null, SupportChannel.All,
                    CurrentUser.Profile.MerchantRefId ?? 0, null, null, searchTxt);
            }
            else
            {
                // Every other user type searches all merchants with no bank or merchant filter.
                lookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants,
                        null, true, false, "Select...", null, null,
                        null, SupportChannel.All, null, null, null, searchTxt);
            }


            // Keeps the order the lookup returned; unlike the bank merchant list, nothing is
            // sorted here.
            entityItems = lookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();

            var result = new
            {
                status = true,
                responseData = entityItems,
            };

            return new JsonResult()
            {
                Data = JsonConvert.SerializeObject(result),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        #endregion

        #region GetAggregatorMerchants
        /// <summary>
        /// Lists the aggregators of a bank for a dropdown.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAggregatorMerchants(long bankId)
        {
            if (CurrentUser.Profile.BankId != null)
            { bankId = (long)CurrentUser.Profile.BankId; }

            var bankAggregations = new List<SelectListItem>();
            var valuesAvailable = false;

            // Uses the plain GetLookup overload, with no search text, for the bank's aggregators.
            var lookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.BankAggregators, bankId, true, false, "Select...", null, null, null, SupportChannel.All);

            if (lookup != null)
            {
                bankAggregations = lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                valuesAvailable = true;
            }

            // The placeholder is inserted after sorting so it always stays first with an empty
            // value; when the lookup is null the reply holds only this entry and status is false.
            bankAggregations.Insert(0, new SelectListItem { Text = "Select...", Value = "" });

            return Json(new
            {
                status = valuesAvailable,
                responseData = bankAggregations
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Country Cities

        /// <summary>
        /// Fills a city dropdown for the chosen country.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetCountryCities(long countryId)
        {
            var countryCities = new List<SelectListItem>();
            var valuesAvailable = false;
            var request = new FetchLookupReq
            {
                Entity = LookupEntities.BankCity,
                CountryId = countryId
            };

            // This overload takes a request object and runs through SecureExecute, so the list is
            // read from response.Lookup.
            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, request);

            if (response.Lookup != null)
            {
                countryCities = response.Lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                valuesAvailable = true;
            }

            // Same placeholder rule as the aggregator list: first entry, empty value, present even
            // when no cities came back.
            countryCities.Insert(0, new SelectListItem { Text = "Select...", Value = "" });

            return Json(new
            {
                status = valuesAvailable,
                responseData = countryCities
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Issuance Place office

        /// <summary>
        /// Fills the office dropdown for a governorate, following the same request, sort and
        /// placeholder steps as the city list.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetIssuancePlaceOffice(int GovernorateId)
        {
            var Offices = new List<SelectListItem>();
            var valuesAvailable = false;
            var request = new FetchLookupReq
            {
                Entity = LookupEntities.GovernorateOffice,
                GovernorateId = GovernorateId
            };

            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, request);

            if (response.Lookup != null)
            {
                Offices = response.Lookup.OrderBy(l => l.DisplayName).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                valuesAvailable = true;
            }

            Offices.Insert(0, new SelectListItem { Text = "Select...", Value = "" });

            return Json(new
            {
                status = valuesAvailable,
                responseData = Offices
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Check Wallet Number

        /// <summary>
        /// Asks the back end whether a mobile number is a valid wallet and reports status plus any
        /// error text.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckWalletNumber(string MobileNumber)
        {
            var valuesAvailable = false;
            var message = string.Empty;
            // A blank or whitespace number skips the call and returns status false with an empty
            // message.
            if (!string.IsNullOrWhiteSpace(MobileNumber))
            {
                // Every "+2" in the text is removed, for example "+201001234567" becomes
                // "01001234567".
                CheckWalletNumberReq request = new CheckWalletNumberReq
                {
                    MobileNumber = MobileNumber.Replace("+2", string.Empty)
                };
                CheckWalletNumberRes response = MerchantManagementHelper.Instance.CheckWalletNumber(request);
                // Only a Successful result sets status true.
                if (response != null && response.Success == SuccessEnum.Successful)
                {
                    valuesAvailable = true;
                }
                else
                {
                    // A Failure passes on the first error text; a null response or any other
                    // outcome returns false with an empty message.
                    if (response != null && response.Success == SuccessEnum.Failure)
                    {
                        message = response.Errors[0];
                    }
                }
            }
            return Json(new
            {
                status = valuesAvailable,
                message
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region mVisaBinRange

        /// <summary>
        /// Returns the bank's mVisa BIN setting when the bank has mVisa enabled.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetMvisaBank(long bankId)
        {
            if (CurrentUser.Profile.BankId != null)
            { bankId = (long)CurrentUser.Profile.BankId; }

            var bankRequest = new FetchBankReq { BankId = bankId };
            var bankResponse = SecureExecute(BankManagementHelper.Instance.GetBank, bankRequest);
            var msiRiskSetting = string.Empty;
            // The BIN is read only for a positive bank id whose bank and configuration both came
            // back and whose DigQR_IsmVisa flag is set; in every other case it stays empty.
            if (bankId >= 1)
            {
                if (bankResponse?.Bank != null && bankResponse.BankConfiguration != null)
                {
                    if (bankResponse.BankConfiguration.DigQR_IsmVisa)
                    {
                        msiRiskSetting = bankResponse.BankConfiguration.mVisaBin;
                    }
                }
            }

            var valuesAvailable = false;

            // Status is true only when a non-blank BIN was found, so an enabled bank with an empty
            // mVisaBin still reports false.
            if (!string.IsNullOrWhiteSpace(msiRiskSetting))
            {
                valuesAvailable = true;
            }

            return Json(new
            {
                status = valuesAvailable,
                responseData = msiRiskSetting
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the mVisa account id and merchant account id issued for a bank, or a
        /// not-supported message.
        /// </summary>
        public ActionResult GetmVisaAccount(long bankId)
        {
            if (CurrentUser.Profile.BankId != null)
            { bankId = (long)CurrentUser.Profile.BankId; }

            var request = new mVisaAccountReq();
            request.BankId = bankId;

            mVisaAccountRes response = null;

            // For a bank id of 0 or less the service is not called and response stays null.
            if (bankId > 0)
                response = SecureExecute(MerchantManagementHelper.Instance.mVisaAccount, request);

            // The || short-circuits, so response is only dereferenced when bankId is positive and
            // the call above has run.
            if (bankId <= 0 || response.BankNotmVisaBin == true)
                return Json(new
                {
                    status = false,
                    message = "your bank not supported mVisa Account"
                }, JsonRequestBehavior.AllowGet);

            return Json(new
            {
                status = true,
                mvisaaccount = response.AccountId,
                mvisaaccountTerminalId = response.MerchantAccountId
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Asks for a new mVisa account id for a merchant of the bank, optionally tied to an
        /// aggregator.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckValidMvisaAccountIdWithReturnCheckSum(long bankId, string merchantRefId, bool isSetmVisaBinRange, int? aggregatorRefId)
        {

            if (CurrentUser.Profile.BankId != null)
            { bankId = (long)CurrentUser.Profile.BankId; }

            MVisaBinMerchantReq req = new MVisaBinMerchantReq();
            req.BankId = bankId;
            req.IsSetmVisaBinRange = isSetmVisaBinRange;
            req.AggregatorMerchantRefId = aggregatorRefId;
            req.IsMerchant = true;

            // A ref id is only set when the text parses as an int above zero: "15" sets 15, while
            // "abc", "0" or "-5" leave MerchantRefId unset.
            var mRef = 0;
            if (!string.IsNullOrWhiteSpace(merchantRefId))
            {
                if (int.TryParse(merchantRefId, out mRef) && mRef > 0)
                {
                    req.MerchantRefId = mRef;
                }
            }


            var response = MerchantManagementHelper.Instance.MVisaBinMerchant(req);

            // Status is always true here; only the account id from the response varies.
            return Json(new
            {
                status = true,
                mvisaaccount = response.NewmVisaAccountId

            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region CheckSupportedServices

        /// <summary>
        /// Works out which payment services the screen may offer for a bank and, optionally,
        /// narrowed further by an aggregator merchant.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckSupportedServices(long? bankId = null, int? aggregatorId = null)
        {
            // Starting values are what the reply holds when no bank is known; isR2PBulk,
            // isCyberSource, touchPoint, epg, presentment, isApplePay and isTourism begin true and
            // the rest false.
            var mvisa = false;
            var tahweel = false;
            var migs = false;
            var mpgs = false;
            var masterPath = false;
            var invoiceCloud = false;

            var payLink = false;
            var isMeeza = false;
            var isDRAVOLIN = false;
            var isBank = false;
            var isR2PBulk = true;
            var isCyberSource = true;
            var touchPoint = true;

            var epg = true;
            var presentment = true;
            var routeToDomestic = false;
            var isMobileSDK = false;
            var isMerchantApp = false;
            var vposEnabled = false;
            var yallaPay = false;
            var isApplePay = true;
            var isTourism = true;
            var isPayshield = false;
            if (CurrentUser.Profile.BankId != null)
            { bankId = (long)CurrentUser.Profile.BankId; }

            // All bank-driven flags are only recomputed when a positive bank id is known, from the
            // profile or the argument.
            if (bankId != null && bankId > 0)
            {
                var bankReq = new FetchBankReq { BankId = (long)bankId };
                var bankRes = SecureExecute(BankManagementHelper.Instance.GetBank, bankReq);
                var hosts = bankRes.BankHostList;

                // One chained assignment gives epg, migs and mpgs the same value: true when the
                // configuration exists and either the e-commerce or the POS ICS path uses MiGS.
                epg = migs = mpgs = bankRes.BankConfiguration != null
                   && (bankRes.BankConfiguration.Ecommerce_ICS_IsMiGS || bankRes.BankConfiguration.Pos_ICS_IsMiGS);

                // Each QR scheme needs both its own flag and the general IsDigQR switch.
                mvisa = bankRes.BankConfiguration != null && (bankRes.BankConfiguration.DigQR_IsmVisa && bankRes.BankConfiguration.IsDigQR);
                tahweel = bankRes.BankConfiguration != null && (bankRes.BankConfiguration.DigQR_IsTahweel && bankRes.BankConfiguration.IsDigQR);
                masterPath = bankRes.BankConfiguration != null && (bankRes.BankConfiguration.DigQR_IsMasterPath && bankRes.BankConfiguration.IsDigQR);
                invoiceCloud = true;

                // Touch points depend only on whether a points host is configured; a missing
                // configuration gives false.
                touchPoint = bankRes.BankConfiguration?.HostRefIdForPoints != null;

                if (bankRes.BankConfiguration != null)
                {
                    payLink = bankRes.BankConfiguration.IsEcommerce;
                    isMeeza = bankRes.BankConfiguration.IsEcommerce_NPS;
                    isDRAVOLIN = bankRes.BankConfiguration.IsEcommerce_DRAVOLIN;
                    routeToDomestic = bankRes.BankConfiguration.DomesticRoute;
                    isMerchantApp = bankRes.BankConfiguration.IsMerchantApp;
                    isMobileSDK = bankRes.BankConfiguration.IsMobileSDK;
                    // VPOS, Tourism and Payshield are only ever true when the portal's environment
                    // setting matches Production, compared without case; Payshield also needs the
                    // IsLibya setting to read "FALSE".
                    vposEnabled = (PortalResource.Environment.ToUpper() == EnvironmentName.Production.ToString().ToUpper()) && bankRes.BankConfiguration.VPOSEnabled;
                    yallaPay = bankRes.BankConfiguration.YallaPay;
                    // Apple Pay needs the flag plus non-blank domain names, partner merchant name
                    // and EncryptTo value.
                    isApplePay = bankRes.BankConfiguration.IsApplePay && !string.IsNullOrWhiteSpace(bankRes.BankConfiguration.DomainNames) && !string.IsNullOrWhiteSpace(bankRes.BankConfiguration.PartnerMerchantName) && !string.IsNullOrWhiteSpace(bankRes.BankConfiguration.EncryptTo);
                    isTourism = PortalResource.Environment.ToUpper() == EnvironmentName.Production.ToString().ToUpper() && bankRes.BankConfiguration.IsBenefit;
                    isPayshield = PortalResource.Environment.ToUpper() == EnvironmentName.Production.ToString().ToUpper() && PortalResource.IsLibya.ToUpper() == "FALSE" && bankRes.BankConfiguration.IsPayShield;
                    // Replaces the epg value from the chained assignment: now each MiGS flag only
                    // counts together with its matching ICS switch.
                    epg = (bankRes.BankConfiguration.IsEcommerce_ICS && bankRes.BankConfiguration.Ecommerce_ICS_IsMiGS) || (bankRes.BankConfiguration.IsPos_ICS && bankRes.BankConfiguration.Pos_ICS_IsMiGS);
                }
                // Aggregator limits apply only when a positive aggregator id was given and the
                // fetched merchant is marked as an aggregator.
                if (aggregatorId != null && aggregatorId > 0)
                {
                    var merchantReq = new FetchMerchantReq
                    {
                        MerchantRefId = (int)aggregatorId
                    };
                    var aggregatorRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, merchantReq);
                    if (aggregatorRes.Merchant != null && aggregatorRes.Merchant.IsAggregator == true)
                    {
                        // Most bank-level flags are ANDed with the aggregator's own settings, so
                        // an aggregator can narrow a service but never enable one the bank lacks.
                        migs = migs && aggregatorRes.Merchant.IsMIGS;
                        mpgs = mpgs && aggregatorRes.Merchant.IsMPGS;
                        mvisa = mvisa && (aggregatorRes.Merchant.IsmVisa || aggregatorRes.Merchant.mVisaAccountId != null);
                        tahweel = tahweel && (aggregatorRes.Merchant.IsTahweel || aggregatorRes.Merchant.WalletAccountId != null);
                        masterPath = masterPath && aggregatorRes.Merchant.MasterPathAccountId != null;
                        payLink = payLink && aggregatorRes.Merchant.IsPayLink;
                        // Invoice cloud, R2P bulk and presentment are taken from the aggregator
                        // alone rather than combined with the bank value.
                        invoiceCloud = aggregatorRes.Merchant.IsInvoiceCloud;
                        isBank = true;
                        vposEnabled = PortalResource.Environment.ToUpper() == EnvironmentName.Production.ToString().ToUpper() && vposEnabled && aggregatorRes.Merchant.VPOSEnabled;
                        isR2PBulk = aggregatorRes.Merchant.IsR2PBulk;
                        // With an aggregator, the e-commerce path also needs IsCyberSource, while
                        // the POS path does not: a bank with IsPos_ICS and Pos_ICS_IsMiGS set
                        // still yields epg true for an aggregator without CyberSource.
                        epg = bankRes.BankConfiguration != null && ((aggregatorRes.Merchant.IsCyberSource && bankRes.BankConfiguration.IsEcommerce_ICS && bankRes.BankConfiguration.Ecommerce_ICS_IsMiGS) || (bankRes.BankConfiguration.IsPos_ICS && bankRes.BankConfiguration.Pos_ICS_IsMiGS));
                        touchPoint = touchPoint && aggregatorRes.Merchant.IsTouchPoint && aggregatorRes.Merchant.TouchPointAccountId != null;
                        presentment = aggregatorRes.Merchant.IsEPG;
                        isMeeza = isMeeza && aggregatorRes.Merchant.IsMeeza;
                        isDRAVOLIN = isDRAVOLIN && aggregatorRes.Merchant.IsDRAVOLIN;
                    }
                }

            }
            // IsCyberSource is never changed above, so it is returned as true on every path.
            return Json(new
            {
                mVisa = mvisa,
                TahweelMerchant = tahweel,
                MigsMerchant = migs,
                MpgsMerchant = mpgs,
                MasterPathMerchant = masterPath,
                isInvoice = invoiceCloud,
                isPayLink = payLink,
                IsMeeza = isMeeza,
                IsDRAVOLIN = isDRAVOLIN,
                IsBank = isBank,
                RouteToDomestic = routeToDomestic,
                IsR2PBulk = isR2PBulk,
                IsEpg = epg,
                IsTouchPoint = touchPoint,
                HasPresentment = presentment,
                IsMerchantApp = isMerchantApp,
                IsMobileSDK = isMobileSDK,
                VPOS = vposEnabled,
                YallaPay = yallaPay,
                ApplePay = isApplePay,
                Tourism = isTourism,
                IsCyberSource = isCyberSource,
                status = true,
                Payshield = isPayshield

            });

        }

        #endregion

        #region Security
        /// <summary>
        /// Creates a random token, stores it in TempData under "SecureHash" and returns it to the
        /// caller.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateSecureHash()
        {
            // The bytes are the ASCII text of a new GUID, 36 characters in the default format, not
            // raw GUID bytes.
            var randomBytes = Encoding.ASCII.GetBytes(System.Guid.NewGuid().ToString());
            var secureHash = SOLRANEX.Utilities.HexConverter.ByteArrayToString(randomBytes);
            // Held in TempData, so it is only available to a request that reads it before it is
            // cleared.
            TempData["SecureHash"] = secureHash;
            return Json(new
            {
                SecureHash = secureHash,
            });
        }
        #endregion

    }

}
