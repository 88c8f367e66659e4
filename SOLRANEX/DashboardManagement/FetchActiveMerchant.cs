/*
 * Fills a bank's merchant dashboard figures: the total merchant count from a count query, and the
 * active merchant count judged by that bank's system preference. The preference comes from running
 * the FetchSysPrefrence operation anonymously, and its date range, activity mode and threshold
 * feed the active count query; the response is marked successful even when either figure cannot be
 * obtained.
 */
using Common.Message;
using Common.Message.DasboardMessages;
using System;
using Framework.Core;
using Common.DbPropertyLayer;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using Common.Message.SysPrefrencesMessages;
using SysPrefrenceModule;

namespace SOLRANEX.DashboardManagement
{
    public class FetchActiveMerchant : FetchActiveMerchant<FetchActiveMerchantReq, FetchActiveMerchantRes>
    {
    }

    /// <summary>
    /// The non-generic FetchActiveMerchant binds this to FetchActiveMerchantReq and
    /// FetchActiveMerchantRes.
    /// </summary>
    public class FetchActiveMerchant<T, R> : TransformOperationBase<T, R>
    where T : FetchActiveMerchantReq, new()
    where R : FetchActiveMerchantRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            CountEntities countEntityType = CountEntities.Merchants;
            long bankid = requestParameter.BankId;
            int BankType = 0;
            int MerchantType = 0;
            int? merchantID = null;
            DateTime? fromDate = null;
            // The count window has no lower bound and ends twelve months after now, so merchants
            // dated up to a year ahead are still counted.
            DateTime toDate = DateTime.Now.AddMonths(12);

            //EntityCount-»get Merchant Count 
            EntityCount merchantCountGetter = SOLRANEX.DBHelper.CountDBHelper.GetEntityCount(countEntityType, bankid, BankType, MerchantType, merchantID, null, fromDate, toDate);
            // When the count query returns null, TotalMerchantsCount keeps its default value.
            if (merchantCountGetter != null)
            {
                responseParameter.TotalMerchantsCount = merchantCountGetter.Count;
            }

            //SystemPreference-»get System Preference
            FetchSysPrefrence fetchSysPrefrence = new FetchSysPrefrence()
            {
                AllowAnonymous = true
            };
            FetchSysPrefrenceRes fetchSysPrefrenceRes = fetchSysPrefrence.ExecuteOperation(new FetchSysPrefrenceReq()
            {
                BankId = requestParameter.BankId
            });

            // Without a preference the active count is left at its default; DateFrom and DateTo
            // must both have values here, or reading .Value throws.
            if (fetchSysPrefrenceRes != null && fetchSysPrefrenceRes.Prefrence != null)
            {
                SystemPrefrence pref = fetchSysPrefrenceRes.Prefrence;
                (responseParameter as FetchActiveMerchantRes).TotalActiveMerchantsCount = MerchantDBHelper.GetActiveMerchantCount(requestParameter.BankId, pref.DateFrom.Value, pref.DateTo.Value, pref.ActivityIsCount, pref.ActivityTransactionThreshold);
            }

            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
