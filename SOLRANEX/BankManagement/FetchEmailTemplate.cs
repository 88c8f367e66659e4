/*
 * Gathers a bank's name and its email templates for the subject and body of user creation,
 * password reset, order request and order payment mails. The bank is loaded first, and each
 * template is then read from system configuration by a constant key scoped to that bank's Id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class FetchEmailTemplate : FetchEmailTemplate<FetchEmailTemplateReq, FetchEmailTemplateRes>
    {
    }
    public class FetchEmailTemplate<T, R> : TransformOperationBase<T, R> where T : FetchEmailTemplateReq, new() where R : FetchEmailTemplateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            Bank bank = BankDBHelper.GetBank(requestParameter.BankId);
            // When no bank matches BankId, the response keeps its defaults and Success is not
            // assigned.
            if (bank != null)
            {

                responseParameter.BankName = bank.Name;
                // Uses bank.Id from the loaded record, so configuration is queried only for a bank
                // that was found. All eight lookups pass that same id.
                responseParameter.UserCreationSubjectEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.UserCreationSubjectEmailTemplate, bank.Id);
                responseParameter.UserCreationBodyEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.UserCreationBodyEmailTemplate, bank.Id);
                responseParameter.UserResetPasswordSubjectEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.UserResetPasswordSubjectEmailTemplate, bank.Id);
                responseParameter.UserResetPasswordBodyEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.UserResetPasswordBodyEmailTemplate, bank.Id);
                responseParameter.OrderRequestSubjectEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.OrderRequestSubjectEmailTemplate, bank.Id);
                responseParameter.OrderRequestBodyEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.OrderRequestBodyEmailTemplate, bank.Id);
                responseParameter.OrderPaymentSubjectEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.OrderPaymentSubjectEmailTemplate, bank.Id);
                responseParameter.OrderPaymentBodyEmailTemplate = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.OrderPaymentBodyEmailTemplate, bank.Id);
                // Success is assigned only inside this branch, after all eight values are read.
                responseParameter.Success = SuccessEnum.Success;
            }
        }
    }
}
