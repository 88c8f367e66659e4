/*
 * Replaces the set of category codes assigned to one group so that it matches the requested list,
 * after confirming the group belongs to the bank. Codes held by other groups of the same bank are
 * rejected outright, before any delete or insert runs. Current codes missing from the list are
 * deleted, requested codes not yet held are inserted, and codes in both are left alone. For
 * example, current codes 5 and 7 with a request for 7 and 9 delete 5, insert 9 and return one id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.GroupCategoryCodeMessages;
using Framework.Core;
using SOLRANEX.DBHelper;
using Framework.Definitions;

using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    public class SaveGroupCodes : SaveGroupCategory<SaveGroupCodesReq, SaveGroupCodesRes>
    {
    }

    public class SaveGroupCategory<T, R> : TransformOperationBase<T, R>
        where T : SaveGroupCodesReq, new()
        where R : SaveGroupCodesRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            if (!GroupCategoryCodeDbHelper.CheckIfGroupExistInBank(requestParameter.BankId, requestParameter.GroupId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.GroupNotExistInBank);
            }

            // A null list is treated as empty, which deletes every code the group currently holds
            // and inserts nothing.
            if (requestParameter.GroupCodesIds == null)
            {
                requestParameter.GroupCodesIds = new List<int>();
            }

            List<GroupCategoryCodeRelation> allBankGroupsCodes = GroupCategoryCodeRelationDbHelper.GetAllCategoryCodesRelationByBankId(requestParameter.BankId);

            List<GroupCategoryCodeRelation> otherBankGroupsCodes = allBankGroupsCodes.Where(x => x.GroupId != requestParameter.GroupId).ToList();

            List<GroupCategoryCodeRelation> currentBankGroupsCodes = allBankGroupsCodes.Where(x => x.GroupId == requestParameter.GroupId).ToList();

            // A category code may belong to at most one group per bank; any overlap fails the
            // whole request with nothing changed.
            if (requestParameter.GroupCodesIds.Any(x => otherBankGroupsCodes.Any(y => y.CategoryCodeId == x)))//Not Allowed To Perform
            {
                throw new SOLRANEXBusinessException(MwServerConstants.CategoryCodesMustNotDuplicated);
            }

            foreach (GroupCategoryCodeRelation groupCategoryCodeRelation in currentBankGroupsCodes)
            {
                if (!requestParameter.GroupCodesIds.Contains(groupCategoryCodeRelation.CategoryCodeId))
                {
                    GroupCategoryCodeRelationDbHelper.DeleteGroupCode(requestParameter.BankId, groupCategoryCodeRelation.CategoryCodeId, requestParameter.GroupId);
                }
            }

            // Ids carries only the ids of newly inserted relations, so it is empty when the
            // request adds nothing new.
            responseParameter.Ids = new List<long>();
            foreach (int GroupCodesId in requestParameter.GroupCodesIds)
            {
                if (!currentBankGroupsCodes.Select(x=>x.CategoryCodeId).Contains(GroupCodesId))
                {
                    responseParameter.Ids.Add(GroupCategoryCodeRelationDbHelper.SaveGroupCategoryCode(new GroupCategoryCodeRelation
                    {
                        BankId = requestParameter.BankId,
                        CategoryCodeId = GroupCodesId,
                        GroupId = requestParameter.GroupId

                    }));
                }
              
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
