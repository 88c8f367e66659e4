/*
 * Returns every group belonging to the requested bank by passing the request's BankId straight to
 * the group database helper and placing the resulting list on the response, with no further
 * checks.
 */
using Common.Message.GroupCategoryCodeMessages;
using Framework.Core;
using SOLRANEX.DBHelper;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    public class FetchBankGroups : FetchBankGroups<FetchBankGroupsReq, FetchBankGroupsRes>
    {
    }

    public class FetchBankGroups<T, R> : TransformOperationBase<T, R>
        where T : FetchBankGroupsReq, new()
        where R : FetchBankGroupsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Return all groups of the bank
            responseParameter.BankGroups = GroupCategoryCodeDbHelper.FetchAllGroupsByBankId(requestParameter.BankId);

        }
    }
}
