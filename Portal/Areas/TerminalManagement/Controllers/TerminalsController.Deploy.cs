/*
 * Handles the form post that deploys a terminal. It validates the chosen merchant, terminal ID and
 * type, then loads the bank's configuration and the primary merchant to work out which payment
 * channels (mVisa QR, Meeza/Tahweel QR, card) the pair supports. It clears or rejects terminal
 * settings that don't fit the terminal type, and for ECR terminals it builds an encrypted mVisa
 * account. It then sends a DeployTerminalReq to the terminal management service and, for POS/MPOS,
 * saves the returned configuration to disk. It redirects to DeploymentInfo with a summary. Every
 * rejection sets ViewBag.Error, refills the lookups through FillLookups and redisplays the same
 * model.
 */
using CommunicationHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.BankMessages;
using Common.Message.MerchantMessages;
using Common.Message.TerminalMessages;
using CTMS.Constants;
using Framework.Definitions;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Portal.Areas.TerminalManagement.Models;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;


namespace Portal.Areas.TerminalManagement.Controllers
{
    [AuthorizeRolesAttribute(Role.Admin, Role.BankAdmin, Role.BankMerchantsAdministrator, Role.Merchant, Role.AggregatorMerchantAdmin, Role.AggregatorAccountAdmin, Role.Bank)]
    public partial class TerminalsController : BaseController
    {


        /// <summary>
        /// Anti-forgery validated POST action. Any early return hands the posted model back to the
        /// form, so the user's input survives a failed validation.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeployTerminal(DeployTerminalViewModel model)

