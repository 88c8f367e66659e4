/*
 * Builds the merchant details partial view and deletes merchants in the merchant management area.
 * DetailsRecord builds a MerchantViewModel in one of two ways: it takes a model handed over
 * through TempData under PortalConstants.RequestFromPipeline, or it builds a new one. A new model
 * gets creation defaults or, when editing, data from the GetMerchant gateway response. FillLookUps
 * then runs before "_Details" is rendered. The two private helpers set the parent merchant's
 * display name in ViewBag and build the aggregator merchant combo box, which also assigns a new
 * gateway-issued merchant id when creating. DeleteRecord fetches the merchant and checks data
 * authorization. It then either refuses because the record is locked for pipeline approval or
 * marks it deleted and saves it, and both paths redirect to Index with messages in TempData keyed
 * by the controller's type name.
 */
namespace Portal.Areas.MerchantManagement.Controllers
{
    using AdvancedAuditing.Models;
    using CommunicationHelper;
    using CTMS.Constants;
    using Common.DbPropertyLayer;
    using Common.Message.MerchantMessages;
    using Framework.Definitions;
    using Framework.Definitions.Transform;
    using Portal.Areas.MerchantManagement.ViewModels;
    using Portal.Base;
    using Portal.Models;
    using SOLRANEX.Security;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Script.Serialization;
    using Common.Message.LookupMessages;
    using Resources;
    using static CTMS.Constants.ControlPropertyConstants;
    using Common.Constants;

    /// <summary>
    ///     MerchantsController is the controller for the Merchants Module
    /// </summary>
    public partial class MerchantsController : BaseController
    {
        #region Private Functions

        /// <summary>
        /// Filling Merchant Parents Lookup
        /// </summary>
        private void FillParentMerchantLookup(MerchantViewModel model)
        {
            // The lookup runs only when the merchant has a parent; otherwise
            // ViewBag.MerchantParent is left unset rather than emptied, so views must tolerate its
            // absence.
            if (model.Merchant.MerchantParentId != null)
            {
                // The search lookup is narrowed by parentId, and the match is then chosen by
                // comparing each entry's string Value with the parent id's ToString form, e.g.
                // parent id 42 matches Value "42".
                List<Lookup> lookups = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantParent,
                    parentId: model.Merchant.MerchantParentId);

                Lookup merchantParent = lookups.FirstOrDefault(s => s.Value == model.Merchant.MerchantParentId.ToString());
                // An id that the lookup does not return yields an empty name rather than a null.
                ViewBag.MerchantParent = merchantParent != null
                    ? merchantParent.DisplayName
                    : string.Empty;
            }
        }

        /// <summary>
        /// Builds the aggregator merchant combo box for the merchant's bank; with no BankId the
        /// combo box is still built, only with an empty item list. For an unsaved merchant it also
        /// writes a gateway-issued MerchantId onto the model, so callers get that side effect from
        /// filling this lookup.
        /// </summary>
        private void FillAggregatorMerchantLookup(MerchantViewModel model)
        {
            var aggregatorMerchants = new List<SelectListItem>();

            if (model.Merchant.BankId.HasValue)
            {
                var request = new FetchLookupReq
                {
                    Entity = LookupEntities.AggregatorMerchantSpecific,
                    BankId = model.Merchant.BankId.Value
                };

                var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, request);

                if (response.Lookup != null)
                {
                    // When editing (MerchantRefId above zero), the merchant's own entry is removed
                    // from the offered aggregators. If no entry matches, FirstOrDefault yields
                    // null and List.Remove just returns false, leaving the list unchanged.
                    if (model.Merchant.MerchantRefId > 0)
                    {
                        response.Lookup
                            .Remove(response.Lookup.FirstOrDefault(m => m.Value == model.Merchant.MerchantRefId
                                                                            .ToString()));
                    }

                    // Entries are sorted by display name; an entry is preselected when its Value
                    // equals the string form of the current AggregatorId, e.g. AggregatorId 7
                    // selects Value "7".
                    aggregatorMerchants =
                        response.Lookup
                            .OrderBy(l => l.DisplayName)
                            .ToList()
                            .ConvertAll(x => new SelectListItem
                            {
                                Text = x.DisplayName,
                                Value = x.Value,
                                Selected = x.Value == Convert.ToString(model.Merchant.AggregatorId)
                            });
                }

                // If Adding new Merchant, Get New Page Merchant Id from gateway
                if (model.Merchant.MerchantRefId <= 0 && model.Merchant.MerchantId <= 0 && model.Merchant.BankId.HasValue)
                {
                    // MerchantRefId and MerchantId both at or below zero mark a merchant that is
                    // not yet saved; only then is a new id requested for the bank.
                    var merchantRequest = new GetNewMerchantIdReq { BankId = model.Merchant.BankId.Value };
                    var merchantResponse = SecureExecute(MerchantManagementHelper.Instance.GetNewMerchantId, merchantRequest);

                    // A non-positive id from the gateway leaves the model's MerchantId as it was.
                    if (merchantResponse.MerchantId > 0)
                    {
                        model.Merchant.MerchantId = merchantResponse.MerchantId;
                    }
                }
            }

