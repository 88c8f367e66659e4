/*
 * Two branch operations. FetchMerchantBranch reads one branch by the lookup FetchType chooses, and
 * FetchAllMerchantBranch lists a merchant's branches that are not deleted, in one unpaged search.
 */
using Common.Constants;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/FetchMerchantBranch: a branch by its id, or the merchant's branch of the code or name (null when none has it).
    /// </summary>
    public class FetchMerchantBranch : FetchMerchantBranch<FetchMerchantBranchReq, FetchMerchantBranchRes>
    {
    }

    public class FetchMerchantBranch<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantBranchReq, new()
        where R : FetchMerchantBranchRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // ByCode and ByName call the same helper with only the code or only the name set. Any
            // other FetchType reads by MerchantBranchId, with null read as 0.
            switch (requestParameter.FetchType)
            {
                case FetchMerchantBranchType.ByCode:
                    responseParameter.MerchantBranch = MerchantBranchDBHelper.GetMerchantBranchByCodeOrName(requestParameter.MerchantRefId, code: requestParameter.MerchantBranchCode);
                    break;
                case FetchMerchantBranchType.ByName:
                    responseParameter.MerchantBranch = MerchantBranchDBHelper.GetMerchantBranchByCodeOrName(requestParameter.MerchantRefId, name: requestParameter.MerchantBranchName);
                    break;
                default:
                    responseParameter.MerchantBranch = MerchantBranchDBHelper.GetMerchantBranch(requestParameter.MerchantBranchId.GetValueOrDefault());
                    break;
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>Merchant/FetchAllMerchantBranch: the branches of a merchant that are not deleted.</summary>
    public class FetchAllMerchantBranch : FetchAllMerchantBranch<FetchAllMerchantBranchReq, FetchAllMerchantBranchRes>
    {
    }

    public class FetchAllMerchantBranch<T, R> : TransformOperationBase<T, R>
        where T : FetchAllMerchantBranchReq, new()
        where R : FetchAllMerchantBranchRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A DisplayLength of int.MaxValue makes the paged search return every match in one
            // page; IsDeleted false leaves deleted branches out.
            responseParameter.MerchantBranches = MerchantBranchDBHelper.SearchMerchantBranches(new SearchMerchantBranchReq
            {
                MerchantRefId = requestParameter.MerchantRefId,
                IsDeleted = false,
                DisplayLength = int.MaxValue
            });
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
