/*
 * Handles the posted terminal edit form. It reloads the stored terminal by NodeId and checks that
 * the posted TerminalId matches it and that the user may access its bank. It then loads the bank
 * and the primary merchant to decide which channels (card, mVisa, Tahweel) the terminal may turn
 * on. Fields that do not apply to the terminal type are cleared, and a SaveTerminalReq is built
 * with an optional vpos config and mVisa account, passed through ConvertToSafeHtmlFragment and
 * sent to the terminal service. A failed check re-renders the form through FillEditLookups, and a
 * successful save redirects to Index.
 */
using CommunicationHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using TerminalMessages = Common.Message.TerminalMessages;
using Framework.Definitions;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using Portal.Resources;
using Portal.ViewModels;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BankMessages = Common.Message.BankMessages;
using CountMessages = Common.Message.CountMessages;
using MerchantMessages = Common.Message.MerchantMessages;
#pragma warning disable 1591


namespace Portal.Areas.TerminalManagement.Controllers
{
    public partial class TerminalsController : BaseController
    {
        /// <summary>
        /// A failed check returns the same view with the posted model after FillEditLookups refills
        /// the dropdowns, because lookups are not posted back. Only a successful save redirects.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditTerminal(EditTerminalViewModel model)
        {
            
            // A user tied to a bank always edits under that bank, which overrides any BankId the
            // form posted. Users without a bank keep the posted value.
            if (CurrentUser.Profile.BankId != null)
            {
                model.Terminal.BankId = CurrentUser.Profile.BankId;
            }

            // A value of zero or less means no primary merchant was chosen in the form.
            if (model.PrimaryMerchantRefId <= 0)
            {
                ViewBag.Error = "Please select primary merchant";
                FillEditLookups(model, model.Terminal.BankId);
                return View(model);
            }
               
            #region Check if terminal is Changed, found, and belongs to selected bank

            // The stored terminal is loaded by NodeId, with allowed merchants included, so posted
            // values can be compared with it and fields the form does not carry can be taken from
            // it.
            TerminalMessages.FetchTerminalRes resTerminal = FetchTerminalData(model.Terminal.NodeId);


          

            // Rejects a TerminalId that is not positive or differs from the one stored under this
            // NodeId, so the form cannot point at a different terminal.
            if (model.Terminal.TerminalId <= 0 || resTerminal.Terminal.TerminalId != model.Terminal.TerminalId)
            {
               ViewBag.Error = "Terminal ID is not valid";
               FillEditLookups(model, model.Terminal.BankId);
                return View(model);
            }
            #endregion


            Terminal objTerminal = resTerminal.Terminal;
            if (objTerminal == null || resTerminal.TerminalMerchants == null)
            {
                // A missing terminal or merchant list ends the request with an exception instead
                // of re-rendering the form.
                throw new DataNotFoundException();
            }
            // Access is checked against the bank of the stored terminal, not the posted BankId.
            CheckDataAuth(resTerminal.BankId);



            model.Terminal.WT_Domain = model.Terminal.WT_Domain;
            // The public key is taken from the stored record here; the terminal type checks below
            // may still clear it.
            model.Terminal.WT_PublicKey = objTerminal.WT_PublicKey;

            // Static QR terminals lose card data and the DigQR node. Every other type has both
            // suspend flags reset to false.
            if (model.Terminal.TerminalTypeId == (int)TerminalType.StaticQr)
            {
                model.Terminal.IsCard = false;
                model.Terminal.DigQRNodeId = null;
            }

            //update 2.0.37
            //unset which may disable all
            else
            {
                model.Terminal.SuspendmVisa = false;
                model.Terminal.SuspendTahweel = false;
            }

            // A null BankId is sent as 0.
            BankMessages.FetchBankReq reqBank = new BankMessages.FetchBankReq { BankId = model.Terminal.BankId ?? 0 };
            BankMessages.FetchBankRes resBank = SecureExecute(CommunicationHelper.BankManagementHelper.Instance.GetBank, reqBank);

            //Check BankMerchant
            MerchantMessages.FetchMerchantReq req_BankMerchant = new MerchantMessages.FetchMerchantReq() { MerchantRefId = model.PrimaryMerchantRefId, AggregatorServices = true };
            // The merchant is fetched with AggregatorServices set to true, and its mVisa and
            // wallet accounts feed the channel checks below.
            MerchantMessages.FetchMerchantRes merchantRes = SecureExecute(CommunicationHelper.MerchantManagementHelper.Instance.GetMerchant, req_BankMerchant);


            // merchantMVisa is true only when the bank has DigQR with mVisa enabled and the
            // merchant has a linked mVisa account whose Id is positive.
            bool merchantMVisa = (resBank.BankConfiguration != null && resBank.BankConfiguration.IsDigQR && resBank.BankConfiguration.DigQR_IsmVisa) && merchantRes != null && merchantRes.Merchant != null && merchantRes.Merchant.mVisaAccountId != null && merchantRes.MerchantmVisaAccount != null && merchantRes.MerchantmVisaAccount.Id > 0;
            // merchantTahweel uses the same test with DigQR_IsTahweel and the wallet account.
            // isBankEcomOrAdvanced is true when the bank has Ecommerce with ICS, NPS or DRAVOLIN,
            // or POS with ICS or NPS.
            bool merchantTahweel = (resBank.BankConfiguration != null && resBank.BankConfiguration.IsDigQR && resBank.BankConfiguration.DigQR_IsTahweel) && merchantRes != null && merchantRes.Merchant != null && merchantRes.Merchant.WalletAccountId != null && merchantRes.MerchantWalletAccount != null && merchantRes.MerchantWalletAccount.Id > 0;
            //update 2.0.28
            bool isBankEcomOrAdvanced = (resBank.BankConfiguration != null && resBank.BankConfiguration.IsEcommerce && (resBank.BankConfiguration.IsEcommerce_ICS || resBank.BankConfiguration.IsEcommerce_NPS || resBank.BankConfiguration.IsEcommerce_DRAVOLIN)
                                                                         || (resBank.BankConfiguration != null && resBank.BankConfiguration.IsPos && (resBank.BankConfiguration.IsPos_ICS || resBank.BankConfiguration.IsPos_NPS)));

            //Update 2.0.28
            if (objTerminal.TerminalTypeId != (int)TerminalType.Ecommerce)
            {
                // For terminals whose stored type is not Ecommerce, the merchant's own IsmVisa or
                // IsTahweel flag must also be set.
                merchantMVisa = merchantMVisa && merchantRes.Merchant.IsmVisa;
                merchantTahweel = merchantTahweel && merchantRes.Merchant.IsTahweel;

            }
            // Card can be enabled only when isBankEcomOrAdvanced holds.
            if (model.Terminal.IsCard && !isBankEcomOrAdvanced)
            {
                ViewBag.Error = "Check card data first";
                FillEditLookups(model, model.Terminal.BankId);
                return View(model);
            }

            // The error needs the channel on, no merchant support, and a change: either IsMVisa
            // differs from the stored value, or SuspendmVisa is false while the stored value is
            // true. Example: stored IsMVisa true with SuspendmVisa true, posted IsMVisa true with
            // SuspendmVisa false, gives the error. An unchanged terminal passes even if the
            // merchant lost support.
            if (model.Terminal.IsMVisa && !merchantMVisa && (model.Terminal.IsMVisa != objTerminal.IsMVisa || (!model.Terminal.SuspendmVisa && !(model.Terminal.SuspendmVisa == objTerminal.SuspendmVisa))))
            {
                ViewBag.Error = "Enable merchant mVisa channel first";
                FillEditLookups(model, model.Terminal.BankId);
                return View(model);
            }

            // Applies the same rule to Tahweel, using IsTahweel and SuspendTahweel.
            if (model.Terminal.IsTahweel && !merchantTahweel && (model.Terminal.IsTahweel != objTerminal.IsTahweel || (!model.Terminal.SuspendTahweel && !(model.Terminal.SuspendTahweel == objTerminal.SuspendTahweel))))
            {
                ViewBag.Error = "Enable merchant Meeza Digital channel first";
                FillEditLookups(model, model.Terminal.BankId);
                return View(model);
            }

            // Ecommerce terminals keep the DigQR node only while a QR channel is on, and keep the
            // WT fields only while card is on.
            if (model.Terminal.TerminalTypeId == (int)TerminalType.Ecommerce)
            {
                if (model.Terminal.IsTahweel == false && model.Terminal.IsMVisa == false)
                    model.Terminal.DigQRNodeId = null;

                if (!model.Terminal.IsCard)
                {
                    model.Terminal.WT_PublicKey = null;
                    model.Terminal.WT_HostRefId = null;
                }
            }
            else
            {
                //update 2.0.30
                //not used in these , set to null
                //If we remove this the org value will save in db , cause there is not hidden fields
                model.Terminal.WT_PublicKey = null;
                model.Terminal.WT_HostRefId = null;
            }


            // Only POS and MobilePos keep allowed merchants, template and application version.
            // Every other type has them cleared before the request is built.
            if (model.Terminal.TerminalTypeId == (int)TerminalType.MobilePos || model.Terminal.TerminalTypeId == (int)TerminalType.Pos)
            {
                if (model.Terminal.IsTahweel == false && model.Terminal.IsMVisa == false)
                    model.Terminal.DigQRNodeId = null;
            }
            else
            {
                model.AllowedMerchants = null;
                model.Terminal.TerminalTemplateId = null;
                model.Terminal.ApplicationVersionId = null;
            }


            #region Create New Terminal message
            // The single posted allowed merchant is wrapped in a one-element array. A null value
            // stays null.
            string[] allowedMerchants = null;
            if (model.AllowedMerchants != null)
                allowedMerchants = new[] { model.AllowedMerchants };

            TerminalMessages.SaveTerminalReq reqSaveTerminal = new TerminalMessages.SaveTerminalReq
            {
                AllowedMerchants = allowedMerchants,
                MerchantsBranch = model.Branches,
                PrimaryMerchantRefId = model.PrimaryMerchantRefId,
                Terminal = model.Terminal
            };
            // The vpos config is attached only when PortalResource.Environment equals Prod and the
            // stored terminal is a VirtualTerminal. Otherwise the request carries no vpos config.
            if (PortalResource.Environment.Equals(EnvironmentName.Prod.ToString()))
            {
                if (resTerminal.Terminal.TerminalTypeId == (int)TerminalType.VirtualTerminal)
                {
                    reqSaveTerminal.vposTerminalConfig = model.VposTerminalConfig;

                    if (model.AllowedLangaugeOption != null)
                    {
                        // The selected options are joined with commas, so ["en","ar"] becomes
                        // "en,ar".
                        reqSaveTerminal.vposTerminalConfig.LangaugeOption = string.Join(",", model.AllowedLangaugeOption);
                    }

                    if (model.AvailableTabsOption != null)
                    {
                        reqSaveTerminal.vposTerminalConfig.AvailableTabs = string.Join(",", model.AvailableTabsOption);
                    }
                }
            }

            reqSaveTerminal.Terminal.Lang = model.Terminal.Lang;
            reqSaveTerminal.Terminal.Lat = model.Terminal.Lat;


            // For a stored static QR terminal that keeps mVisa, an mVisaAccount is built that
            // reuses the stored account Id, or 0 when there is none.
            if (resTerminal.Terminal.TerminalTypeId == (int)TerminalType.StaticQr && model.Terminal.IsMVisa)
            {
                int mVisaSerialNumber = 0, mVisaRange = 0;
                if ((!string.IsNullOrWhiteSpace(model.TerminalmVisaAccount.AccountId)))
                {
                    string value = model.TerminalmVisaAccount.AccountId.Trim();
                    // The trimmed account ID needs at least 15 characters. Index 8 with length 2
                    // gives mVisaRange, and index 10 with length 5 gives mVisaSerialNumber.
                    // Example: "123456780712345" gives range 7 and serial 12345. A blank ID skips
                    // this check and leaves both values at 0.
                    if (value.Length < 15 || !Int32.TryParse(value.Substring(8, 2), out mVisaRange) || !int.TryParse(value.Substring(10, 5), out mVisaSerialNumber))
                    {
                        ViewBag.Error = "mVisa Account ID is not valid";
                        FillEditLookups(model, model.Terminal.BankId);
                        return View(model);
                    }
                }
                // Non-blank account IDs are encrypted with EncryptData before sending, and blank
                // ones become null.
                mVisaAccount mVisaAccount = new mVisaAccount
                {
                    Id = resTerminal.Terminal.mVisaAccountId ?? 0,
                    BankId = model.Terminal.BankId ?? 0,
                    mVisaRange = mVisaRange,
                    mVisaSequence = mVisaSerialNumber,
                    AccountId = !string.IsNullOrWhiteSpace(model.TerminalmVisaAccount.AccountId) ? SOLRANEX.Security.RC4DataEncryption.EncryptData(model.TerminalmVisaAccount.AccountId.Trim()) : null,
                    MerchantAccountId = !string.IsNullOrWhiteSpace(model.TerminalmVisaAccount.MerchantAccountId) ? SOLRANEX.Security.RC4DataEncryption.EncryptData(model.TerminalmVisaAccount.MerchantAccountId.Trim()) : null,
                };
                reqSaveTerminal.TerminalmVisaAccount = mVisaAccount;
            }
            //update 2.0.33 check if remove mvisa data and terminal is the Primary then check if merchant has other terminal as primary that have mvisa configure
            else if (resTerminal.Terminal.TerminalTypeId == (int)TerminalType.StaticQr && !model.Terminal.IsMVisa && resTerminal.Terminal.IsMVisa)
            {
                // Turning mVisa off on a static QR terminal that had it on clears the account
                // link, then counts the merchant's primary mVisa terminals.
                model.Terminal.mVisaAccountId = null;
                CountMessages.FetchCountRes merMerchant = SecureExecute(CommunicationHelper.CountManagementHelper.Instance.GetCount, new CountMessages.FetchCountReq
                {
                    Entity = CountEntities.mVisaTerminalsPrimary,
                    merchantRefID = model.PrimaryMerchantRefId
                });
                // The removal is refused when the count is above 1 and the merchant's
                // mVisaAccountId equals this terminal's. The stored mVisa values are then put back
                // into the model before re-rendering. With a count of 1 or less, the removal goes
                // ahead.
                if (merMerchant != null && merMerchant.EntityCount != null && merMerchant.EntityCount.Count > 1)
                {
                    if (merchantRes.Merchant != null && merchantRes.Merchant.mVisaAccountId != null && merchantRes.Merchant.mVisaAccountId == resTerminal.Terminal.mVisaAccountId)
                    {
                        model.Terminal.mVisaAccountId = resTerminal.Terminal.mVisaAccountId;
                        model.TerminalmVisaAccount = resTerminal.TerminalmVisaAccount;
                        model.Terminal.IsMVisa = true;
                        model.Terminal.SuspendmVisa = resTerminal.Terminal.SuspendmVisa;
                        ViewBag.Error = "can't remove mVisa Data";
                        FillEditLookups(model, model.Terminal.BankId);
                        return View(model);
                    }
                }
                //end update 2.0.33 check if remove mvisa data and terminal is the Primary then check if merchant has other terminal as primary that have mvisa configure
            }

            //update 2.0.28 check acquirerTerminalId if valid
            //if invalid will return error
            if (!string.IsNullOrWhiteSpace(model.Terminal.AcquirerTerminalId))
            {
                // BankId.Value is read here, so a BankId is needed whenever an acquirer terminal
                // id is given. A Failure result blocks the save only if it carries at least one
                // error, and the first error is shown.
                TerminalMessages.ValidateAcquirerTerminalIdRes resp_checkTerminalACQ = CheckAcquirerId(model.Terminal.AcquirerTerminalId, model.Terminal.BankId.Value, model.Terminal.NodeId);
                if (resp_checkTerminalACQ != null && resp_checkTerminalACQ.Success == SuccessEnum.Failure)
                {
                    if (resp_checkTerminalACQ.Errors != null && resp_checkTerminalACQ.Errors.Count > 0)
                    {
                        ViewBag.Error = resp_checkTerminalACQ.Errors[0];
                        FillEditLookups(model, model.Terminal.BankId);
                        return View(model);
                    }
                }
            }

            // Sanitising runs after every edit to the terminal, including this email copy, so the
            // saved strings are the cleaned ones.
            reqSaveTerminal.Terminal.TerminalEmail = model.TerminalEmail;
            if (reqSaveTerminal.Terminal != null)
                ConvertToSafeHtmlFragment(typeof(Terminal), reqSaveTerminal.Terminal);

            if (reqSaveTerminal.TerminalmVisaAccount != null)
                ConvertToSafeHtmlFragment(typeof(Common.DbPropertyLayer.mVisaAccount), reqSaveTerminal.TerminalmVisaAccount);

            TerminalMessages.SaveTerminalRes res = SecureExecute(
                CommunicationHelper.TerminalManagementHelper.Instance.SaveTerminal, reqSaveTerminal);

            // A failed save re-renders the form without setting ViewBag.Error here.
            if (res.Success == SuccessEnum.Failure)
            {
                FillEditLookups(model, model.Terminal.BankId);
                return View(model);
            }
            #endregion

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Calls FetchTerminal through SecureExecute with IncludeAllowedMerchants, so
        /// TerminalMerchants is filled for the null check in EditTerminal.
        /// </summary>
        private TerminalMessages.FetchTerminalRes FetchTerminalData(int nodeId)
        {
            TerminalMessages.FetchTerminalReq reqTerminal = new TerminalMessages.FetchTerminalReq { NodeId = nodeId, IncludeAllowedMerchants = true };
            TerminalMessages.FetchTerminalRes resTerminal = SecureExecute(CommunicationHelper.TerminalManagementHelper.Instance.FetchTerminal, reqTerminal);
            return resTerminal;
        }
    }
}
