/*
 * Builds the merchant form that the _Update view renders, either for an existing merchant or for a
 * new one. EditRecord takes one of three paths. It reuses a view model left in TempData under the
 * pipeline key, or fetches the merchant and its bank when editID is zero or more, or fills
 * defaults when editID is negative. On the fetch path it adds the bank's enabled hosts to the
 * stored gateway accounts, decrypts stored credentials and keys for display, and maps MDR rows
 * onto fixed view model properties by card type and terminal type. Every path then shares the
 * lookup filling and the final defaulting steps before the view is returned.
 */
using AdvancedAuditing.Models;
using CommunicationHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BankMessages;
using Common.Message.MerchantMessages;
using CTMS.Constants;
using CTMS.Helper;
using Framework.Definitions.Transform;
using Newtonsoft.Json;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using Portal.Resources;
using Portal.ViewModels;
using Telerik.Web.Mvc;
using SOLRANEX.Security;
using HtmlSanitizationLibrary;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BankMessages = Common.Message.BankMessages;
using MerchantMessages = Common.Message.MerchantMessages;

namespace Portal.Areas.MerchantManagement.Controllers
{
    [AuthorizeRoles(
        PortalRoles.Admin,
        PortalRoles.BankAdmin,
        PortalRoles.BankFinancial,
        PortalRoles.BankMerchantsAdministrator,
        PortalRoles.AccountingAdmin,
        PortalRoles.Merchant,
        PortalRoles.AggregatorAccountAdmin,
        PortalRoles.AggregatorMerchantAdmin,
        PortalRoles.BankMerchantReviewer,
        PortalRoles.Bank
        )]
    public partial class MerchantsController : BaseController
    {
        #region Edit Operation
        /// <summary>
        /// Loads the merchant create/edit form and returns the _Update view. A negative editID
        /// gives a blank form with defaults, and zero or more is used as the merchant reference id
        /// to fetch. The action is audited as a read at level 2. It lists a narrower role set than
        /// the controller's own AuthorizeRoles attribute.
        /// </summary>
        [Audit(AuditingLevel = 2, OperationType = (int)AdvancedAuditing.Enums.AuditingOperationType.Read)]
        [AuthorizeRoles(
            PortalRoles.Admin,
            PortalRoles.BankAdmin,
            PortalRoles.BankMerchantsAdministrator,
            PortalRoles.AccountingAdmin,
            PortalRoles.AggregatorMerchantAdmin,
            PortalRoles.AggregatorAccountAdmin
        )]
        public ActionResult EditRecord(int editID)
        {
            // Clearing ModelState makes the MVC HTML helpers render the values set on the view
            // model below, rather than values bound from the incoming request.
            ModelState.Clear();
            // Runs before TempData is read below.
            CleanTempDataWithoutApproval();
            MerchantViewModel viewModel = null;
            // A view model placed in TempData under this key by another request is shown again as
            // it is, not rebuilt from the service. Reading it through the indexer also marks the
            // entry for removal at the end of the request.
            var getData = TempData[PortalConstants.RequestFromPipeline];
            // Holds the bank fetch result. It stays null unless a bank lookup runs, and the
            // host-list steps below check for that.
            BankMessages.FetchBankRes response = null;

            if (getData != null)
            {

                viewModel = (MerchantViewModel)getData;

                // The cloud notification option shows as on whenever the carried merchant has a
                // non-blank NotifyURL.
                viewModel.IsCloudNotification = viewModel.Merchant != null && !string.IsNullOrWhiteSpace(viewModel.Merchant.NotifyURL);

                /// Validating Bank ID  
                if (editID > -1)
                {
                    // Only a form with an id (editID of zero or more) has a bank and merchant
                    // reference to check access against, so a carried new-merchant form skips this
                    // check.
                    CheckDataAuth(viewModel.Merchant.BankId, viewModel.Merchant.MerchantRefId, null, null);
                }
                if (viewModel.MerchantMDRExpTemplate != null && viewModel.MerchantMDRExpTemplate.Any())
                {
                    // The MDR exception template list reaches the view as a JSON string. When the
                    // list is null or empty, the string property keeps whatever value the carried
                    // view model already had.
                    viewModel.MDRExpMasterData = JsonConvert.SerializeObject(viewModel.MerchantMDRExpTemplate);
                }
                if (viewModel.MerchantMDRExceptional != null && viewModel.MerchantMDRExceptional.Any())
                {
                    // The exceptional MDR rows are handled the same way and are serialized only
                    // when at least one row exists.
                    viewModel.MDRExpDetailsData = JsonConvert.SerializeObject(viewModel.MerchantMDRExceptional);
                }
            }

            else
            {
                // This is a fresh view model for both service-backed paths. Each account
                // sub-object below gets a non-null default, so the view can bind to it even when
                // the merchant has no such account.
                viewModel = new MerchantViewModel();

                /// Object Initialization 
                viewModel.Merchant = new Merchant() { IsTerminalsActive = true };
                viewModel.MerchantLimits = new TransactionLimit();
                viewModel.ApplePayAccount = new ApplePayAccount();
                viewModel.BenefitAccount = new BenefitAccount();
                viewModel.TouchPointAccount = new TouchPointAccount();
                viewModel.EPGAccount = new EPGAccount();
                viewModel.mVisaAccount = new mVisaAccount();
                viewModel.MasterPassAccount = new MasterVisaAccount();
                // Aggregator fees start at zero rather than null, so the fee inputs show 0 on a
                // new form.
                viewModel.AggregatorAccount = new AggregatorAccount() { MerchantServiceFee = 0m, TransactionFeeECommerce = 0m, TransactionFeePOS = 0m };
                viewModel.MerchantSettlementAccount = new MerchantSettlement();

                viewModel.MerchantDocuments = new List<MerchantDocuments>();
                viewModel.NotificationMethod = new List<SelectListItem>();
                // SMS is preselected. The option list is built from each key/value pair of
                // NotificationMethod.MethodData, with the key as the option value and the text as
                // the label.
                viewModel.NotificationId = (int)SMSorEMail.SMS;
                foreach (KeyValuePair<int, string> data in NotificationMethod.MethodData)
                {
                    viewModel.NotificationMethod.Add(new SelectListItem()
                    {
                        Text = data.Value,
                        Value = data.Key.ToString()
                    });
                }

                // Runs after the sub-objects are created and before the fetch path's UpdateMDRData
                // calls, which write into the view model's MDR properties.
                GetValueMDR(viewModel);

                if (editID > -1)
                {
                    /// Data Retrieval   
                    MerchantMessages.FetchMerchantReq request = new MerchantMessages.FetchMerchantReq
                    {
                        MerchantRefId = editID
                    };
                    // The fetch goes through SecureExecute with the merchant service's
                    // GetMerchant. A null response, or one without a Merchant, stops the action
                    // with a business exception, so every later step can read
                    // jsonResponse.Merchant.
                    MerchantMessages.FetchMerchantRes jsonResponse = SecureExecute<MerchantMessages.FetchMerchantReq, MerchantMessages.FetchMerchantRes>(CommunicationHelper.MerchantManagementHelper.Instance.GetMerchant, request);

                    if (jsonResponse == null || jsonResponse.Merchant == null)
                    {
                        throw new SOLRANEXBusinessException("No data found!");
                    }

                    /// Moving From Generic Transform object response To View Model  
                    viewModel.Merchant = jsonResponse.Merchant;
                    // Admin and super admin users load the merchant's own bank, using BankId 0
                    // when the merchant has none. Other users prefer their profile's bank and fall
                    // back to the merchant's. For example, profile BankId 3 with merchant BankId 7
                    // fetches bank 3, and a null profile BankId fetches bank 7. When both are
                    // null, no bank is fetched and response stays null.
                    if (CurrentUser.UserType == SystemUserType.Admin || CurrentUser.UserType == SystemUserType.SupperAdmin)
                    {
                        BankMessages.FetchBankReq bankRequest = new BankMessages.FetchBankReq
                        {
                            BankId = viewModel.Merchant.BankId ?? 0
                        };
                        // The bank response is kept only for its host list, which the MiGS, MPGS
                        // and CyberSource steps below read.
                        response = SecureExecute<BankMessages.FetchBankReq, BankMessages.FetchBankRes>(BankManagementHelper.Instance.GetBank, bankRequest);
                    }
                    else
                    {
                        if (CurrentUser.Profile.BankId != null || viewModel.Merchant.BankId != null)
                        {
                            BankMessages.FetchBankReq bankRequest = new BankMessages.FetchBankReq
                            {
                                BankId = (long)(CurrentUser.Profile.BankId ?? viewModel.Merchant.BankId)
                            };
                            response = SecureExecute<BankMessages.FetchBankReq, BankMessages.FetchBankRes>(BankManagementHelper.Instance.GetBank, bankRequest);
                        }
                    }
                    /// Moving from Sub ObjectTo View Model   
                    if (jsonResponse.MomoPayAccount == null)
                        viewModel.MomoPayAccount = new MomoPayAccount();
                    else
                        viewModel.MomoPayAccount = jsonResponse.MomoPayAccount;

                    if (jsonResponse.TokenizationAccount == null)
                        viewModel.TokenizationAccount = new TokenizationAccount();
                    else
                        viewModel.TokenizationAccount = jsonResponse.TokenizationAccount;

                    viewModel.MiGSAccount = jsonResponse.MerchantMiGSAccount;
                    // Collects the host refs already linked to saved MiGS accounts. Each enabled
                    // bank host in the MiGS message format that is not among them is appended as
                    // an empty account row. For example, saved accounts for host refs 5 and 6 with
                    // enabled MiGS hosts 5, 6 and 8 add one row, for 8. The Select is deferred, so
                    // each Contains check also sees rows appended earlier in the same loop.
                    var migsHostRef = viewModel.MiGSAccount.Select(x => x.HostRefId);
                    if (response != null && response.BankHostList != null && migsHostRef != null)
                    {
                        foreach (var host in response.BankHostList.Where(x => x.IsEnabled && x.CommunicationMessageFormatId == (int)MessageFormatId.MiGS && !migsHostRef.Contains(x.HostRefId)))
                        {
                            // Appended rows carry only the bank, host reference, host id (0 when
                            // it is null) and host name. Their credential fields stay empty until
                            // the decryption step turns them into empty strings.
                            viewModel.MiGSAccount.Add(new MiGSAccountVM() { BankId = host.BankId, HostRefId = host.HostRefId, BankHostId = host.Id ?? 0, HostName = host.HostName });
                        }
                    }

                    // The same merge runs for MPGS hosts, and the rows it appends are marked as
                    // not sub-merchant.
                    viewModel.MPGSAccount = jsonResponse.MerchantMPGSAccount;
                    var mpgsHostRef = viewModel.MPGSAccount.Select(x => x.HostRefId);
                    if (response != null && response.BankHostList != null && mpgsHostRef != null)
                    {
                        foreach (var host in response.BankHostList.Where(x => x.IsEnabled && x.CommunicationMessageFormatId == (int)MessageFormatId.MPGS && !mpgsHostRef.Contains(x.HostRefId)))
                        {
                            viewModel.MPGSAccount.Add(new MPGSAccountVM() { BankId = host.BankId, HostRefId = host.HostRefId, BankHostId = host.Id ?? 0, HostName = host.HostName, IsSubMerchant = false });
                        }
                    }

                    // The same merge runs for CyberSource hosts, using that gateway's message
                    // format id.
                    viewModel.CyberSourceAccount = jsonResponse.MerchantCyberSourceAccount;
                    var cyberSourceHostRef = viewModel.CyberSourceAccount.Select(x => x.HostRefId);
                    if (response != null && response.BankHostList != null && cyberSourceHostRef != null)
                    {
                        foreach (var host in response.BankHostList.Where(x => x.IsEnabled && x.CommunicationMessageFormatId == (int)MessageFormatId.CyberSource && !cyberSourceHostRef.Contains(x.HostRefId)))
                        {
                            viewModel.CyberSourceAccount.Add(new CyberSourceAccountVM() { BankId = host.BankId, HostRefId = host.HostRefId, BankHostId = host.Id ?? 0, HostName = host.HostName });
                        }
                    }
                    // Copies these presentment, app, SDK, settlement and creditor values from the
                    // fetched merchant onto the view model's merchant.
                    viewModel.Merchant.IsPresentment = jsonResponse.Merchant.IsPresentment;
                    viewModel.Merchant.IsMerchantApp = jsonResponse.Merchant.IsMerchantApp;
                    viewModel.Merchant.IsMobileSDK = jsonResponse.Merchant.IsMobileSDK;

                    viewModel.Merchant.IsManualSettlement = jsonResponse.Merchant.IsManualSettlement;
                    viewModel.Merchant.SubMerchnatSettledTypeId = jsonResponse.Merchant.SubMerchnatSettledTypeId;
                    viewModel.Merchant.CreditorAccountNumber = jsonResponse.Merchant.CreditorAccountNumber;
                    viewModel.Merchant.CreditorBank = jsonResponse.Merchant.CreditorBank;
                    viewModel.IsBankYallaPay = jsonResponse.IsBankYallaPay;

                    // A null IsBankMDRExp from the service is shown as false.
                    viewModel.IsBankMDRExp = jsonResponse.IsBankMDRExp ?? false;
                    // Checks the signed-in user's access against the fetched merchant's bank and
                    // reference id. This runs before any stored credential below is decrypted.
                    CheckDataAuth(viewModel.Merchant.BankId, viewModel.Merchant.MerchantRefId, null, null);
                    viewModel.MerchantDocuments = jsonResponse.MerchantDocuments;
                    // The suspend flags are the inverse of the merchant's mVisa and Tahweel
                    // switches.
                    viewModel.SuspendmVisa = !viewModel.Merchant.IsmVisa;
                    viewModel.SuspendTahweel = !viewModel.Merchant.IsTahweel;
                    if (!string.IsNullOrWhiteSpace(viewModel.Merchant.MerchantSecureKey))
                    {
                        // The stored secure key is decrypted for display. The plain value is also
                        // put in TempData under "SecureHash", where a later request can read it. A
                        // blank key skips both steps.
                        viewModel.Merchant.MerchantSecureKey = RC4DataEncryption.DecryptData(viewModel.Merchant.MerchantSecureKey);
                        TempData["SecureHash"] = viewModel.Merchant.MerchantSecureKey;
                    }

                    viewModel.IsBankDomesticRoute = jsonResponse.IsBankDomesticRoute;
                    //Setting Transaction Limits:   
                    if (jsonResponse.MerchantTransactionLimit != null)
                    {
                        // Stored limits replace the empty TransactionLimit created above only when
                        // the service returned them. Otherwise that empty object stays.
                        viewModel.MerchantLimits = jsonResponse.MerchantTransactionLimit;
                    }

                    if (viewModel.Merchant != null)
                    {
                        if (jsonResponse.Merchant.IsSVAAccount)
                        {
                            // Max balance is copied only for SVA merchants; others keep the view
                            // model's default.
                            viewModel.MaxBalanceLimit = jsonResponse.MaxBalanceLimit;
                        }
                        if (viewModel.Merchant.CanRefund.HasValue)
                        {
                            // A null CanRefund leaves MerChantUserCanRefund untouched. The
                            // merchant's own CanRefund is forced to false near the end when it is
                            // still null.
                            viewModel.MerChantUserCanRefund = (bool)viewModel.Merchant.CanRefund;
                        }

                        /// Moving From Generic Transform object response To View Model        
                        viewModel.IsWallet = viewModel.Merchant.IsTahweel == true
                            || viewModel.Merchant.WalletAccountId != null;
                        // The wallet account is taken as returned, including null, with no
                        // fallback object.
                        viewModel.WalletAccount = jsonResponse.MerchantWalletAccount;
                        #region MiGS Account 
                        if (viewModel.MiGSAccount != null && viewModel.MiGSAccount.Any() && viewModel.MiGSAccount.Count > 0)
                        {
                            foreach (var item in viewModel.MiGSAccount)
                            {
                                // Each stored MiGS credential is decrypted with RC4DataEncryption.
                                // A null or blank value becomes an empty string, so host rows
                                // appended above show empty fields rather than nulls.
                                item.AMAMerchantId = !string.IsNullOrWhiteSpace(item.AMAMerchantId) ? (RC4DataEncryption.DecryptData(item.AMAMerchantId)) : string.Empty;
                                item.AMAUser = !string.IsNullOrWhiteSpace(item.AMAUser) ? (RC4DataEncryption.DecryptData(item.AMAUser)) : string.Empty;
                                item.AMAPassword = !string.IsNullOrWhiteSpace(item.AMAPassword) ? (RC4DataEncryption.DecryptData(item.AMAPassword)) : string.Empty;
                                item.AMAAccessCode = !string.IsNullOrWhiteSpace(item.AMAAccessCode) ? (RC4DataEncryption.DecryptData(item.AMAAccessCode)) : string.Empty;
                                item.AMASecretHashKey = !string.IsNullOrWhiteSpace(item.AMASecretHashKey) ? (RC4DataEncryption.DecryptData(item.AMASecretHashKey)) : string.Empty;
                            }
                        }
                        #endregion
                        #region MPGS Account
                        if (viewModel.MPGSAccount != null && viewModel.MPGSAccount.Any() && viewModel.MPGSAccount.Count > 0)
                        {
                            foreach (var item in viewModel.MPGSAccount)
                            {
                                // The MPGS user name, merchant name, password and URL are
                                // decrypted the same way.
                                item.UserName = !string.IsNullOrWhiteSpace(item.UserName) ? (RC4DataEncryption.DecryptData(item.UserName)) : string.Empty;
                                item.MerchantName = !string.IsNullOrWhiteSpace(item.MerchantName) ? (RC4DataEncryption.DecryptData(item.MerchantName)) : string.Empty;
                                item.Password = !string.IsNullOrWhiteSpace(item.Password) ? (RC4DataEncryption.DecryptData(item.Password)) : string.Empty;
                                item.URL = !string.IsNullOrWhiteSpace(item.URL) ? (RC4DataEncryption.DecryptData(item.URL)) : string.Empty;
                                // A null IsSubMerchant is shown as false.
                                item.IsSubMerchant = item.IsSubMerchant == null ? false : item.IsSubMerchant;
                            }
                        }
                        #endregion
                        #region CyberSource Account
                        if (viewModel.CyberSourceAccount != null && viewModel.CyberSourceAccount.Any() && viewModel.CyberSourceAccount.Count > 0)
                        {
                            foreach (var item in viewModel.CyberSourceAccount)
                            {
                                // The CyberSource key id, merchant id and secret key are
                                // decrypted, and blank values become empty strings.
                                item.KeyId = !string.IsNullOrWhiteSpace(item.KeyId) ? (RC4DataEncryption.DecryptData(item.KeyId)) : string.Empty;
                                item.MerchantId = !string.IsNullOrWhiteSpace(item.MerchantId) ? (RC4DataEncryption.DecryptData(item.MerchantId)) : string.Empty;
                                item.SecretKey = !string.IsNullOrWhiteSpace(item.SecretKey) ? (RC4DataEncryption.DecryptData(item.SecretKey)) : string.Empty;
                            }
                        }
                        #endregion
                        #region ApplePay Account
                        if (jsonResponse.ApplePayAccount != null)
                        {
                            // The Apple Pay account replaces the default object only when present.
                            // Like TouchPoint below, it needs no decryption.
                            viewModel.ApplePayAccount = jsonResponse.ApplePayAccount;
                        }
                        #endregion
                        #region BenefitAccount
                        if (jsonResponse.MerchantBenefitAccount != null)
                        {
                            viewModel.BenefitAccount = jsonResponse.MerchantBenefitAccount;
                            // Each Benefit field is decrypted only when non-blank; otherwise it is
                            // set to an empty string.
                            viewModel.BenefitAccount.TranportalID = !string.IsNullOrWhiteSpace(viewModel.BenefitAccount.TranportalID) ? (RC4DataEncryption.DecryptData(viewModel.BenefitAccount.TranportalID)).ToString() : string.Empty;
                            viewModel.BenefitAccount.ResourceKey = !string.IsNullOrWhiteSpace(viewModel.BenefitAccount.ResourceKey) ? (RC4DataEncryption.DecryptData(viewModel.BenefitAccount.ResourceKey)).ToString() : string.Empty;
                            viewModel.BenefitAccount.URL = !string.IsNullOrWhiteSpace(viewModel.BenefitAccount.URL) ? (RC4DataEncryption.DecryptData(viewModel.BenefitAccount.URL)).ToString() : string.Empty;
                            viewModel.BenefitAccount.Password = !string.IsNullOrWhiteSpace(viewModel.BenefitAccount.Password) ? (RC4DataEncryption.DecryptData(viewModel.BenefitAccount.Password)).ToString() : string.Empty;
                            viewModel.BenefitAccount.IV = !string.IsNullOrWhiteSpace(viewModel.BenefitAccount.IV) ? (RC4DataEncryption.DecryptData(viewModel.BenefitAccount.IV)).ToString() : string.Empty;
                        }
                        #endregion
                        #region TouchPoint Account
                        if (jsonResponse.MerchantTouchPointAccount != null)
                        {
                            viewModel.TouchPointAccount = jsonResponse.MerchantTouchPointAccount;
                        }
                        #endregion
                        #region EPG Account
                        if (jsonResponse.MerchantEPGAccount != null)
                        {
                            viewModel.EPGAccount = jsonResponse.MerchantEPGAccount;
                            // Only the EPG password and SSL certificate password are stored
                            // encrypted and decrypted here. Other EPG fields are shown as
                            // returned.
                            viewModel.EPGAccount.Password = !string.IsNullOrWhiteSpace(viewModel.EPGAccount.Password) ? (RC4DataEncryption.DecryptData(viewModel.EPGAccount.Password)).ToString() : string.Empty; ;
                            viewModel.EPGAccount.SSLCertPassword = !string.IsNullOrWhiteSpace(viewModel.EPGAccount.SSLCertPassword) ? (RC4DataEncryption.DecryptData(viewModel.EPGAccount.SSLCertPassword)).ToString() : string.Empty;
                        }

                        #endregion

                        #region CYDAREL Account data
                        // CYDAREL account data is loaded, and its two keys decrypted, only when
                        // the service returned it and PortalResource.Environment is not equal to
                        // "CYDAREL". That Equals comparison is case-sensitive.
                        if (jsonResponse.CYDARELAccountData != null && !PortalResource.Environment.Equals("CYDAREL"))
                        {
                            viewModel.CYDARELAccountData = jsonResponse.CYDARELAccountData;
                            viewModel.CYDARELAccountData.SecretKey = !string.IsNullOrWhiteSpace(jsonResponse.CYDARELAccountData.SecretKey) ? RC4DataEncryption.DecryptData(jsonResponse.CYDARELAccountData.SecretKey) : string.Empty;
                            viewModel.CYDARELAccountData.SecureKeyForCYDAREL = !string.IsNullOrWhiteSpace(jsonResponse.CYDARELAccountData.SecureKeyForCYDAREL) ? RC4DataEncryption.DecryptData(jsonResponse.CYDARELAccountData.SecureKeyForCYDAREL) : string.Empty;
                        }
                        #endregion

                        #region mVisa Account
                        // mVisa shows as enabled when its flag is true or when an mVisa account id
                        // exists, even if the flag is off.
                        viewModel.IsmVisa = viewModel.Merchant.IsmVisa == true ||
                            viewModel.Merchant.mVisaAccountId != null;
                        if (jsonResponse.MerchantmVisaAccount != null)
                        {
                            viewModel.mVisaAccount = jsonResponse.MerchantmVisaAccount;
                            // Both mVisa account ids are decrypted, and blanks become empty
                            // strings.
                            viewModel.mVisaAccount.AccountId = !string.IsNullOrWhiteSpace(viewModel.mVisaAccount.AccountId) ? (RC4DataEncryption.DecryptData(viewModel.mVisaAccount.AccountId)) : string.Empty;
                            viewModel.mVisaAccount.MerchantAccountId = !string.IsNullOrWhiteSpace(viewModel.mVisaAccount.MerchantAccountId) ? (RC4DataEncryption.DecryptData(viewModel.mVisaAccount.MerchantAccountId)) : string.Empty;
                        }
                        #endregion
                        /// MasterPass Account
                        viewModel.IsMasterPass = viewModel.Merchant.MasterPathAccountId != null;
                        // The MasterPass account replaces the default only when present, and its
                        // account id is decrypted.
                        if (jsonResponse.MerchantMasterPathAccount != null)
                        {
                            viewModel.MasterPassAccount = jsonResponse.MerchantMasterPathAccount;
                            viewModel.MasterPassAccount.AccountId = !string.IsNullOrWhiteSpace(viewModel.MasterPassAccount.AccountId) ? (RC4DataEncryption.DecryptData(viewModel.MasterPassAccount.AccountId)) : string.Empty;
                        }

                        /// Aggregator Account 
                        viewModel.IsAggregator = viewModel.Merchant.IsAggregator;
                        // The aggregator account replaces the zero-fee default only when the
                        // service returned one.
                        if (jsonResponse.MerchantAggregatorAccount != null)
                        {
                            viewModel.AggregatorAccount = jsonResponse.MerchantAggregatorAccount;
                        }

                        /// Terms And Condition 
                        if (viewModel.Merchant.TermsAndConditionsEnabled && !string.IsNullOrWhiteSpace(viewModel.Merchant.TermsAndConditions))
                        {
                            // Terms are decrypted with RC5DataEncryption, unlike the RC4 fields
                            // elsewhere, and then HTML-decoded for the editor. When terms are
                            // disabled or blank, the default text from
                            // FillDefaultTermsAndConditions replaces them.
                            viewModel.Merchant.TermsAndConditions = RC5DataEncryption.DecryptData(jsonResponse.Merchant.TermsAndConditions);
                            viewModel.Merchant.TermsAndConditions = System.Web.HttpUtility.HtmlDecode(viewModel.Merchant.TermsAndConditions);
                        }
                        else
                            viewModel.Merchant.TermsAndConditions = FillDefaultTermsAndConditions();

                        // The settlement account and the MDR values load only when the merchant
                        // has a SettlementId and the service returned the settlement account.
                        // Otherwise no MDR property is written here.
                        if (jsonResponse.Merchant.SettlementId != null && jsonResponse.MerchantSettlementAccount != null)
                        {
                            viewModel.MerchantSettlementAccount = jsonResponse.MerchantSettlementAccount;
                            // The settlement bank account number is decrypted, and a blank value
                            // becomes an empty string.
                            viewModel.MerchantSettlementAccount.SettBankAccNumber = !string.IsNullOrWhiteSpace(viewModel.MerchantSettlementAccount.SettBankAccNumber) ? (RC4DataEncryption.DecryptData(viewModel.MerchantSettlementAccount.SettBankAccNumber)).ToString() : string.Empty;
                            if ((jsonResponse.MerchantMDRListData != null && jsonResponse.MerchantMDRListData.Any()))
                            {
                                int[] termTypeIds;
                                // The environment name is compared case-insensitively with the Dev
                                // name. Dev adds the two VPOS terminal types to the four that
                                // every environment maps.
                                if (PortalResource.Environment.ToUpper() == EnvironmentName.Dev.ToString().ToUpper())
                                {
                                    termTypeIds = new int[] { (int)MerchantTerminalType.Mpos, (int)MerchantTerminalType.Pos, (int)MerchantTerminalType.WebTerminal, (int)MerchantTerminalType.QR, (int)MerchantTerminalType.VPOSCardPresent, (int)MerchantTerminalType.VPOSCardNotPresent };
                                }
                                else
                                {
                                    termTypeIds = new int[] { (int)MerchantTerminalType.Mpos, (int)MerchantTerminalType.Pos, (int)MerchantTerminalType.WebTerminal, (int)MerchantTerminalType.QR };
                                }
                                // Each row is routed by terminal type (outer loop) and card type
                                // (MDRType) to one view model property. Rows whose TerminalTypeId
                                // is not in termTypeIds are never visited. Wallet and mVisa rows
                                // have no VPOS targets, so those rows are dropped. If several rows
                                // share a pair, each is passed to UpdateMDRData in list order.
                                foreach (var termTypeId in termTypeIds)
                                {
                                    foreach (var mdrItem in jsonResponse.MerchantMDRListData.Where(x => x.TerminalTypeId == termTypeId))
                                    {
                                        // Visa/Mastercard rows have a target for all six terminal
                                        // types.
                                        if (mdrItem.MDRType == (int)PaymentCardType.Visa_Master)
                                        {
                                            switch (termTypeId)
                                            {
                                                case (int)MerchantTerminalType.Mpos:
                                                    UpdateMDRData(viewModel._MDRVisa_MasterCardMPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.Pos:
                                                    UpdateMDRData(viewModel._MDRVisa_MasterCardPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.WebTerminal:
                                                    UpdateMDRData(viewModel._MDRVisa_MasterCardWebTerminal, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.QR:
                                                    UpdateMDRData(viewModel._MDRVisa_MasterCardQR, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.VPOSCardPresent:
                                                    UpdateMDRData(viewModel._MDRVisa_MasterCardVPOSCardPresent, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.VPOSCardNotPresent:
                                                    UpdateMDRData(viewModel._MDRVisa_MasterCardVPOSCardNotPresent, mdrItem);
                                                    break;
                                            }
                                        }
                                        else if (mdrItem.MDRType == (int)PaymentCardType.Domestic)
                                        {
                                            switch (termTypeId)
                                            {
                                                case (int)MerchantTerminalType.Mpos:
                                                    UpdateMDRData(viewModel._MDRDomesticCardMPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.Pos:
                                                    UpdateMDRData(viewModel._MDRDomesticCardPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.WebTerminal:
                                                    UpdateMDRData(viewModel._MDRDomesticCardWebTerminal, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.QR:
                                                    UpdateMDRData(viewModel._MDRDomesticCardQR, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.VPOSCardPresent:
                                                    UpdateMDRData(viewModel._MDRDomesticCardVPOSCardPresent, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.VPOSCardNotPresent:
                                                    UpdateMDRData(viewModel._MDRDomesticCardVPOSCardNotPresent, mdrItem);
                                                    break;
                                            }
                                        }
                                        else if (mdrItem.MDRType == (int)PaymentCardType.Wallet)
                                        {
                                            // Wallet rows map only to MPOS, POS, web terminal and
                                            // QR.
                                            switch (termTypeId)
                                            {
                                                case (int)MerchantTerminalType.Mpos:
                                                    UpdateMDRData(viewModel._MDRWallet_TahweelMPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.Pos:
                                                    UpdateMDRData(viewModel._MDRWallet_TahweelPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.WebTerminal:
                                                    UpdateMDRData(viewModel._MDRWallet_TahweelWebTerminal, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.QR:
                                                    UpdateMDRData(viewModel._MDRWallet_TahweelQR, mdrItem);
                                                    break;
                                            }
                                        }
                                        else if (mdrItem.MDRType == (int)PaymentCardType.MVisa)
                                        {
                                            // mVisa rows map to the same four terminal types as
                                            // wallet rows.
                                            switch (termTypeId)
                                            {
                                                case (int)MerchantTerminalType.Mpos:
                                                    UpdateMDRData(viewModel._MDRmVisaMPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.Pos:
                                                    UpdateMDRData(viewModel._MDRmVisaPOS, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.WebTerminal:
                                                    UpdateMDRData(viewModel._MDRmVisaWebTerminal, mdrItem);
                                                    break;
                                                case (int)MerchantTerminalType.QR:
                                                    UpdateMDRData(viewModel._MDRmVisaQR, mdrItem);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // SubMerchantIds arrives as one comma-separated string, so "12,15" becomes
                        // the array "12", "15".
                        viewModel.SubMerchantIds = jsonResponse.SubMerchantIds.Split(',');

                        // The cloud notification flag is recomputed from the fetched NotifyURL,
                        // and the notify secret is decrypted when non-blank.
                        viewModel.IsCloudNotification = !string.IsNullOrWhiteSpace(viewModel.Merchant.NotifyURL);
                        viewModel.Merchant.NotifySecretKey = !string.IsNullOrWhiteSpace(jsonResponse.Merchant.NotifySecretKey) ? RC4DataEncryption.DecryptData(jsonResponse.Merchant.NotifySecretKey) : string.Empty;

                        // The template lookup is keyed by the merchant's settlement id, which is
                        // null when the merchant has none.
                        MerchantMessages.FetchMerchantMDRTemplateReq merchantMDRTemplateRequest = new MerchantMessages.FetchMerchantMDRTemplateReq
                        {
                            MerchantSettlementId = viewModel.Merchant.SettlementId == null ? null : (long?)viewModel.Merchant.SettlementId
                        };
                        MerchantMessages.FetchMerchantMDRTemplateRes merchantMDRTemplateJsonResponse = FetchMerchantMDRTemplate(merchantMDRTemplateRequest);

                        if (merchantMDRTemplateJsonResponse != null)
                        {
                            // Both template lists are stored as JSON strings for the view whenever
                            // a template response came back.
                            viewModel.MDRExpMasterData = JsonConvert.SerializeObject(merchantMDRTemplateJsonResponse.MerchantMDRExpTemplate);
                            viewModel.MDRExpDetailsData = JsonConvert.SerializeObject(merchantMDRTemplateJsonResponse.MerchantMDRExceptional);
                        }
                    }
                }
                else
                {
                    // On a new form the bank is fetched by the user's profile BankId, and its host
                    // list seeds the gateway rows below.
                    if (CurrentUser.Profile.BankId != null || viewModel.Merchant.BankId != null)
                    {
                        BankMessages.FetchBankReq bankRequest = new BankMessages.FetchBankReq
                        {
                            BankId = (long)CurrentUser.Profile.BankId
                        };
                        response = SecureExecute<BankMessages.FetchBankReq, BankMessages.FetchBankRes>(BankManagementHelper.Instance.GetBank, bankRequest);
                    }

                    #region TransactionLimitObjections         
                    // Defaults for a new merchant are a maximum transaction limit of 100000 and
                    // operating hours from 08:00:00 to 23:59:59.
                    viewModel.MerchantLimits.MaxTxnLimit = 100000;
                    viewModel.MerchantLimits.TxnOperationHourFrom = new TimeSpan(00, 08, 00, 00);
                    viewModel.MerchantLimits.TxnOperationHourTo = new TimeSpan(00, 23, 59, 59);
                    #endregion

                    #region MerchantSettlement
                    viewModel.MerchantSettlementAccount = new MerchantSettlement();
                    // The settlement duration defaults to 1.
                    viewModel.MerchantSettlementAccount.SettDuration = 1;
                    #endregion

                    viewModel.WalletAccount = new WalletAccount();
                    // Wallet identification defaults to phone number.
                    viewModel.WalletAccount.IdentificationType = (int)WalletAccountType.PhoneNumber;
                    // A new merchant always starts with the default terms text.
                    viewModel.Merchant.TermsAndConditions = FillDefaultTermsAndConditions();
                    // Splitting an empty string gives a one-element array holding an empty string,
                    // not an empty array.
                    viewModel.SubMerchantIds = string.Empty.Split(',');
                    viewModel.CYDARELAccountData = new CYDARELAccountData();
                    viewModel.MomoPayAccount = new MomoPayAccount();
                    viewModel.TokenizationAccount = new TokenizationAccount();
                    // Host rows are prefilled only when a bank is known. Each list is built only
                    // if it is still null, and only from a bank fetch that reports Success. Every
                    // enabled host of that gateway's message format becomes one empty row; there
                    // is no merge with saved accounts.
                    if (CurrentUser.Profile.BankId != null || viewModel.Merchant.BankId != null)
                    {
                        #region Prepare Merchant Host Objects
                        if (viewModel.MiGSAccount == null)
                        {
                            viewModel.MiGSAccount = new List<MiGSAccountVM>();
                            if (response != null && response.Success == SuccessEnum.Success && response.BankHostList.Any())
                            {
                                foreach (var host in response.BankHostList.Where(x => x.IsEnabled && x.CommunicationMessageFormatId == (int)MessageFormatId.MiGS))
                                {
                                    viewModel.MiGSAccount.Add(new MiGSAccountVM() { BankId = host.BankId, HostRefId = host.HostRefId, BankHostId = host.Id ?? 0, HostName = host.HostName });
                                }
                            }
                        }
                        if (viewModel.MPGSAccount == null)
                        {
                            viewModel.MPGSAccount = new List<MPGSAccountVM>();
                            if (response != null && response.Success == SuccessEnum.Success && response.BankHostList.Any())
                            {
                                foreach (var host in response.BankHostList.Where(x => x.IsEnabled && x.CommunicationMessageFormatId == (int)MessageFormatId.MPGS))
                                {
                                    viewModel.MPGSAccount.Add(new MPGSAccountVM() { BankId = host.BankId, HostRefId = host.HostRefId, BankHostId = host.Id ?? 0, HostName = host.HostName, IsSubMerchant = false });
                                }
                            }
                        }
                        if (viewModel.CyberSourceAccount == null)
                        {
                            viewModel.CyberSourceAccount = new List<CyberSourceAccountVM>();
                            if (response != null && response.Success == SuccessEnum.Success && response.BankHostList.Any())
                            {
                                foreach (var host in response.BankHostList.Where(x => x.IsEnabled && x.CommunicationMessageFormatId == (int)MessageFormatId.CyberSource))
                                {
                                    viewModel.CyberSourceAccount.Add(new CyberSourceAccountVM() { BankId = host.BankId, HostRefId = host.HostRefId, BankHostId = host.Id ?? 0, HostName = host.HostName });
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            // Runs on every path, including the TempData one, so the lookup lists are refilled
            // each time.
            FillLookUps(viewModel);

            // Aggregator users get their own MerchantRefId as the AggregatorId, and a null id
            // becomes 0.
            if (CurrentUser.UserType == SystemUserType.Aggregator || CurrentUser.UserType == SystemUserType.AggregatorReviewer || CurrentUser.UserType == SystemUserType.AggregatorMerchant)
            {
                viewModel.Merchant.AggregatorId = CurrentUser.Profile.MerchantRefId.GetValueOrDefault();
            }
            // For a merchant that is not itself an aggregator, the parent aggregator id is copied
            // to AggregatorMerchantId.
            if (!viewModel.IsAggregator && viewModel.Merchant.AggregatorId != null)
                viewModel.AggregatorMerchantId = (int)viewModel.Merchant.AggregatorId;

            // A zero terminal type in the MDR exception selector, and in the MDR selector below,
            // is replaced by 103.
            if (viewModel.TerminalTypeIdMDRExp == 0)
            {
                viewModel.TerminalTypeIdMDRExp = 103;
            }
            if (viewModel.TerminalTypeIdMDR == 0)
            {
                viewModel.TerminalTypeIdMDR = 103;
            }
            viewModel.IsSetmVisaBinRange = viewModel.Merchant.IsSetmVisaBinRange;
            // When the user name equals the merchant id rounded down, the selected user-name type
            // becomes "2". For example, MerchantId 1234 with user name "1234" matches. Otherwise
            // MerchantUserNameSelectedType is left as it is.
            if (!string.IsNullOrWhiteSpace(viewModel.MerchantUserName))
                if (viewModel.MerchantUserName == Math.Floor(viewModel.Merchant.MerchantId).ToString())
                    viewModel.MerchantUserNameSelectedType = "2";
            // A null CanRefund is shown as false.
            if (viewModel.Merchant != null && viewModel.Merchant.CanRefund == null)
            {
                viewModel.Merchant.CanRefund = false;
            }
            // BankMDRTemplateId is reset to 0 on every path, including a carried view model.
            viewModel.Merchant.BankMDRTemplateId = 0;
            // Every path renders the same _Update view, whether the form is new or existing.
            return View("_Update", viewModel);
        }
        #endregion
    }
    
}
