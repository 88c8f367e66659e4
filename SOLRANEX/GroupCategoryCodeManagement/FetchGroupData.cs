/*
 * Returns the name, settlement day counts and bank id of one group after confirming it belongs to
 * the requested bank. Two separate checks guard the read, each with its own business error, so a
 * caller can tell a group outside the bank from a lookup that returned nothing.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.GroupCategoryCodeMessages;
using Framework.Core;
using SOLRANEX.DBHelper;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    public class FetchGroupData : FetchGroupData<FetchGroupDataReq, FetchGroupDataRes>
    {
    }

    public class FetchGroupData<T, R> : TransformOperationBase<T, R>
        where T : FetchGroupDataReq, new()
        where R : FetchGroupDataRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            if (!GroupCategoryCodeDbHelper.CheckIfGroupExistInBank(requestParameter.BankId, requestParameter.GroupId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.GroupNotExistInBank);
            }

            GroupCategoryCode bankGroupCategoryCode = GroupCategoryCodeDbHelper.FetchGroup(requestParameter.BankId, requestParameter.GroupId);

            // This is reached only after the membership check has passed, so it covers the fetch
            // returning null for a group the bank check accepted.
            if (bankGroupCategoryCode == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidGroupId);
            }


            responseParameter.GroupName = bankGroupCategoryCode.GroupName;
            responseParameter.AutoSettlementDays = bankGroupCategoryCode.AutoSettlementDays;
            responseParameter.QRSettlementDays = bankGroupCategoryCode.QRSettlementDays;
            responseParameter.BankId = bankGroupCategoryCode.BankId;

        }
    }
}
