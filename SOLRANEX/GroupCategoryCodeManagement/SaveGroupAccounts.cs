/*
 * Saves a group's gateway accounts and payment settings as one group account record, after
 * confirming the group belongs to the bank. The existing record for the group is read first, so
 * that each supplied gateway account and the record itself reuse the ids already linked to the
 * group. Each gateway account present on the request is saved through its own helper, and the
 * returned value becomes its link id on the record. The record is built fresh, so every setting
 * field comes from the request, and any gateway the request omits is saved with no id even if one
 * was linked before.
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
    public class SaveGroupAccounts : SaveGroupCategoryAcounts<SaveGroupAccountsReq, SaveGroupAccountsRes>
    {
    }

    public class SaveGroupCategoryAcounts<T, R> : TransformOperationBase<T, R>
        where T : SaveGroupAccountsReq, new()
        where R : SaveGroupAccountsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            if (!GroupCategoryCodeDbHelper.CheckIfGroupExistInBank(requestParameter.BankId, requestParameter.GroupId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.GroupNotExistInBank);
            }

            GroupCategoryCodeAccounts saveGroupCodeAccounts = new GroupCategoryCodeAccounts();


            saveGroupCodeAccounts.GroupId = requestParameter.GroupId;

            // This is read once and shared by all three gateway branches and by the record id
            // assignment below; it is null when the group has no record yet.
            GroupCategoryCodeAccounts existingGroupCodeAccounts = GroupCategoryCodeAccountsDbHelper.GetGroupCategoryCodeAccounts(requestParameter.GroupId);

            if (requestParameter.CyberSourceAccount != null)
            {
                if (existingGroupCodeAccounts != null)
                {
                    // The linked id is written onto the incoming account object itself; without a
                    // link, the request's own Id is passed to the save unchanged.
                    if (existingGroupCodeAccounts.CyberSourceAccountId.HasValue)
                    {
                        requestParameter.CyberSourceAccount.Id = existingGroupCodeAccounts.CyberSourceAccountId.Value;
                    }
                    
                }
                var cyberSourceAccount = CyberSourceAccountDBHelper.SaveCyberSourceAccount(requestParameter.CyberSourceAccount);
                saveGroupCodeAccounts.CyberSourceAccountId = cyberSourceAccount;
            }

            if (requestParameter.MiGSAccount != null)
            {
                if (existingGroupCodeAccounts != null)
                {
                    if (existingGroupCodeAccounts.MIGSAccountId.HasValue)
                    {
                        requestParameter.MiGSAccount.Id = existingGroupCodeAccounts.MIGSAccountId.Value;
                    }
                   
                }
                var miGsAccount = MiGSAccountDBHelper.SaveMiGSAccount(requestParameter.MiGSAccount);
                saveGroupCodeAccounts.MIGSAccountId = miGsAccount;
            }

            if (requestParameter.MPGSAccount != null)
            {
                if (existingGroupCodeAccounts != null)
                {
                    if (existingGroupCodeAccounts.MPGSAccountId.HasValue)
                    {
                        requestParameter.MPGSAccount.Id = existingGroupCodeAccounts.MPGSAccountId.Value;
                    }
                    
                }
                var MpGsAccount = MPGSAccountDBHelper.SaveMPGSAccount(requestParameter.MPGSAccount);
                saveGroupCodeAccounts.MPGSAccountId = MpGsAccount;
            }
            // Without an existing record, Id keeps its default value on the new object.
            if(existingGroupCodeAccounts != null)
            {
                saveGroupCodeAccounts.Id = existingGroupCodeAccounts.Id;
            }
            saveGroupCodeAccounts.PayLinkEnabled = requestParameter.PayLinkEnabled;
            saveGroupCodeAccounts.EnForce3DS = requestParameter.EnForce3DS;
            saveGroupCodeAccounts.IsTokenized = requestParameter.IsTokenized;
            saveGroupCodeAccounts.TokenizationType = requestParameter.TokenizationType;
            saveGroupCodeAccounts.InvoiceCloudEnable = requestParameter.InvoiceCloudEnable;
            saveGroupCodeAccounts.SettlementCurrency = requestParameter.SettlementCurrency;
            saveGroupCodeAccounts.MomopayEnable = requestParameter.MomopayEnable;
            saveGroupCodeAccounts.NotifyURL = requestParameter.NotifyURL;
            // The response Id is the value returned by saving the group record, not any gateway
            // account id.
            responseParameter.Id = GroupCategoryCodeAccountsDbHelper.SaveGroupCategoryCode(saveGroupCodeAccounts);

        }
    }
}
