/*
 * Reads one lookup list filtered by the request's search text through
 * LookupDBHelper.GetLookupWithSearch, and answers success.
 */
using Common.Message.LookupMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.LookupManagement
{
    /// <summary>Lookup/FetchWithSearch: the items of the list the request's EntityWithSearch names that match its SearchTxt.</summary>
    public class FetchWithSearchLookup : FetchWithSearchLookup<FetchLookupReq, FetchLookupRes>
    {
    }

    public class FetchWithSearchLookup<T, R> : TransformOperationBase<T, R>
        where T : FetchLookupReq, new()
        where R : FetchLookupRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Same arguments as FetchLookup except that EntityWithSearch replaces Entity and
            // SearchTxt replaces GovernorateId in the last place; null ids are sent as 0.
            responseParameter.Lookup = LookupDBHelper.GetLookupWithSearch(requestParameter.EntityWithSearch, requestParameter.BankId ?? 0,
                requestParameter.MerchantRefId, requestParameter.MerchantBranchId ?? 0, requestParameter.CountryId, 0,
                requestParameter.TerminalTypeId ?? 0, null, requestParameter.SupportChannel, requestParameter.RequestLanguage,
                requestParameter.IsSuspend, requestParameter.mVisaBin, requestParameter.IsAggregator, null, requestParameter.SearchTxt);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
