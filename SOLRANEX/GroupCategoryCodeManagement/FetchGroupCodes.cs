/*
 * Splits the cached merchant category codes into those assigned to the requested group and those
 * not assigned to any group of the bank. Relations for the whole bank are loaded once and filtered
 * in memory by group. For example, with cached codes 10, 20 and 30, where group 1 holds 10 and
 * group 2 holds 20, a request for group 1 returns 10 as its codes and 30 as the rest; 20 appears
 * in neither.
 */
using Common.DbPropertyLayer;
using Common.Message.GroupCategoryCodeMessages;
using Framework.Core;
using Framework.Manager;
using SOLRANEX.DBHelper;
using System.Collections.Generic;
using System.Linq;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    public class FetchGroupCodes : FetchGroupCodes<FetchGroupCodesReq, FetchGroupCodesRes>
    {
    }

    public class FetchGroupCodes<T, R> : TransformOperationBase<T, R>
        where T : FetchGroupCodesReq, new()
        where R : FetchGroupCodesRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            List<MerchantCategoryCode> merchantCategoryCodes = CacheManager.Instance.MerchantCategoryCodeList;

            List<GroupCategoryCodeRelation> allBankGroupsCodes = GroupCategoryCodeRelationDbHelper.GetAllCategoryCodesRelationByBankId(requestParameter.BankId);

            List<GroupCategoryCodeRelation> bankGroupcodes = allBankGroupsCodes.Where(x => x.GroupId == requestParameter.GroupId)?.ToList();

            List<GroupCategoryCodeRelation> otherBankGroupsCodes = allBankGroupsCodes.Where(x => x.GroupId != requestParameter.GroupId)?.ToList();

            //Return bank group category codes
            responseParameter.BankGroupCategoryCodes = merchantCategoryCodes.Where(x => bankGroupcodes.Any(y => y.CategoryCodeId == x.Id)).ToList();

            //Return rest merchant category codes
            responseParameter.MerchantCategoryCodes =merchantCategoryCodes.Where(x=> !allBankGroupsCodes.Any(y => y.CategoryCodeId == x.Id)).ToList();

        }
    }
}
