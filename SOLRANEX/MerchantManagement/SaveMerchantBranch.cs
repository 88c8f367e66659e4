/*
 * Validates and saves one branch of a merchant. ValidateRequest requires the merchant to exist and
 * the code and name to be present. For a branch that is not deleted, it then looks up the
 * merchant's branches by trimmed code and by trimmed name, and rejects any match with another Id.
 * Execute trims both values, stamps the insertion and deletion times where missing, and treats a
 * save result of zero or less as a failure.
 */
using System;
using Common.Constants;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/SaveMerchantBranch: adds, edits or deletes (IsDeleted) a merchant's branch; its code and name are required
    /// and unique among the merchant's branches.
    /// </summary>
    public class SaveMerchantBranch : SaveMerchantBranch<SaveMerchantBranchReq, SaveMerchantBranchRes>
    {
    }

    public class SaveMerchantBranch<T, R> : TransformOperationBase<T, R>
        where T : SaveMerchantBranchReq, new()
        where R : SaveMerchantBranchRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var branch = requestParameter.MerchantBranch;
            if (branch == null)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            // Zero or negative ids are rejected before the lookup, and an id with no stored
            // merchant fails with the same error.
            if (branch.MerchantRefId <= 0 || MerchantDBHelper.GetMerchant(branch.MerchantRefId) == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }
            if (string.IsNullOrWhiteSpace(branch.Code))
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Branch code"));
            }
            if (string.IsNullOrWhiteSpace(branch.Name))
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Branch name"));
            }
            // Deleted branches still need a code and a name but skip the uniqueness lookups, so a
            // delete isn't blocked by another branch with the same code or name.
            if (branch.IsDeleted)
            {
                return;
            }
            var sameCode = MerchantBranchDBHelper.GetMerchantBranchByCodeOrName(branch.MerchantRefId, code: branch.Code.Trim());
            // A match with the same Id is the branch being edited, so it may keep its own code; a
            // new branch with Id zero clashes with any match that has a real Id.
            if (sameCode != null && sameCode.Id != branch.Id)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantBranchCodeAlreadyExist);
            }
            var sameName = MerchantBranchDBHelper.GetMerchantBranchByCodeOrName(branch.MerchantRefId, name: branch.Name.Trim());
            if (sameName != null && sameName.Id != branch.Id)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantBranchNameAlreadyExist);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var branch = requestParameter.MerchantBranch;
            // Relies on ValidateRequest having rejected a null or blank code and name, so Trim has
            // a value to work on; the stored values then match the trimmed lookups.
            branch.Code = branch.Code.Trim();
            branch.Name = branch.Name.Trim();
            // A new branch (Id of zero or less) gets the current time even if it sent one; an
            // existing branch gets it only when its date is unset.
            if (branch.Id <= 0 || branch.InsertionDate == default(DateTime))
            {
                branch.InsertionDate = DateTime.Now;
            }
            // An existing deletion date is kept, so deleting the branch again doesn't move it.
            if (branch.IsDeleted && !branch.DeletionDate.HasValue)
            {
                branch.DeletionDate = DateTime.Now;
            }
            if (MerchantBranchDBHelper.SaveMerchantBranch(branch) <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
