/*
 * Fetches exceptional MDR rows into the response list. Whether an id is given decides between a
 * single-row lookup and a filtered search, and success is then marked.
 */
using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;
using System.Collections.Generic;

namespace SOLRANEX.BankManagement
{
    public class FetchBankMDRExceptional : FetchBankMDRExceptional<FetchBankMDRExceptionalReq, FetchBankMDRExceptionalRes>
    {
    }
    public class FetchBankMDRExceptional<T, R> : TransformOperationBase<T, R> where T : FetchBankMDRExceptionalReq, new() where R : FetchBankMDRExceptionalRes, new()

    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BankMDRExceptional = new List<BankMDRExceptional>();
            // A positive id wins. For example, BankMDRExceptionalId 7 returns a one-element list
            // and ignores MDRExpRules and MDRTemplateId, while 0 or a negative id falls to the
            // filtered query.
            if (requestParameter.BankMDRExceptionalId > 0)
            {
                responseParameter.BankMDRExceptional.Add(BankMDRExceptionalDBHelper.GetBankMDRExceptional(requestParameter.BankMDRExceptionalId));
            }
            else
            {
                // Replaces the empty list created above with the list the helper returns.
                responseParameter.BankMDRExceptional = BankMDRExceptionalDBHelper.GetBankMDRExceptional(requestParameter.MDRExpRules, requestParameter.MDRTemplateId);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
