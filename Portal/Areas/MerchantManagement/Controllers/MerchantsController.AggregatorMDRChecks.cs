/*
 * Validates the MDR rows entered on a merchant view model against related merchants before they
 * are saved. One method checks a merchant's rates against its aggregator, and the other checks an
 * aggregator's rates against every merchant returned for it. Both fetch the counterpart data
 * through SecureExecute with a MerchantManagementHelper call. Both then walk the same ten pairings
 * of a model MDR section with a stored row, chosen by MDRType (Fixed or Variable) and
 * TerminalTypeId (Web, VPOSCardPresent, VPOSCardNotPresent, MPOS, POS, QR). Each pairing compares
 * MDRFlat, MinMDRLimits, MaxMDRLimits and MDRValue, and the methods share no state and return only
 * a bool, so which pairing failed is not reported.
 */
#region Includes

using CommunicationHelper;
using Common.Message.MerchantMessages;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Portal.Models;
using Portal.ViewModels;
using Portal.Base;
using Portal.Helpers;
using System.Linq;
#endregion Includes

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
        /// <summary>
        /// Returns true when every MDR section filled on the model is at or above the matching
        /// aggregator row on all four fields, and false at the first section where any field is
        /// lower. A pairing is skipped when the model section is null or the aggregator has no row
        /// with that MDRType and TerminalTypeId, so an aggregator with no MDR rows lets any values
        /// through. Checks run in a fixed order and stop at the first failure, so later pairings
        /// are not evaluated.
        /// </summary>
        private bool CheckeMDRValuesWithAggMDR(Areas.MerchantManagement.ViewModels.MerchantViewModel model)
        {
            // The aggregator id comes from Merchant.AggregatorId when it has a value, otherwise
            // from AggregatorMerchantId.Value, so one of the two must be set before this is
            // called. The id is sent as MerchantRefId, so the aggregator is fetched as an ordinary
            // merchant record.
            FetchMerchantReq request = new FetchMerchantReq() { MerchantRefId = model.Merchant.AggregatorId != null ? model.Merchant.AggregatorId.Value : model.AggregatorMerchantId.Value };
            // Only MerchantMDRListData of this response is used below; it holds the aggregator's
            // MDR rows that each pairing searches.
            FetchMerchantRes response = SecureExecute<FetchMerchantReq, FetchMerchantRes>(MerchantManagementHelper.Instance.GetMerchant, request);

            // Fixed plus Web is paired with the Visa/MasterCard web section. FirstOrDefault takes
            // the first match, so if the aggregator has two rows with the same type and terminal,
            // only the first is compared.
            MerchantMDR _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.Web).FirstOrDefault();
            // Any single field below the aggregator's fails the whole check. Example: aggregator
            // MDRFlat 1.5 and MDRValue 2.0, model MDRFlat 1.5 and MDRValue 1.8: 1.5 < 1.5 is
            // false, but 1.8 < 2.0 is true, so the method returns false. Equal values pass.
            if (model._MDRVisa_MasterCardWebTerminal != null && _AggMdr != null && (model._MDRVisa_MasterCardWebTerminal.MDRFlat < _AggMdr.MDRFlat || model._MDRVisa_MasterCardWebTerminal.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRVisa_MasterCardWebTerminal.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardWebTerminal.MDRValue < _AggMdr.MDRValue))
                return false;

            // Variable plus Web is paired with the domestic card web section. The remaining blocks
            // follow the same pattern, with the pairing stated in each query.
            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.Web).FirstOrDefault();
            if (model._MDRDomesticCardWebTerminal != null && _AggMdr != null && (model._MDRDomesticCardWebTerminal.MDRFlat < _AggMdr.MDRFlat || model._MDRDomesticCardWebTerminal.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRDomesticCardWebTerminal.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRDomesticCardWebTerminal.MDRValue < _AggMdr.MDRValue))
                return false;

            // Fixed plus VPOSCardPresent is compared with the Visa/MasterCard VPOS card-present
            // section.
            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardPresent).FirstOrDefault();
            if (model._MDRVisa_MasterCardVPOSCardPresent != null && _AggMdr != null && (model._MDRVisa_MasterCardVPOSCardPresent.MDRFlat < _AggMdr.MDRFlat || model._MDRVisa_MasterCardVPOSCardPresent.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRVisa_MasterCardVPOSCardPresent.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardVPOSCardPresent.MDRValue < _AggMdr.MDRValue))
                return false;


            // The row selected here is Variable plus VPOSCardPresent, and it is compared with the
            // Visa/MasterCard card-not-present section. Changing either the query or the model
            // property changes which stored row that section is checked against.
            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardPresent).FirstOrDefault();
            if (model._MDRVisa_MasterCardVPOSCardNotPresent != null && _AggMdr != null && (model._MDRVisa_MasterCardVPOSCardNotPresent.MDRFlat < _AggMdr.MDRFlat || model._MDRVisa_MasterCardVPOSCardNotPresent.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRVisa_MasterCardVPOSCardNotPresent.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardVPOSCardNotPresent.MDRValue < _AggMdr.MDRValue))
                return false;

            // Fixed plus VPOSCardNotPresent is compared with the domestic card VPOS card-present
            // section, and the next block pairs Variable plus VPOSCardNotPresent with the domestic
            // card-not-present section.
            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardNotPresent).FirstOrDefault();
            if (model._MDRDomesticCardVPOSCardPresent != null && _AggMdr != null && (model._MDRDomesticCardVPOSCardPresent.MDRFlat < _AggMdr.MDRFlat || model._MDRDomesticCardVPOSCardPresent.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRDomesticCardVPOSCardPresent.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRDomesticCardVPOSCardPresent.MDRValue < _AggMdr.MDRValue))
                return false;

            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardNotPresent).FirstOrDefault();
            if (model._MDRDomesticCardVPOSCardNotPresent != null && _AggMdr != null && (model._MDRDomesticCardVPOSCardNotPresent.MDRFlat < _AggMdr.MDRFlat || model._MDRDomesticCardVPOSCardNotPresent.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRDomesticCardVPOSCardNotPresent.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRDomesticCardVPOSCardNotPresent.MDRValue < _AggMdr.MDRValue))
                return false;

            // For MPOS and POS, the Fixed row goes with the domestic card section and the Variable
            // row with the Visa/MasterCard section, the reverse of the Web pairing above.
            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.MPOS).FirstOrDefault();
            if (model._MDRDomesticCardMPOS != null && _AggMdr != null && (model._MDRDomesticCardMPOS.MDRFlat < _AggMdr.MDRFlat || model._MDRDomesticCardMPOS.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRDomesticCardMPOS.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRDomesticCardMPOS.MDRValue < _AggMdr.MDRValue))
                return false;

            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.MPOS).FirstOrDefault();
            if (model._MDRVisa_MasterCardMPOS != null && _AggMdr != null && (model._MDRVisa_MasterCardMPOS.MDRFlat < _AggMdr.MDRFlat || model._MDRVisa_MasterCardMPOS.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRVisa_MasterCardMPOS.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardMPOS.MDRValue < _AggMdr.MDRValue))
                return false;

            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.POS).FirstOrDefault();
            if (model._MDRDomesticCardPOS != null && _AggMdr != null && (model._MDRDomesticCardPOS.MDRFlat < _AggMdr.MDRFlat || model._MDRDomesticCardPOS.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRDomesticCardPOS.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRDomesticCardPOS.MDRValue < _AggMdr.MDRValue))
                return false;

            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.POS).FirstOrDefault();
            if (model._MDRVisa_MasterCardPOS != null && _AggMdr != null && (model._MDRVisa_MasterCardPOS.MDRFlat < _AggMdr.MDRFlat || model._MDRVisa_MasterCardPOS.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRVisa_MasterCardPOS.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardPOS.MDRValue < _AggMdr.MDRValue))
                return false;

            // For QR, the Fixed row is compared with the mVisa QR section and the Variable row
            // with the wallet QR section.
            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.QR).FirstOrDefault();
            if (model._MDRmVisaQR != null && _AggMdr != null && (model._MDRmVisaQR.MDRFlat < _AggMdr.MDRFlat || model._MDRmVisaQR.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRmVisaQR.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRmVisaQR.MDRValue < _AggMdr.MDRValue))
                return false;

            _AggMdr = response.MerchantMDRListData.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.QR).FirstOrDefault();
            if (model._MDRWallet_TahweelQR != null && _AggMdr != null && (model._MDRWallet_TahweelQR.MDRFlat < _AggMdr.MDRFlat || model._MDRWallet_TahweelQR.MinMDRLimits < _AggMdr.MinMDRLimits
                || model._MDRWallet_TahweelQR.MaxMDRLimits < _AggMdr.MaxMDRLimits || model._MDRWallet_TahweelQR.MDRValue < _AggMdr.MDRValue))
                return false;

            // Reached only when no pairing found a lower value, including when every model section
            // is null or the aggregator has no MDR rows.
            return true;

        }

        /// <summary>
        /// Mirror of the check above, for an aggregator being edited. Returns false as soon as any
        /// model MDR section has a field greater than the matching row of any merchant returned for
        /// this aggregator, so the aggregator's rates must stay at or below those of each
        /// sub-merchant. Merchants are checked in the order returned, and within each merchant the
        /// same ten pairings run in the same order as in CheckeMDRValuesWithAggMDR.
        /// </summary>
        private bool CheckeAggMDRWithSubMerchantMDR(Areas.MerchantManagement.ViewModels.MerchantViewModel model)
        {

            // The model's own MerchantRefId is passed to GeAllMerchantsByAggregatorId, with the
            // merchant being edited taking the aggregator role.
            FetchMerchantReq request = new FetchMerchantReq() { MerchantRefId = model.Merchant.MerchantRefId };
            // The response carries both the merchant list and one flat MerchantMDRListData
            // covering all of them, and rows are matched to a merchant through
            // MerchantSettlement_Id.
            FetchAllMerchantRes response = SecureExecute<FetchMerchantReq, FetchAllMerchantRes>(MerchantManagementHelper.Instance.GeAllMerchantsByAggregatorId, request);
            List<MerchantMDR> _MerchantMDR;
            MerchantMDR _AggMdr;
            // A null or empty merchant list skips the loop, and the method returns true, so an
            // aggregator with no merchants returned can take any values.
            if (response.Merchants != null && response.Merchants.Count > 0)
                foreach (Common.DbPropertyLayer.Merchant merchant in response.Merchants)
                {

                    // Filters the shared MDR list to rows whose MerchantSettlement_Id equals this
                    // merchant's SettlementId; the ten lookups below search only this subset.
                    _MerchantMDR = response.MerchantMDRListData.Where(s => s.MerchantSettlement_Id == merchant.SettlementId).ToList();
                    // A merchant with no matching rows is skipped and imposes no limit on the
                    // aggregator's values.
                    if (_MerchantMDR != null && _MerchantMDR.Count > 0)
                    {
                        // _AggMdr here holds the sub-merchant's row despite its name. Fixed plus
                        // Web is paired with the Visa/MasterCard web section, as in the first
                        // method.
                        _AggMdr = _MerchantMDR.Where(s => s.MerchantSettlement_Id == merchant.SettlementId && s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.Web).FirstOrDefault();
                        // The direction is reversed from the first method: a model value greater
                        // than the sub-merchant's fails. Example: sub-merchant MinMDRLimits 5 and
                        // model MinMDRLimits 6 gives 6 > 5, which returns false; a model value of
                        // 5 passes, since equality is allowed.
                        if (model._MDRVisa_MasterCardWebTerminal != null && _AggMdr != null && (model._MDRVisa_MasterCardWebTerminal.MDRFlat > _AggMdr.MDRFlat || model._MDRVisa_MasterCardWebTerminal.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRVisa_MasterCardWebTerminal.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardWebTerminal.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.Web).FirstOrDefault();
                        if (model._MDRDomesticCardWebTerminal != null && _AggMdr != null && (model._MDRDomesticCardWebTerminal.MDRFlat > _AggMdr.MDRFlat || model._MDRDomesticCardWebTerminal.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRDomesticCardWebTerminal.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRDomesticCardWebTerminal.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardPresent).FirstOrDefault();
                        if (model._MDRVisa_MasterCardVPOSCardPresent != null && _AggMdr != null && (model._MDRVisa_MasterCardVPOSCardPresent.MDRFlat > _AggMdr.MDRFlat || model._MDRVisa_MasterCardVPOSCardPresent.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRVisa_MasterCardVPOSCardPresent.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardVPOSCardPresent.MDRValue > _AggMdr.MDRValue))
                            return false;

                        // This uses the same pairing as the first method: Variable plus
                        // VPOSCardPresent against the Visa/MasterCard card-not-present section.
                        // The two methods enforce consistent bounds only while their pairings
                        // match.
                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardPresent).FirstOrDefault();
                        if (model._MDRVisa_MasterCardVPOSCardNotPresent != null && _AggMdr != null && (model._MDRVisa_MasterCardVPOSCardNotPresent.MDRFlat > _AggMdr.MDRFlat || model._MDRVisa_MasterCardVPOSCardNotPresent.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRVisa_MasterCardVPOSCardNotPresent.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardVPOSCardNotPresent.MDRValue > _AggMdr.MDRValue))
                            return false;

                        // Fixed plus VPOSCardNotPresent is again paired with the domestic card
                        // VPOS card-present section, matching the first method's block.
                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardNotPresent).FirstOrDefault();
                        if (model._MDRDomesticCardVPOSCardPresent != null && _AggMdr != null && (model._MDRDomesticCardVPOSCardPresent.MDRFlat > _AggMdr.MDRFlat || model._MDRDomesticCardVPOSCardPresent.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRDomesticCardVPOSCardPresent.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRDomesticCardVPOSCardPresent.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.VPOSCardNotPresent).FirstOrDefault();
                        if (model._MDRDomesticCardVPOSCardNotPresent != null && _AggMdr != null && (model._MDRDomesticCardVPOSCardNotPresent.MDRFlat > _AggMdr.MDRFlat || model._MDRDomesticCardVPOSCardNotPresent.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRDomesticCardVPOSCardNotPresent.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRDomesticCardVPOSCardNotPresent.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.MPOS).FirstOrDefault();
                        if (model._MDRDomesticCardMPOS != null && _AggMdr != null && (model._MDRDomesticCardMPOS.MDRFlat > _AggMdr.MDRFlat || model._MDRDomesticCardMPOS.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRDomesticCardMPOS.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRDomesticCardMPOS.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.MPOS).FirstOrDefault();
                        if (model._MDRVisa_MasterCardMPOS != null && _AggMdr != null && (model._MDRVisa_MasterCardMPOS.MDRFlat > _AggMdr.MDRFlat || model._MDRVisa_MasterCardMPOS.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRVisa_MasterCardMPOS.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardMPOS.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.POS).FirstOrDefault();
                        if (model._MDRDomesticCardPOS != null && _AggMdr != null && (model._MDRDomesticCardPOS.MDRFlat > _AggMdr.MDRFlat || model._MDRDomesticCardPOS.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRDomesticCardPOS.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRDomesticCardPOS.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.POS).FirstOrDefault();
                        if (model._MDRVisa_MasterCardPOS != null && _AggMdr != null && (model._MDRVisa_MasterCardPOS.MDRFlat > _AggMdr.MDRFlat || model._MDRVisa_MasterCardPOS.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRVisa_MasterCardPOS.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRVisa_MasterCardPOS.MDRValue > _AggMdr.MDRValue))
                            return false;

                        // The QR pairings match the first method. A failure here, as in any block,
                        // on any merchant ends the whole loop at once.
                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Fixed && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.QR).FirstOrDefault();
                        if (model._MDRmVisaQR != null && _AggMdr != null && (model._MDRmVisaQR.MDRFlat > _AggMdr.MDRFlat || model._MDRmVisaQR.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRmVisaQR.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRmVisaQR.MDRValue > _AggMdr.MDRValue))
                            return false;

                        _AggMdr = _MerchantMDR.Where(s => s.MDRType == (int)MDRListEnum.MDRType.Variable && s.TerminalTypeId == (int)MDRListEnum.TerminalTypeListEnum.QR).FirstOrDefault();
                        if (model._MDRWallet_TahweelQR != null && _AggMdr != null && (model._MDRWallet_TahweelQR.MDRFlat > _AggMdr.MDRFlat || model._MDRWallet_TahweelQR.MinMDRLimits > _AggMdr.MinMDRLimits
                            || model._MDRWallet_TahweelQR.MaxMDRLimits > _AggMdr.MaxMDRLimits || model._MDRWallet_TahweelQR.MDRValue > _AggMdr.MDRValue))
                            return false;
                    }
                }


            // Reached when every merchant's rows passed every applicable pairing, or when no
            // merchants were returned.
            return true;
        }
    }
}