        {
            FetchBankReq fetchBankReq;
            FetchBankRes fetchBankRes;
            FetchMerchantReq fetchMerchantReq;
            FetchMerchantRes fetchMerchantRes;
            bool ismVisaDigQR;
            bool isTahweelDigQR;
            bool isMerchantCard;
            string[] selectedBranches;
            DeployTerminalReq deployTerminalRequest;
            DeployTerminalRes deployTerminalResult;
            DeploymentInfoViewModel deploymentViewModel;
            // Stays null unless the terminal is ECR, IsMVisa is set and a non-empty mVisa account
            // ID was posted, so most deployments send no mVisa account.
            mVisaAccount mVisaAccount= null;

            // The first three checks run before any service call, so a missing merchant, terminal
            // ID or type costs no remote round trip.
            if (model.PrimaryMerchantRefId <= 0)
            {
                ViewBag.Error = "Please select primary merchant";
                FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                return View(model);
            }

            if (model.Terminal.TerminalId <= 0)
            {
                ViewBag.Error = "Terminal ID is not valid";
                FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                return View(model);

            }

            // GetValueOrDefault turns a null type into 0, so an unselected type and an explicit 0
            // are both rejected here.
            if (model.Terminal.TerminalTypeId.GetValueOrDefault() == 0)
            {
                ViewBag.Error = "Choose Terminal Type";
                FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                return View(model);
            }
            // A user whose profile is tied to a bank always deploys under that bank, whatever
            // BankId the form posted.
            if (CurrentUser.Profile.BankId != null)
                model.Terminal.BankId = CurrentUser.Profile.BankId;
            
            // A null BankId becomes 0 here; what the bank service returns for 0 is not handled in
            // this method.
            fetchBankReq =
                new FetchBankReq() {BankId = model.Terminal.BankId.GetValueOrDefault()};
            fetchBankRes = SecureExecute<FetchBankReq, FetchBankRes>(BankManagementHelper.Instance.GetBank,
                    fetchBankReq);
            fetchMerchantReq = new FetchMerchantReq
            {
                MerchantRefId = model.PrimaryMerchantRefId,
                AggregatorServices = true
            };
            fetchMerchantRes =
                SecureExecute<FetchMerchantReq, FetchMerchantRes>(
                    MerchantManagementHelper.Instance.GetMerchant, fetchMerchantReq);
            // ismVisaDigQR is true only when the bank has DigQR with mVisa enabled and the primary
            // merchant is an mVisa merchant. A null configuration, response or merchant makes it
            // false.
            ismVisaDigQR = fetchBankRes.BankConfiguration != null &&
                           fetchBankRes.BankConfiguration.IsDigQR &&
                           fetchBankRes.BankConfiguration.DigQR_IsmVisa &&
                           fetchMerchantRes != null &&
                           fetchMerchantRes.Merchant != null &&
                           fetchMerchantRes.Merchant.IsmVisa;
            // The Tahweel flag is built the same way but checks the bank's DigQR_IsTahweel and the
            // merchant's IsTahweel.
            isTahweelDigQR = fetchBankRes.BankConfiguration != null &&
                             fetchBankRes.BankConfiguration.IsDigQR &&
                             fetchBankRes.BankConfiguration.DigQR_IsTahweel &&
                             fetchMerchantRes != null &&
                             fetchMerchantRes.Merchant != null &&
                             fetchMerchantRes.Merchant.IsTahweel;
            // Card is allowed when the bank offers e-commerce through ICS, NPS or DRAVOLIN, or POS
            // through ICS or NPS. Unlike the QR flags, it depends only on the bank and not on the
            // merchant.
            isMerchantCard = (fetchBankRes.BankConfiguration != null &&
                              fetchBankRes.BankConfiguration.IsEcommerce &&
                              (fetchBankRes.BankConfiguration.IsEcommerce_ICS
                               || fetchBankRes.BankConfiguration.IsEcommerce_NPS
                               || fetchBankRes.BankConfiguration.IsEcommerce_DRAVOLIN))
                             ||
                             (fetchBankRes.BankConfiguration != null &&
                              fetchBankRes.BankConfiguration.IsPos &&
                              (fetchBankRes.BankConfiguration.IsPos_ICS ||
                               fetchBankRes.BankConfiguration.IsPos_NPS));


            // ECR terminals never carry card or a DigQR node. Their web-terminal fields are
            // cleared further down in the else branch of the TML check.
            if (model.Terminal.TerminalTypeId == (int) TerminalTypes.ECR)
            {
                model.Terminal.IsCard = false;
                model.Terminal.DigQRNodeId = null;
                if (model.Terminal.IsMVisa)
                {
                    string accountId = model.TerminalmVisaAccount.AccountId;
                    if (!string.IsNullOrEmpty(accountId))
                    {
                    // Needs at least 15 characters. Characters 9–10 become the range and
                    // characters 11–15 the sequence. For example, "123456780712345" gives
                    // Substring(8,2) = "07", so range 7, and Substring(10,5) = "12345", so
                    // sequence 12345. Anything shorter or non-numeric in those spots is rejected.
                    int mvisaRangeval, mvisaSequenceval;
                    if (accountId.Length < 15
                        || !int.TryParse(accountId.Substring(8, 2), out mvisaRangeval)
                        || !int.TryParse(accountId.Substring(10, 5), out mvisaSequenceval))
                    {
                        ViewBag.Error = "mVisa Account ID is not valid";
                        FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                        return View(model);
                    }
                    // Id 0 and IsMerchant false mark this as a new account at terminal level. Both
                    // IDs are trimmed before RC4 encryption, but parsing above used the untrimmed
                    // value, so leading spaces shift the parsed positions.
                    mVisaAccount = new mVisaAccount()
                    {
                        Id = 0,
                        IsMerchant = false,
                        BankId = model.Terminal.BankId.GetValueOrDefault(),
                            mVisaRange = mvisaRangeval,
                            mVisaSequence = mvisaSequenceval,
                            AccountId = !string.IsNullOrWhiteSpace(model.TerminalmVisaAccount.AccountId)
                            ? RC4DataEncryption.EncryptData(model.TerminalmVisaAccount.AccountId.Trim())
                            : null,
                        MerchantAccountId = !string.IsNullOrWhiteSpace(model.TerminalmVisaAccount.MerchantAccountId)
                            ? RC4DataEncryption.EncryptData(model.TerminalmVisaAccount.MerchantAccountId.Trim())
                            : null
                        };
                    }
                }

                // An ECR terminal may ask for Meeza/Tahweel only when the bank and merchant both
                // support Tahweel DigQR. The ECR branch does not check the mVisa flag against
                // ismVisaDigQR.
                if (model.Terminal.IsTahweel && !isTahweelDigQR)
                {
                    ViewBag.Error = "check Meeza Digital Data";
                    FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                    return View(model);
                }
            }
            else
            {
                // Suspend flags only mean something for ECR, so they are reset for every other
                // type.
                model.Terminal.SuspendmVisa = false;
                model.Terminal.SuspendTahweel = false;

            }

            // For TML terminals, each channel the user ticked must be supported by the bank and
            // merchant flags computed above. The checks run in the order mVisa, Tahweel, card, and
            // the first failing one is reported.
            if (model.Terminal.TerminalTypeId == (int) TerminalTypes.TML)
            {
                if (model.Terminal.IsMVisa && !ismVisaDigQR)
                {
                    ViewBag.Error = "check mVisa Data";
                    FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                    return View(model);
                }
                if (model.Terminal.IsTahweel && !isTahweelDigQR)
                {
                    ViewBag.Error = "check Meeza Digital Data";
                    FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                    return View(model);
                }
                if (model.Terminal.IsCard && !isMerchantCard)
                {
                    ViewBag.Error = "check Card Data";
                    FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                    return View(model);
                }
                // With neither QR channel selected there is no DigQR node to attach, so the posted
                // node is dropped.
                if (!model.Terminal.IsTahweel && !model.Terminal.IsMVisa)
                {
                    model.Terminal.DigQRNodeId = null;
                }

                // The web-terminal public key and host reference only apply to card payments, so
                // they are cleared when card is off. WT_Domain is kept.
                if (!model.Terminal.IsCard)
                {
                    model.Terminal.WT_PublicKey = null;
                    model.Terminal.WT_HostRefId = null;
                }
            }
            else
            {
                // Every non-TML type loses all three web-terminal fields, so the summary's
                // PublicKey and Domain come out null for them.
                model.Terminal.WT_Domain = null;
                model.Terminal.WT_PublicKey = null;
                model.Terminal.WT_HostRefId = null;
            }
            // POS and MPOS drop the DigQR node when no QR channel is on. Every other type loses
            // the allowed merchants, template and application version, which only apply to these
            // two types.
            if (model.Terminal.TerminalTypeId == (int)TerminalTypes.POS
               || model.Terminal.TerminalTypeId == (int)TerminalTypes.MPOS)
            {
                if (!model.Terminal.IsTahweel && !model.Terminal.IsMVisa)
                {
                    model.Terminal.DigQRNodeId = null;
                }
            }
            else
            {
                model.AllowedMerchants = null;
                model.Terminal.TerminalTemplateId = null;
                model.Terminal.ApplicationVersionId = null;
            }
            // The form keeps the terminal e-mail outside Terminal, so it is copied in before
            // Terminal is sent.
            model.Terminal.TerminalEmail = model.TerminalEmail;
            // The single posted AllowedMerchants value becomes a one-element array. For non-POS
            // types it was nulled above, so the request carries null.
            selectedBranches = null;
            if (model.AllowedMerchants != null)
                selectedBranches = new[] {model.AllowedMerchants};

            // RegisterUserByMobile is true only when the user-name type posted is exactly "1".
            // Terminal is the same object as model.Terminal, so later changes to either are seen
            // by both.
            deployTerminalRequest = new DeployTerminalReq()
            {
                AllowedMerchants = selectedBranches,
                Email = model.Email,
                FullName = model.FullName,
                Phone = model.Phone,
                InventoryId = model.InventoryId,
                MerchantsBranch = model.Branches,
                PrimaryMerchantRefId = model.PrimaryMerchantRefId,
                Terminal = model.Terminal,
                UserId = CurrentUser.Profile.UserId,
                NotificationMethod = model.NotificationId,
                RegisterUserByMobile = (model.TerminalUserNameSelectedType == "1"),
                TerminalmVisaAccount = mVisaAccount
            };

            // The vPOS configuration is attached only when the resource Environment string equals
            // the name of EnvironmentName's default value. In any other environment it is set to
            // null explicitly.
            if (Resources.PortalResource.Environment.Equals(default(EnvironmentName).ToString()))
            {
                if (model.VposTerminalConfig != null)
                {
                    deployTerminalRequest.vposTerminalConfig = new VposTerminalConfig()
                    {
                        LangaugeOption = model.VposTerminalConfig.LangaugeOption,
                        DefaultLanguage = model.VposTerminalConfig.DefaultLanguage,
                        LinkedAppName = model.VposTerminalConfig.LinkedAppName,
                        PaylinkEnabled = model.VposTerminalConfig.PaylinkEnabled,
                        ManualEntry = model.VposTerminalConfig.ManualEntry,
                        Force3DS = model.VposTerminalConfig.Force3DS,
                        QREnable = model.VposTerminalConfig.QREnable,
                        VoidEnabled = model.VposTerminalConfig.VoidEnabled,
                        RefundEnabled = model.VposTerminalConfig.RefundEnabled,
                        VASEnabled = model.VposTerminalConfig.VASEnabled,
                        YallaServicesEnabled = model.VposTerminalConfig.YallaServicesEnabled,
                        NFCEnabled = model.VposTerminalConfig.NFCEnabled,
                        DefaultTab = model.VposTerminalConfig.DefaultTab,
                        IsPresent = model.VposTerminalConfig.IsPresent
                    };

                    // When multi-select values were posted, they replace the single LangaugeOption
                    // copied above with a comma-joined list. For example, ["en","ar"] becomes
                    // "en,ar".
                    if (model.AllowedLangaugeOption != null)
                    {
                        deployTerminalRequest.vposTerminalConfig.LangaugeOption = string.Join(",", model.AllowedLangaugeOption);
                    }

                    // AvailableTabs is set only from this list, so without posted tabs it keeps
                    // whatever VposTerminalConfig's constructor gives it.
                    if (model.AvailableTabsOption != null)
                    {
                        deployTerminalRequest.vposTerminalConfig.AvailableTabs = string.Join(",", model.AvailableTabsOption);
                    }
                }
            }
            else
            {
                deployTerminalRequest.vposTerminalConfig = null;
            }

            deployTerminalRequest.Terminal.Lang = model.Terminal.Lang;
            deployTerminalRequest.Terminal.Lat = model.Terminal.Lat;

            // The acquirer terminal ID is checked against the bank and node only when one was
            // entered. The method stops only on an explicit Fail that carries at least one error,
            // and shows the first one. A null response lets deployment go ahead.
            if (!string.IsNullOrWhiteSpace(model.Terminal.AcquirerTerminalId))
            {
                ValidateAcquirerTerminalIdRes validationResponse = CheckAcquirerId(model.Terminal.AcquirerTerminalId, (int)model.Terminal.BankId, model.Terminal.NodeId);
                if (validationResponse != null && validationResponse.Success == SuccessEnum.Fail && validationResponse.Errors != null && validationResponse.Errors.Count > 0)
                {
                    ViewBag.Error = validationResponse.Errors[0];
                    FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                    return View(model);
                }
            }

            // Each object headed for the service goes through ConvertToSafeHtmlFragment for its
            // declared type: the terminal, the mVisa account when present, then the request
            // itself.
            if (deployTerminalRequest.Terminal != null) ConvertToSafeHtmlFragment(typeof(Terminal), deployTerminalRequest.Terminal);
            if (deployTerminalRequest.TerminalmVisaAccount != null) ConvertToSafeHtmlFragment(typeof(mVisaAccount), deployTerminalRequest.TerminalmVisaAccount);
            if (deployTerminalRequest != null) ConvertToSafeHtmlFragment(typeof(DeployTerminalReq), deployTerminalRequest);
            deployTerminalResult =
                SecureExecute<DeployTerminalReq, DeployTerminalRes>(
                    TerminalManagementHelper.Instance.DeployTerminal, deployTerminalRequest);
            // On failure the form is redisplayed with refilled lookups. This branch sets no
            // ViewBag.Error itself.
            if (deployTerminalResult.Success == SuccessEnum.Fail)
            {
                FillLookups(model, model.Terminal.BankId, false, false, false, CurrentUser.Profile.MerchantRefId);
                return View(model);
            }
            
            // Only POS and MPOS terminals get a configuration file, named after the serial number
            // the service returned.
            if (model.Terminal.TerminalTypeId == (int) TerminalTypes.POS
                || model.Terminal.TerminalTypeId == (int)TerminalTypes.MPOS)
            {
                    {
                        // Two sibling paths are built under the configuration folder, one ending
                        // in ".xml" and one in ".gz". Both are passed to SaveTerminalXMLFile.
                        string terminalConfigurationFilePath = Server.MapPath(PortalConstants.
                            TerminalConfigurationPath + deployTerminalResult.SerialNumber + ".xml");
                        string TerminalConfigurationFilePath = Server.MapPath(PortalConstants.
                            TerminalConfigurationPath + deployTerminalResult.SerialNumber + ".gz");
                        // Nothing is written when the service returned blank configuration
                        // content, and deployment still counts as successful.
                        if (!string.IsNullOrWhiteSpace(deployTerminalResult.ConfigurationContent))
                        {
                            TerminalConfigurationHelper.SaveTerminalXMLFile(terminalConfigurationFilePath,
                                    TerminalConfigurationFilePath,
                            deployTerminalResult.ConfigurationContent);
                        }

                    }
            }

            // The summary mixes values from the service result (user name, serial, node, host,
            // merchant) with values from the request.
            deploymentViewModel = new DeploymentInfoViewModel
            {
                TerminalId = model.Terminal.TerminalId,
                TerminalType = (TerminalTypes)model.Terminal.TerminalTypeId.GetValueOrDefault(),
                TerminalUserName = deployTerminalResult.TerminalUserName,
                SerialNumber = deployTerminalResult.SerialNumber,
                NodeId = deployTerminalResult.NodeId,
                MerchantIdTahweel = deployTerminalResult.MerchantIdTahweel,
                TerminalName = deployTerminalRequest.Terminal.Name,
                PrimaryMerchant = string.Format("{0:0} - {1}",
                    deployTerminalResult.PrimaryMerchantId, deployTerminalResult.PrimaryMerchantName),
                HostName = deployTerminalResult.HostName,
                PublicKey = model.Terminal.WT_PublicKey,
                Domain = model.Terminal.WT_Domain,
                MobileNumber = deployTerminalRequest.Phone,
                IsCard = deployTerminalRequest.Terminal.IsCard,
                IsTahweel = deployTerminalRequest.Terminal.IsTahweel,
                IsMVisa = deployTerminalRequest.Terminal.IsMVisa,
                IsPayOnDelivery = deployTerminalRequest.Terminal.IsPayOnDelivery,
                MVisaMerchantAccountId = deployTerminalResult.MVisaMerchantAccountId != null
                    ? RC4DataEncryption.DecryptData(deployTerminalResult.MVisaMerchantAccountId)
                    : string.Empty,
                MVisaAccountId = deployTerminalResult.MVisaAccountId != null
                    ? RC4DataEncryption.DecryptData(deployTerminalResult.MVisaAccountId)
                    : string.Empty
            };
            // RedirectToAction serialises the view model's simple properties into route values, so
            // DeploymentInfo rebuilds the summary from the query string.
            return RedirectToAction("DeploymentInfo", deploymentViewModel);
        }

        /// <summary>
        /// Asks the terminal management service for the next terminal ID and returns the response's
        /// Maxvalue as is. It builds the request with no parameters.
        /// </summary>
        private decimal GetNewTerminalId()
        {
            var newTerminalIdReq = new NewTerminalIdReq();
            var newTerminalIdRes =
                SecureExecute<NewTerminalIdReq, NewTerminalIdRes>(
                  TerminalManagementHelper.Instance.NewTerminalIdInventoryItemsInventoryTerminal, newTerminalIdReq
                    );
            return newTerminalIdRes.Maxvalue;
        }
    }
}
