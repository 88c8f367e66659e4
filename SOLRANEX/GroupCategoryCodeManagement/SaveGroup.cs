/*
 * Creates or updates a group for a bank and returns the id produced by the save. A GroupId of zero
 * or less marks a new group, and only then is the name checked for uniqueness within the bank.
 * Updates keep whatever name is sent, without that check.
 */
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.GroupCategoryCodeMessages;
using Framework.Core;
using SOLRANEX.DBHelper;
using Common.Constants;
using Framework.Definitions;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    public class SaveGroup : SaveGroup<SaveGroupReq, SaveGroupRes>
    {
    }

    public class SaveGroup<T, R> : TransformOperationBase<T, R>
        where T : SaveGroupReq, new()
        where R : SaveGroupRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            if (requestParameter.GroupId <= 0)
            {
                var nameIsExist = GroupCategoryCodeDbHelper.CheckIfGroupNameExist(requestParameter.BankId, requestParameter.GroupName);        
                // Only a result of exactly 0 lets creation continue; a null result is treated the
                // same as a name already in use.
                if(nameIsExist == null || nameIsExist != 0)
                    throw new SOLRANEXBusinessException(MwServerConstants.GroupNameAlreadyExist);
            }
            responseParameter.Id = GroupCategoryCodeDbHelper.SaveGroupCategoryCode(new GroupCategoryCode
            {
                Id = requestParameter.GroupId,
                GroupName = requestParameter.GroupName,
                BankId = requestParameter.BankId,
                AutoSettlementDays = requestParameter.AutoSettlementDays,
                QRSettlementDays = requestParameter.QRSettlementDays
            });

            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
