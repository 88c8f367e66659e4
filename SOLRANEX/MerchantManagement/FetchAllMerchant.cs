/*
 * Two merchant list operations. FetchAllMerchant picks its source by TerminalNodeId, either one
 * terminal's allowed merchants or all merchants, and then filters by bank and by deploy readiness.
 * FetchAllMerchantByAggregatorId keeps the merchants whose AggregatorId is the request's
 * MerchantRefId and loads the MDR list for that aggregator.
 */
using System.Linq;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/FetchAll: the merchants that are not deleted, of the request's bank (all banks when 0), or those a terminal serves.</summary>
    public class FetchAllMerchant : FetchAllMerchant<FetchAllMerchantReq, FetchAllMerchantRes>
    {
    }

    public class FetchAllMerchant<T, R> : TransformOperationBase<T, R>
        where T : FetchAllMerchantReq, new()
        where R : FetchAllMerchantRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A null TerminalNodeId compares false, so the full merchant list is used.
            var merchants = requestParameter.TerminalNodeId > 0
                ? MerchantDBHelper.GetTerminalAllowedMerchants(requestParameter.TerminalNodeId.Value)
                : MerchantDBHelper.GetAllMerchants();
            // A BankId of 0 or less keeps every bank.
            responseParameter.Merchants = merchants
                .Where(m => requestParameter.BankId <= 0 || m.BankId == requestParameter.BankId)
                .Where(m => requestParameter.IsForDeploy != true || m.IsTerminalsActive)
                .ToList();
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>Merchant/FetchAllMerchantByAggregatorId: the sub-merchants of an aggregator (its MerchantRefId) with their MDR.</summary>
    public class FetchAllMerchantByAggregatorId : FetchAllMerchantByAggregatorId<FetchMerchantReq, FetchAllMerchantRes>
    {
    }

    public class FetchAllMerchantByAggregatorId<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantReq, new()
        where R : FetchAllMerchantRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Matches on AggregatorId in memory over the full merchant list.
            responseParameter.Merchants = MerchantDBHelper.GetAllMerchants()
                .Where(m => m.AggregatorId == requestParameter.MerchantRefId).ToList();
            responseParameter.MerchantMDRListData = MerchantMDRDBHelper.GetMerchantMDRByAggregatorId((int)requestParameter.MerchantRefId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
