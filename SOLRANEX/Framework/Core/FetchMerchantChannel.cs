/*
 * Fills the channel response from two merchants. The support merchant gives the identity, location
 * and gateway accounts; it is the parent when the request's merchant has a parent id other than
 * its own reference id and that parent is found. The request's merchant itself gives the capture
 * and routing flags and its notify settings. An aggregator other than the merchant itself adds its
 * own notify settings when it can be loaded.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using SOLRANEX.DBHelper;
using System.Collections.Generic;

namespace Framework.Core
{
    /// <summary>
    /// The payment channels of a merchant: its capture modes and notify URLs, the notify URL of its aggregator, and the
    /// gateway accounts and merchant data of the merchant that supports its services (its parent for a sub-merchant).
    /// </summary>
    public class FetchMerchantChannel : SOLRANEXOperationBase<FetchMerchantChannelReq, FetchMerchantChannelRes>
    {
        protected override void Execute(FetchMerchantChannelReq requestParameter, FetchMerchantChannelRes responseParameter)
        {
            Merchant merchant = requestParameter.Merchant;
            // A missing merchant ends the operation with InvalidMerchant before any lookup is
            // made.
            if (merchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
            }

            Merchant supportMerchant = merchant;
            // A parent id equal to the merchant's own reference id marks a top-level merchant.
            // When the parent cannot be loaded, the merchant falls back to supporting itself.
            if (merchant.MerchantParentId.HasValue && merchant.MerchantParentId.Value != merchant.MerchantRefId)
            {
                supportMerchant = MerchantDBHelper.GetMerchant(merchant.MerchantParentId.Value, false) ?? merchant;
            }

            responseParameter.MerchantRefIdForSupportServices = supportMerchant.MerchantRefId;
            responseParameter.MerchantAcqIdForSupportServices = supportMerchant.MerchantId;
            responseParameter.MerchantName = supportMerchant.MerchantName;
            responseParameter.Address1 = supportMerchant.Address1;
            responseParameter.CategoryCodeId = supportMerchant.CategoryCodeId;
            responseParameter.CountryId = supportMerchant.CountryId;
            responseParameter.StateId = supportMerchant.StateId;
            responseParameter.EPGAccountId = supportMerchant.EPGAccountId;
            // Gateway accounts are looked up by the support merchant's reference id and bank, with
            // 0 when it has no bank. A null result becomes an empty list, so callers can iterate
            // without a null check.
            responseParameter.MPGSAccountId = MPGSAccountDBHelper.GetMPGSAccountByMerchantRefId(supportMerchant.MerchantRefId, supportMerchant.BankId.GetValueOrDefault()) ?? new List<MPGSAccountVM>();
            responseParameter.CyberSourceAccountId = CyberSourceAccountDBHelper.GetCyberSourceAccountByMerchantRefId(supportMerchant.MerchantRefId, supportMerchant.BankId.GetValueOrDefault()) ?? new List<CyberSourceAccountVM>();

            // These flags come from the request's merchant, not the support merchant, so a
            // sub-merchant keeps its own 3-D Secure, capture mode and route settings.
            responseParameter.Enforce3DSecure = merchant.Enforce3DSecure;
            responseParameter.IsAuthCaptureMPGS = merchant.IsAuthCaptureMPGS;
            responseParameter.IsAuthCaptureOneShotMPGS = merchant.IsAuthCaptureOneShotMPGS;
            responseParameter.IsAuthCaptureEPG = merchant.IsAuthCaptureEPG;
            responseParameter.IsDomesticRoute = merchant.IsDomesticRoute;
            responseParameter.IsSingleMessageForMeeza = merchant.IsSingleMessageForMeeza;
            responseParameter.NotifyURL = merchant.NotifyURL;
            responseParameter.NotifySecretKey = merchant.NotifySecretKey;

            // The aggregator's notify fields stay unset when the merchant is its own aggregator or
            // the aggregator record is missing.
            if (merchant.AggregatorId.HasValue && merchant.AggregatorId.Value != merchant.MerchantRefId)
            {
                Merchant aggregator = MerchantDBHelper.GetMerchant(merchant.AggregatorId.Value, false);
                if (aggregator != null)
                {
                    responseParameter.AggNotifyURL = aggregator.NotifyURL;
                    responseParameter.AggNotifySecretKey = aggregator.NotifySecretKey;
                }
            }
        }
    }
}
