/*
 * Supplies a merchant's terms-and-conditions text to the portal and prepares MDR entries on the
 * merchant view model. FillDefaultTermsAndConditions settles which merchant id to use, looks for
 * that merchant's text in a shared cache of Base64 strings, and on a miss fetches the merchant
 * through SecureExecute and caches its decrypted text. If neither yields text, it returns the
 * site-wide default, and GetDefaultTermsAndConditions returns that result as JSON to posted
 * requests. GetValueMDR gives the view model one fresh MDRData per card scheme and terminal type,
 * and UpdateMDRData copies a stored MerchantMDR record's fields onto one such entry.
 */
using CommunicationHelper;
using CTMS.Constants;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.MerchantMessages;
using Newtonsoft.Json;
using SOLRANEX.Security;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using Portal.Helpers;
using Portal.ViewModels;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
        #region Terms And Conditions

        /// <summary>
        /// Returns HTML-decoded terms text; the argument only takes effect for users outside the
        /// three merchant-side roles checked below.
        /// </summary>
        private string FillDefaultTermsAndConditions(int? merchantRefId = null)
        {
            // Merchant, merchant aggregator and account aggregator users get their own merchant's
            // terms, so the passed id is overwritten. A profile with no merchant id becomes 0,
            // which still goes through the cache and fetch below.
            if (CurrentUser.Profile.UserType == GenericConstants.MerchantUserRole
                || CurrentUser.Profile.UserType == GenericConstants.MerchantAggregatorUserRole
                || CurrentUser.Profile.UserType == GenericConstants.AccountAggregatorUserRole)
            {
                merchantRefId = CurrentUser.Profile.MerchantRefId ?? 0;
            }

            // With no id at this point, the lookups are skipped and the default text at the end is
            // returned.
            if (merchantRefId != null)
            {
                // Cache values hold the text as Base64 of its UTF-16 bytes, and a hit reverses
                // that and HTML-decodes the result. For example, if key 15 is present, the text
                // for merchant 15 comes back without any service call.
                foreach (var kvp in MerchantManagementCaching.DefaultTermsAndConditionsDictionary)
                {
                    if (kvp.Key == merchantRefId)
                    {
                        var tmp = kvp.Value;
                        var tmpstr = Encoding.Unicode.GetString(Convert.FromBase64String(tmp));
                        return HttpUtility.HtmlDecode(tmpstr);
                    }
                }

                // On a cache miss the merchant record is fetched; the int cast cannot throw
                // because null was excluded above.
                FetchMerchantReq fetchMerchantReq = new FetchMerchantReq()
                {
                    MerchantRefId = (int)merchantRefId
                };
                FetchMerchantRes fetchMerchantRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, fetchMerchantReq);

                // Merchant text is used only when the record exists, its terms flag is on and the
                // stored text is not blank. Otherwise the default is returned and nothing is
                // cached, so the next call for this id fetches again.
                if (fetchMerchantRes.Merchant != null && fetchMerchantRes.Merchant.TermsAndConditionsEnabled && !string.IsNullOrWhiteSpace(fetchMerchantRes.Merchant.TermsAndConditions))
                {
                    // The stored text is first decrypted and then HTML-decoded, and that decoded
                    // form is what gets cached and returned.
                    var tandC = HttpUtility.HtmlDecode(RC5DataEncryption.DecryptData(fetchMerchantRes.Merchant.TermsAndConditions));
                    // Encoded as Base64 of the UTF-16 bytes to match the decoding on the cache-hit
                    // path above.
                    string tmpstr = Convert.ToBase64String(Encoding.Unicode.GetBytes(tandC));
                    MerchantManagementCaching._DefaultTermsAndConditionsDictionary.Add(new KeyValuePair<int, string>((int)merchantRefId, tmpstr));

                    return tandC;
                }
            }

            // The default constant is also HTML-decoded, so every path returns decoded text.
            return HttpUtility.HtmlDecode(GenericConstants.DefaultMerchantTermsAndConditions);
        }

        /// <summary>
        /// Posted and anti-forgery-checked; the JSON always carries ok as true, with the default
        /// terms when no merchant text applies.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetDefaultTermsAndConditions(int? merchantRefId = null)
        {
            return Json(new { ok = true, terms = FillDefaultTermsAndConditions(merchantRefId) }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        /// <summary>
        /// Static, so it only touches the model passed in. Every MDRData starts empty apart from
        /// its terminal type id. Each group of four covers domestic card, Visa/MasterCard, wallet
        /// and mVisa for one terminal type, while VPOS has only domestic and Visa/MasterCard, each
        /// split into card-present and card-not-present.
        /// </summary>
        static void GetValueMDR(MerchantViewModel model)
        {
            MDRData MDRDomesticCardWebTerminal = new MDRData();
            MDRData MDRVisa_MasterCardWebTerminal = new MDRData();
            MDRData MDRWallet_TahweelWebTerminal = new MDRData();
            MDRData MDRmVisaWebTerminal = new MDRData();

            MDRData _MDRDomesticCardPOS = new MDRData();
            MDRData _MDRVisa_MasterCardPOS = new MDRData();
            MDRData _MDRWallet_TahweelPOS = new MDRData();
            MDRData _MDRmVisaPOS = new MDRData();

            MDRData _MDRDomesticCardMPOS = new MDRData();
            MDRData _MDRVisa_MasterCardMPOS = new MDRData();
            MDRData _MDRWallet_TahweelMPOS = new MDRData();
            MDRData _MDRmVisaMPOS = new MDRData();

            MDRData _MDRDomesticCardQR = new MDRData();
            MDRData _MDRVisa_MasterCardQR = new MDRData();
            MDRData _MDRWallet_TahweelQR = new MDRData();
            MDRData _MDRmVisaQR = new MDRData();

            MDRData _MDRDomesticCardVPOSCardPresent = new MDRData();
            MDRData _MDRDomesticCardVPOSCardNotPresent = new MDRData();
            MDRData _MDRVisa_MasterCardVPOSCardPresent = new MDRData();
            MDRData _MDRVisa_MasterCardVPOSCardNotPresent = new MDRData();

            //Web Terminal
            MDRDomesticCardWebTerminal.TerminalTypeId = (int)TerminalType.WebTerminal;
            MDRVisa_MasterCardWebTerminal.TerminalTypeId = (int)TerminalType.WebTerminal;
            MDRWallet_TahweelWebTerminal.TerminalTypeId = (int)TerminalType.WebTerminal;
            MDRmVisaWebTerminal.TerminalTypeId = (int)TerminalType.WebTerminal;

            //POS
            _MDRDomesticCardPOS.TerminalTypeId = (int)TerminalType.POS;
            _MDRVisa_MasterCardPOS.TerminalTypeId = (int)TerminalType.POS;
            _MDRWallet_TahweelPOS.TerminalTypeId = (int)TerminalType.POS;
            _MDRmVisaPOS.TerminalTypeId = (int)TerminalType.POS;

            //MPOS
            _MDRDomesticCardMPOS.TerminalTypeId = (int)TerminalType.MPOS;
            _MDRVisa_MasterCardMPOS.TerminalTypeId = (int)TerminalType.MPOS;
            _MDRWallet_TahweelMPOS.TerminalTypeId = (int)TerminalType.MPOS;
            _MDRmVisaMPOS.TerminalTypeId = (int)TerminalType.MPOS;

            //QR
            _MDRDomesticCardQR.TerminalTypeId = (int)TerminalType.QR;
            _MDRVisa_MasterCardQR.TerminalTypeId = (int)TerminalType.QR;
            _MDRWallet_TahweelQR.TerminalTypeId = (int)TerminalType.QR;
            _MDRmVisaQR.TerminalTypeId = (int)TerminalType.QR;

            //VPOS
            _MDRDomesticCardVPOSCardPresent.TerminalTypeId = (int)TerminalType.VPOSCardPresent;
            _MDRDomesticCardVPOSCardNotPresent.TerminalTypeId = (int)TerminalType.VPOSCardNotPresent;
            _MDRVisa_MasterCardVPOSCardPresent.TerminalTypeId = (int)TerminalType.VPOSCardPresent;
            _MDRVisa_MasterCardVPOSCardNotPresent.TerminalTypeId = (int)TerminalType.VPOSCardNotPresent;

            // These assignments replace any MDR objects the model already held, so stored values
            // must be copied in after this call, not before.
            model._MDRDomesticCardWebTerminal = MDRDomesticCardWebTerminal;
            model._MDRVisa_MasterCardWebTerminal = MDRVisa_MasterCardWebTerminal;
            model._MDRWallet_TahweelWebTerminal = MDRWallet_TahweelWebTerminal;
            model._MDRmVisaWebTerminal = MDRmVisaWebTerminal;

            model._MDRDomesticCardPOS = _MDRDomesticCardPOS;
            model._MDRVisa_MasterCardPOS = _MDRVisa_MasterCardPOS;
            model._MDRWallet_TahweelPOS = _MDRWallet_TahweelPOS;
            model._MDRmVisaPOS = _MDRmVisaPOS;

            model._MDRDomesticCardMPOS = _MDRDomesticCardMPOS;
            model._MDRVisa_MasterCardMPOS = _MDRVisa_MasterCardMPOS;
            model._MDRWallet_TahweelMPOS = _MDRWallet_TahweelMPOS;
            model._MDRmVisaMPOS = _MDRmVisaMPOS;

            model._MDRDomesticCardQR = _MDRDomesticCardQR;
            model._MDRVisa_MasterCardQR = _MDRVisa_MasterCardQR;
            model._MDRWallet_TahweelQR = _MDRWallet_TahweelQR;
            model._MDRmVisaQR = _MDRmVisaQR;

            model._MDRDomesticCardVPOSCardPresent = _MDRDomesticCardVPOSCardPresent;
            model._MDRDomesticCardVPOSCardNotPresent = _MDRDomesticCardVPOSCardNotPresent;
            model._MDRVisa_MasterCardVPOSCardPresent = _MDRVisa_MasterCardVPOSCardPresent;
            model._MDRVisa_MasterCardVPOSCardNotPresent = _MDRVisa_MasterCardVPOSCardNotPresent;

            // Both sides are upper-cased, so the environment name comparison ignores case.
            var environmentName = PortalResource.Environment.ToUpper();

            if
                (environmentName == EnvironmentName.UAT.ToString().ToUpper())
            {

            }
        }
        /// <summary>
        /// Copies one stored MDR record onto an entry, including its terminal type id, so the
        /// entry's type then follows the record rather than the value GetValueMDR set.
        /// </summary>
        public void UpdateMDRData(MDRData obj, MerchantMDR itemMerchantMDR)
        {
            obj.Id = itemMerchantMDR.Id;
            obj.MDRValue = itemMerchantMDR.MDRValue;
            obj.MaxMDRLimits = itemMerchantMDR.MaxMDRLimits;
            obj.MinMDRLimits = itemMerchantMDR.MinMDRLimits;
            obj.MDRFlat = itemMerchantMDR.MDRFlat;
            obj.TerminalTypeId = itemMerchantMDR.TerminalTypeId;
        }
    }
}
