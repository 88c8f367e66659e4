/*
 * Reads one lookup list through LookupDBHelper.GetLookup, passing the request's filters, and
 * answers success.
 */
using Common.Message.LookupMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.LookupManagement
{
    /// <summary>Lookup/Fetch: the items (text and value) of the list the request's Entity names, e.g. the currencies.</summary>
    public class FetchLookup : FetchLookup<FetchLookupReq, FetchLookupRes>
    {
    }

    public class FetchLookup<T, R> : TransformOperationBase<T, R>
        where T : FetchLookupReq, new()
        where R : FetchLookupRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // BankId, MerchantBranchId and TerminalTypeId become 0 when the request leaves them
            // null; the sixth argument is always 0, and the eighth and fourteenth are always null.
            // GovernorateId goes last.
            responseParameter.Lookup = LookupDBHelper.GetLookup(requestParameter.Entity, requestParameter.BankId ?? 0,
                requestParameter.MerchantRefId, requestParameter.MerchantBranchId ?? 0, requestParameter.CountryId, 0,
                requestParameter.TerminalTypeId ?? 0, null, requestParameter.SupportChannel, requestParameter.RequestLanguage,
                requestParameter.IsSuspend, requestParameter.mVisaBin, requestParameter.IsAggregator, null,
                requestParameter.GovernorateId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