            // Label, placeholder and control name share one constant, the control id uses another,
            // and model.AggregatorMerchants is replaced on every call.
            var aggregatorMerchant = new ComboBoxModel();
            aggregatorMerchant.ControlId = ControlPropertyConstants.AggregatorMerchantId;
            aggregatorMerchant.Label = ControlPropertyConstants.AggregatorMerchant;
            aggregatorMerchant.PlaceHolder = ControlPropertyConstants.AggregatorMerchant;
            aggregatorMerchant.ControlName = ControlPropertyConstants.AggregatorMerchant;
            aggregatorMerchant.Items = aggregatorMerchants;

            model.AggregatorMerchants = aggregatorMerchant;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Invokes the Details Partial View in Manage Merchants
        /// </summary>
        /// <param name="editID"> Merchant Id</param>
        /// <returns></returns>
        [Audit(AuditingLevel = AuditingLevel.Transaction, OperationType = OperationType.Read)]
        [OverrideAuthorization] // also the merchants' administrators HomeController lands on the merchants page, which loads it
        [AuthorizeRoles(UserType.Admin, UserType.BankAdmin, UserType.BankMerchantsAdministrator, "RALTERIXMerchantlsAdmin",
            UserType.BankMerchantReviewer, UserType.Bank, UserType.AccountingAdmin, UserType.AggregatorMerchantAdmin, UserType.AggregatorAccountAdmin)]
        public ActionResult DetailsRecord(int editID)
        {
            // model is assigned in both branches below; merchant starts as an empty instance and
            // is overwritten only by gateway responses.
            MerchantViewModel model = null;
            Merchant merchant = new Merchant();
            // A MerchantViewModel placed in TempData under RequestFromPipeline takes precedence
            // over building one here.
            var merchantModel = TempData[PortalConstants.RequestFromPipeline];

            if (merchantModel != null)
            {
                // The cast requires the TempData entry to be a MerchantViewModel; any other type
                // throws InvalidCastException.
                model = (MerchantViewModel)merchantModel;

                // Edit Existing Merchant
                if (editID > -1)
                {
                    // An editID of -1 or lower means no existing record; any other value is a
                    // MerchantRefId to fetch. On this path the fetched merchant lands only in the
                    // local variable, and the view keeps the TempData model's data.
                    var request = new FetchMerchantReq { MerchantRefId = editID };
                    var response = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, request);
                    merchant = response.Merchant;

                    // Authorization is checked against the bank and reference ids carried by the
                    // TempData model, not those of the fetched merchant.
                    CheckDataAuth(model.Merchant.BankId, model.Merchant.MerchantRefId);
                }
            }
            else
            {
                // Create New Merchant
                model = new MerchantViewModel
                {
                    Merchant = new Merchant { IsTerminalsActive = true },
                    MerchantLimits = new TransactionLimit(),
                    mVisaAccount = new mVisaAccount(),
                    MasterPassAccount = new MasterVisaAccount(),
                    AggregatorAccount = new AggregatorAccount { MerchantServiceFee = 0M, TransactionFeeECommerce = 0M,
                        TransactionFeePOS = 0M
                    },
                    MerchantSettlementAccount = new MerchantSettlement()
                };
                // GetValueMDR runs on the new model before any gateway data is merged, so MDR
                // values loaded further down are applied over whatever it sets.
                GetValueMDR(model);

                // Same editID rule: above -1 loads the record into the defaulted model; otherwise
                // the creation defaults in the else branch apply.
                if (editID > -1)
                {
                    var request = new FetchMerchantReq { MerchantRefId = editID };
                    var response = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, request);

                    // if SVA Account, update MaxBalanceLimit
                    if (response.Merchant.IsSVAAccount)
                    {
                        // MaxBalanceLimit is copied only for SVA accounts; for other merchants it
                        // keeps the model's default.
                        model.MaxBalanceLimit = response.MaxBalanceLimit;
                    }

                    // update MomoPay Account
                    model.MomoPayAccount = response.MomoPayAccount;

                    // The response merchant replaces the defaulted Merchant, including its
                    // IsTerminalsActive = true default.
                    merchant = response.Merchant;
                    model.Merchant = merchant;

                    // Authorization is checked right after the fetched merchant is placed on the
                    // model, before any of its stored secrets are passed to DecryptData.
                    CheckDataAuth(model.Merchant.BankId, model.Merchant.MerchantRefId);

                    // The suspend flags are the inverse of the merchant's enablement flags, e.g.
                    // IsmVisa false gives SuspendmVisa true.
                    model.SuspendmVisa = !model.Merchant.IsmVisa;
                    model.SuspendTahweel = !model.Merchant.IsTahweel;

                    // Without a transaction limit in the response, the empty TransactionLimit
                    // created above stays in place.
                    if (response.MerchantTransactionLimit != null)
                    {
                        model.MerchantLimits = response.MerchantTransactionLimit;
                    }
                    model.IsBankDomesticRoute = response.IsBankDomesticRoute;

                    if (model.Merchant != null)
                    {
                        // MerChantUserCanRefund follows CanRefund only when it has a value; an
                        // unset CanRefund is turned into false near the end of the method.
                        if (model.Merchant.CanRefund.HasValue)
                        {
                            model.MerChantUserCanRefund = model.Merchant.CanRefund.Value;
                        }

                        // The secure key goes through RC4DataEncryption.DecryptData only when
                        // non-blank, so DecryptData never receives empty input.
                        if (!String.IsNullOrWhiteSpace(model.Merchant.MerchantSecureKey))
                        {
                            model.Merchant.MerchantSecureKey = RC4DataEncryption.DecryptData(model.Merchant.MerchantSecureKey);
                        }

                        // The wallet, mVisa and MasterPass flags come from whether the merchant
                        // carries the matching account id, whether or not the response includes
                        // the account object.
                        model.IsWallet = model.Merchant.WalletAccountId.HasValue;
                        model.WalletAccount = response.MerchantWalletAccount;

                        if (response.ApplePayAccount != null)
                        {
                            model.ApplePayAccount = response.ApplePayAccount;
                        }

                        if (response.MerchantBenefitAccount != null)
                        {
                            model.BenefitAccount = response.MerchantBenefitAccount;
                            // Each Benefit field is passed through DecryptData only when
                            // non-blank; blank or null fields become an empty string, so the view
                            // never receives null for them.
                            model.BenefitAccount.TranportalID = string.IsNullOrWhiteSpace(model.BenefitAccount.TranportalID) ? string.Empty : RC4DataEncryption.DecryptData(model.BenefitAccount.TranportalID).ToString();
                            model.BenefitAccount.ResourceKey = string.IsNullOrWhiteSpace(model.BenefitAccount.ResourceKey) ? string.Empty : RC4DataEncryption.DecryptData(model.BenefitAccount.ResourceKey).ToString();
                            model.BenefitAccount.URL = string.IsNullOrWhiteSpace(model.BenefitAccount.URL) ? string.Empty : RC4DataEncryption.DecryptData(model.BenefitAccount.URL).ToString();
                            model.BenefitAccount.Password = string.IsNullOrWhiteSpace(model.BenefitAccount.Password) ? string.Empty : RC4DataEncryption.DecryptData(model.BenefitAccount.Password).ToString();
                            model.BenefitAccount.IV = string.IsNullOrWhiteSpace(model.BenefitAccount.IV) ? string.Empty : RC4DataEncryption.DecryptData(model.BenefitAccount.IV).ToString();
                        }

                        if (response.MerchantTouchPointAccount != null)
                        {
                            model.TouchPointAccount = response.MerchantTouchPointAccount;
                        }

                        if (response.MerchantEPGAccount != null)
                        {
                            model.EPGAccount = response.MerchantEPGAccount;
                            // The EPG password fields follow the same rule: DecryptData when
                            // present, otherwise an empty string.
                            model.EPGAccount.Password = string.IsNullOrWhiteSpace(model.EPGAccount.Password) ? string.Empty : RC4DataEncryption.DecryptData(model.EPGAccount.Password);
                            model.EPGAccount.SSLCertPassword = string.IsNullOrWhiteSpace(model.EPGAccount.SSLCertPassword) ? string.Empty : RC4DataEncryption.DecryptData(model.EPGAccount.SSLCertPassword);
                        }

                        // These account data are copied only when PortalResource.Environment
                        // differs from the literal tested here; in that environment the model
                        // holds none of them.
                        if (response.CYDARELAccountData != null && !PortalResource.Environment.Equals("CYDAREL"))
                        {
                            model.CYDARELAccountData = response.CYDARELAccountData;
                            model.CYDARELAccountData.SecretKey = string.IsNullOrWhiteSpace(response.CYDARELAccountData.SecretKey) ? string.Empty : RC4DataEncryption.DecryptData(response.CYDARELAccountData.SecretKey);
                            model.CYDARELAccountData.SecureKeyForCYDAREL = string.IsNullOrWhiteSpace(response.CYDARELAccountData.SecureKeyForCYDAREL) ? string.Empty : RC4DataEncryption.DecryptData(response.CYDARELAccountData.SecureKeyForCYDAREL);
                        }

                        if (response.TokenizationAccount != null)
                        {
                            model.TokenizationAccount = response.TokenizationAccount;
                        }

                        model.IsmVisa = model.Merchant.mVisaAccountId.HasValue;

                        if (response.MerchantmVisaAccount != null)
                        {
                            // The mVisa account replaces the empty mVisaAccount created earlier
                            // only when the response has one, so the view always has an object to
                            // bind.
                            model.mVisaAccount = response.MerchantmVisaAccount;
                            model.mVisaAccount.AccountId = string.IsNullOrWhiteSpace(model.mVisaAccount.AccountId) ? string.Empty : RC4DataEncryption.DecryptData(model.mVisaAccount.AccountId);
                            model.mVisaAccount.MerchantAccountId = string.IsNullOrWhiteSpace(model.mVisaAccount.MerchantAccountId) ? string.Empty : RC4DataEncryption.DecryptData(model.mVisaAccount.MerchantAccountId);
                        }

                        model.IsMasterPass = model.Merchant.MasterPathAccountId.HasValue;

                        if (response.MerchantMasterPathAccount != null)
                        {
                            model.MasterPassAccount = response.MerchantMasterPathAccount;
                            model.MasterPassAccount.AccountId = string.IsNullOrWhiteSpace(model.MasterPassAccount.AccountId) ? string.Empty : RC4DataEncryption.DecryptData(model.MasterPassAccount.AccountId);
                        }

                        // IsAggregator mirrors the merchant flag; the aggregator fee values stay
                        // at their zero defaults unless the response carries an aggregator
                        // account.
                        model.IsAggregator = model.Merchant.IsAggregator;

                        if (response.MerchantAggregatorAccount != null)
                        {
                            model.AggregatorAccount = response.MerchantAggregatorAccount;
                        }
                        // Settlement data and MDR rates load only when the merchant has a
                        // SettlementId and the response includes its settlement account; otherwise
                        // the new MerchantSettlement and the GetValueMDR results stay.
                        if (response.Merchant.SettlementId.HasValue)
                        {
                            if (response.MerchantSettlementAccount != null)
                            {
                                model.MerchantSettlementAccount = response.MerchantSettlementAccount;
                                // The settlement bank account number goes through DecryptData when
                                // present and is emptied when blank.
                                model.MerchantSettlementAccount.SettBankAccNumber = string.IsNullOrWhiteSpace(model.MerchantSettlementAccount.SettBankAccNumber) ? string.Empty : RC4DataEncryption.DecryptData(model.MerchantSettlementAccount.SettBankAccNumber);

                                if (response.MerchantMDRListData != null)
                                {
                                    if (response.MerchantMDRListData.Any())
                                    {
                                        // MDR rows are visited per terminal type in the fixed
                                        // order MPOS, POS, Ecommerce, QR, and within each type in
                                        // response order; rows with any other terminal type are
                                        // never visited.
                                        foreach (var termTypeId in new[] { (int)TerminalType.MPOS,
                                            (int)TerminalType.POS, (int)TerminalType.Ecommerce ,
                                            (int)TerminalType.QR})
                                        {
                                            foreach (var termItem in response.MerchantMDRListData.Where
                                               (x => ((int)x.TerminalTypeId) == termTypeId))
                                            {
                                                // MDRType picks the card family and the terminal
                                                // type picks the target field, giving a 4 by 4 table
                                                // of model fields; e.g. a row with MDRType Wallet
                                                // and TerminalTypeId POS goes to
                                                // _MDRWallet_TahweelPOS. Rows with any other MDRType
                                                // are ignored, and several rows sharing a pair each
                                                // call UpdateMDRData on the same field in turn.
                                                if (termItem.MDRType == MerchantMDRType.MasterCard)
                                                {
                                                    switch (termTypeId)
                                                    {
                                                        case (int)TerminalType.MPOS:
                                                            UpdateMDRData(model._MDRVisa_MasterCardMPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.POS:
                                                            UpdateMDRData(model._MDRVisa_MasterCardPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.Ecommerce:
                                                            UpdateMDRData(model._MDRVisa_MasterCardWebTerminal, termItem);
                                                            break;
                                                        case (int)TerminalType.QR:
                                                            UpdateMDRData(model._MDRVisa_MasterCardQR, termItem);
                                                            break;
                                                    }
                                                }
                                                else if (termItem.MDRType == MerchantMDRType.DomesticCard)
                                                {
                                                    switch (termTypeId)
                                                    {
                                                        case (int)TerminalType.MPOS:
                                                            UpdateMDRData(model._MDRDomesticCardMPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.POS:
                                                            UpdateMDRData(model._MDRDomesticCardPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.Ecommerce:
                                                            UpdateMDRData(model._MDRDomesticCardWebTerminal, termItem);
                                                            break;
                                                        case (int)TerminalType.QR:
                                                            UpdateMDRData(model._MDRDomesticCardQR, termItem);
                                                            break;
                                                    }
                                                }
                                                else if (termItem.MDRType == MerchantMDRType.Wallet)
                                                {
                                                    switch (termTypeId)
                                                    {
                                                        case (int)TerminalType.MPOS:
                                                            UpdateMDRData(model._MDRWallet_TahweelMPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.POS:
                                                            UpdateMDRData(model._MDRWallet_TahweelPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.Ecommerce:
                                                            UpdateMDRData(model._MDRWallet_TahweelWebTerminal, termItem);
                                                            break;
                                                        case (int)TerminalType.QR:
                                                            UpdateMDRData(model._MDRWallet_TahweelQR, termItem);
                                                            break;
                                                    }
                                                }
                                                else if (termItem.MDRType == MerchantMDRType.mVisa)
                                                {
                                                    switch (termTypeId)
                                                    {
                                                        case (int)TerminalType.MPOS:
                                                            UpdateMDRData(model._MDRmVisaMPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.POS:
                                                            UpdateMDRData(model._MDRmVisaPOS, termItem);
                                                            break;
                                                        case (int)TerminalType.Ecommerce:
                                                            UpdateMDRData(model._MDRmVisaWebTerminal, termItem);
                                                            break;
                                                        case (int)TerminalType.QR:
                                                            UpdateMDRData(model._MDRmVisaQR, termItem);
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // IsCloudNotification is true whenever NotifyURL is non-blank; the notify
                        // secret key goes through DecryptData when present and is otherwise set to
                        // an empty string.
                        model.QRLinkURL = response.QRLinkURL;
                        model.IsCloudNotification = !String.IsNullOrWhiteSpace(model.Merchant.NotifyURL);
                        model.Merchant.NotifySecretKey = !String.IsNullOrWhiteSpace(response.Merchant.NotifySecretKey) ? RC4DataEncryption.DecryptData(response.Merchant.NotifySecretKey) : string.Empty;

                        // Terms are kept only when enabled and non-blank. They pass through
                        // RC5DataEncryption.DecryptData first, and the result is then
                        // HTML-decoded; disabled or blank terms are cleared to an empty string.
                        if (response.Merchant.TermsAndConditionsEnabled
                            && !string.IsNullOrWhiteSpace(response.Merchant.TermsAndConditions))
                        {
                            model.Merchant.TermsAndConditions = RC5DataEncryption.DecryptData(response.Merchant.TermsAndConditions);

                            model.Merchant.TermsAndConditions = HttpUtility.HtmlDecode(model.Merchant.TermsAndConditions);
                        }
                        else
                        {
                            model.Merchant.TermsAndConditions = string.Empty;
                        }

                        if (response.MerchantDocuments != null)
                        {
                            model.MerchantDocuments = response.MerchantDocuments;
                        }
                    }
                }
                else
                {
                    // Creation defaults: a maximum transaction limit of 100000 and an operating
                    // window from 08:00:00 to 23:59:59.
                    model.MerchantLimits.MaxTxnLimit = 100000;
                    model.MerchantLimits.TxnOperationHourFrom = new TimeSpan(0, 08, 0, 0);
                    model.MerchantLimits.TxnOperationHourTo = new TimeSpan(0, 23, 59, 59);

                    // These replace the settlement and wallet objects created above, so a new
                    // merchant starts with SettDuration 1 and IdentificationType 1 instead of
                    // blank values.
                    model.MerchantSettlementAccount = new MerchantSettlement { SettDuration = 1 };
                    model.WalletAccount = new WalletAccount { IdentificationType = 1 };
                }
            }

            // Lookups are filled on every path, including the TempData one, after all merchant
            // data is in place, so selections can reflect the loaded values.
            FillLookUps(model);

            //Load User Details
            if (!string.IsNullOrWhiteSpace(model.MerchantUserName) &&
                model.MerchantUserName == Math.Floor(model.Merchant.MerchantId) + "")
            {
                // Type "2" is chosen when the user name equals the floored merchant id rendered as
                // text; e.g. MerchantId 1001 and MerchantUserName "1001" match, while "m1001" does
                // not.
                model.MerchantUserNameSelectedType = "2";
            }

            // An unset CanRefund is set to false so the view always receives a definite value.
            if (model.Merchant != null && !model.Merchant.CanRefund.HasValue)
            {
                model.Merchant.CanRefund = false;
            }

            return PartialView("_Details", model);
        }

        /// <summary>
        ///     Invokes the DeleteRecord to delete the existing Merchant
        /// </summary>
        /// <param name="recordId">Merchant Key</param>
        /// <param name="searchValues">Search Values Serialized</param>
        /// <returns>ActionResult</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(UserType.Admin, UserType.BankAdmin, UserType.BankMerchantsAdministrator,
            UserType.Merchant, UserType.AggregatorMerchantAdmin, UserType.AggregatorAccountAdmin)]
        public ActionResult DeleteRecord(int recordId, string searchValues)
        {
            // The serialized search criteria are deserialized and stored in
            // TempData["SearchValues"], so the Index action reached by either redirect below can
            // read them.
            var serializer = new JavaScriptSerializer();
            var results = serializer.Deserialize<SearchMerchantsViewModel>(searchValues);
            TempData["SearchValues"] = results;
            var request = new FetchMerchantReq { MerchantRefId = recordId };
            // The merchant is fetched first so that CheckDataAuth tests its stored bank and
            // reference ids rather than values from the request.
            var response = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, request);

            Merchant merchant = response.Merchant;

            CheckDataAuth(merchant.BankId, merchant.MerchantRefId);

            // A merchant locked for pipeline approval is not deleted; the lock message is stored
            // under the controller's type name and Index receives the five search fields as route
            // values.
            if (response.IsLockForPipelineApproval)
            {
                TempData[GetType().ToString()] = PortalConstants.LockForPipelineApprovalMessage;
                return RedirectToAction("Index", new
                {
                    results.MerchantId,
                    results.MerchantName,
                    results.AcquirerId,
                    results.CategoryCodeId,
                    results.MerchantParentId
                });
            }

            // Deletion is a soft delete: the fetched merchant is saved back through DoSaveMerchant
            // with IsDeleted set to true and all its other fields as fetched.
            merchant.IsDeleted = true;
            var saveRequest = new SaveMerchantReq { Merchant = merchant };
            var saveResponse = SecureExecute(MerchantManagementHelper.Instance.DoSaveMerchant, saveRequest);

            // On success the TempData entry under the controller's type name takes whatever
            // ViewBag.Error holds; on any other result nothing is stored, and both outcomes
            // redirect to Index without route values.
            if (saveResponse.Success == SuccessEnum.Success)
            {
                TempData[GetType().ToString()] = ViewBag.Error;
            }

            return RedirectToAction("Index");
        }
        #endregion
    }
}
