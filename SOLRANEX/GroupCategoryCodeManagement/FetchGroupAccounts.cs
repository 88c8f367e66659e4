/*
 * Loads the payment settings linked to one group within the current user's bank and copies them
 * onto the response. The group's account record is read first. Each of the three gateway accounts
 * is then fetched by its own id, but only when the record holds that id, and the flag and setting
 * fields are copied directly. When no record exists the response is returned untouched, with all
 * its fields at their defaults.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.GroupCategoryCodeMessages;
using Framework.Core;
using SOLRANEX.DBHelper;
using System.Collections.Generic;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    public class FetchGroupAccounts : FetchGroupAccounts<FetchGroupAccountsReq, FetchGroupAccountsRes>
    {
    }

    public class FetchGroupAccounts<T, R> : TransformOperationBase<T, R>
        where T : FetchGroupAccountsReq, new()
        where R : FetchGroupAccountsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {

            // A missing CurrentUserBankId becomes 0 through GetValueOrDefault, so the lookup still
            // runs rather than failing on the nullable value.
            var groupCodeAccount = GroupCategoryCodeAccountsDbHelper.GetGroupCategoryCodeAccounts(requestParameter.GroupId, requestParameter.CurrentUserBankId.GetValueOrDefault());

            if (groupCodeAccount != null)
            {

                // The gateways are independent: a group may link any, all or none of them, and
                // unlinked ones stay null on the response.
                if (groupCodeAccount.CyberSourceAccountId.HasValue)
                {
                    responseParameter.CyberSourceAccount =
                        CyberSourceAccountDBHelper.GetCyberSourceAccount(groupCodeAccount.CyberSourceAccountId.Value);
                }

                if (groupCodeAccount.MIGSAccountId.HasValue)
                {
                    responseParameter.MiGSAccount =
                        MiGSAccountDBHelper.GetMiGSAccount(groupCodeAccount.MIGSAccountId.Value);
                }

                if (groupCodeAccount.MPGSAccountId.HasValue)
                {
                    responseParameter.MPGSAccount =
                        MPGSAccountDBHelper.GetMPGSAccount(groupCodeAccount.MPGSAccountId.Value);
                }
                responseParameter.Id = groupCodeAccount.Id;
                responseParameter.PayLinkEnabled = groupCodeAccount.PayLinkEnabled;
                responseParameter.EnForce3DS = groupCodeAccount.EnForce3DS;
                responseParameter.IsTokenized = groupCodeAccount.IsTokenized;
                responseParameter.TokenizationType = groupCodeAccount.TokenizationType;
                responseParameter.InvoiceCloudEnable = groupCodeAccount.InvoiceCloudEnable;
                responseParameter.SettlementCurrency = groupCodeAccount.SettlementCurrency;
                responseParameter.MomopayEnable = groupCodeAccount.MomopayEnable;
                responseParameter.NotifyURL = groupCodeAccount.NotifyURL;
            }


        }
    }
}
