/*
 * Loads a bank MDR template together with its MDR templates and its exceptional rows, which are
 * the three parts SaveBankMDRTemplate writes. Each query is keyed by the same BankMDRTemplateId
 * and BankId, and Success is set once all three reads return.
 */
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class FetchBankMDRTemplate : FetchBankMDRTemplate<FetchBankMDRTemplateReq, FetchBankMDRTemplateRes>
    {
    }
    public class FetchBankMDRTemplate<T, R> : TransformOperationBase<T, R> where T : FetchBankMDRTemplateReq, new() where R : FetchBankMDRTemplateRes, new()

    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BankMDRTemplate = BankMDRTemplateDBHelper.GetBankMDRTemplate(requestParameter.BankMDRTemplateId, requestParameter.BankId);

            responseParameter.MDRTemplate = MDRTemplateDBHelper.GetMDRTemplateSelectByBankMDRTemplateId(requestParameter.BankMDRTemplateId, requestParameter.BankId);

            responseParameter.BankMDRExceptional = BankMDRExceptionalDBHelper.GetBankMDRExceptionalByBankMDRTemplateId(requestParameter.BankMDRTemplateId, requestParameter.BankId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
